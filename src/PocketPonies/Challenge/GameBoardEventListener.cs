/*
 * Turns challenge game events into actions on the board's pony controllers and active game pieces:
 * damage, heals, shields, status effects, projectiles, pony swaps and timer freezes.
 * RegisterCallbacks must run first because it stores the board and the occupied pony slots.
 * Initialize then reads that board to build fallback position lists and fetches the camera shake.
 * CleanCallbacks unregisters the handlers and resets that shake. Each handler takes a sender and a
 * positional args array, which it unpacks with casts. Bomb explosions and delayed bomb attacks on
 * ponies are queued in lists that Update ticks each frame and that their done callbacks shrink.
 */
using Common.Data;
using Newtonsoft.Json;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.Level;
using PocketPonies.Challenge.SpecialAbility;
using PocketPonies.Challenge.VFX;
using PocketPonies.Ride;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    public class GameBoardEventListener : MonoBehaviour
    {
        private const float HEALTH_DANGER_THRESHOLD = 0.4f;

        /// <summary>
        /// Set in RegisterCallbacks rather than serialized, so it stays null until then; Update
        /// tests for null before reading its pause flag.
        /// </summary>
        private GameBoard                                                       m_Board;
        [SerializeField]
        private ChallengeBaseView                                               m_ChallengeView;
        [SerializeField]
        private EnemyProjectileController                                       m_ProjectileController;
        [SerializeField]
        private Transform                                                       m_EnemyAnchor;

        [Header("SFX")]
        [SerializeField]
        private AudioClip                                                       m_HealSFX;
        [SerializeField]
        private AudioClip                                                       m_PoisonSFX;
        [SerializeField]
        private AudioClip                                                       m_StunSFX;

        [Header("Bomb")]
        [SerializeField]
        private ParticleSystem                                                  m_ExplosionParticles;
        [SerializeField]
        private float                                                           m_ExplosionDelay                            = 0.15f;
        /// <summary>
        /// Filled in Initialize, so CleanCallbacks and TriggerCameraShake depend on Initialize
        /// having run.
        /// </summary>
        private CameraShake2D                                                   m_CameraShake;

        /// <summary>
        /// Holds one (slotIndex, 0) entry per slot that has a pony, with empty slots left out but
        /// their indices kept: slots [A, NONE, B] give (0,0) and (2,0). FindAllies reads it.
        /// </summary>
        private List<Vector2Int>                                                m_ActivePonySlots;
        /// <summary>
        /// One (column, row) entry per board tile. Handlers that get null target positions use it
        /// as their "whole board" target.
        /// </summary>
        private List<Vector2Int>                                                m_DefaultTargetBoardPositions               = new List<Vector2Int>();
        /// <summary>
        /// One (index, 0) entry per pony controller. Pony handlers use it as their "all ponies"
        /// target when given null positions.
        /// </summary>
        private List<Vector2Int>                                                m_DefaultPonyPositions                      = new List<Vector2Int>();

        /// <summary>
        /// Pending ring explosions from TriggerBombOnGameBoard. Each one is removed through
        /// OnExplosionDone when it finishes.
        /// </summary>
        private List<BombExplosion>                                             m_BombExplosions                            = new List<BombExplosion>();
        /// <summary>
        /// Pending delayed hits on ponies from ActionExplodePonies. Each one is removed through
        /// OnBombAttackDone.
        /// </summary>
        private List<BombAttack>                                                m_BombAttacks                               = new List<BombAttack>();

        private void Update()
        {
            // && binds tighter than ||, so this reads as a global pause or (a board exists and it
            // is paused). Either one freezes all queued bomb timers.
            if (PauseManager.Instance.IsPaused || m_Board != null && m_Board.IsPaused)
            {
                return;
            }

            // Each queued explosion advances its own delay timer here, so nothing in the queue
            // fires while the guard above returns early.
            for (int i = 0; i < m_BombExplosions.Count; i++)
            {
                m_BombExplosions[i].Update();
            }

            for (int i = 0; i < m_BombAttacks.Count; i++)
            {
                m_BombAttacks[i].Update();
            }
        }

        public void Initialize()
        {
            // Reuses a CameraShake2D already on the main camera, or adds one if none is found.
            m_CameraShake = CameraManager.Instance.MainCamera.GetComponent<CameraShake2D>() ?? CameraManager.Instance.MainCamera.gameObject.AddComponent<CameraShake2D>();

            // Clearing first keeps a second Initialize call from appending duplicates.
            m_DefaultTargetBoardPositions.Clear();
            for(int i = 0; i < m_Board.TileRows.Count; i++)
            {
                for(int j = 0; j < m_Board.TileRows[i].Tiles.Length; j++)
                {
                    // i is the row and j the tile within it, so x is the column and y is the row.
                    // Two rows of three tiles give (0,0),(1,0),(2,0),(0,1),(1,1),(2,1).
                    m_DefaultTargetBoardPositions.Add(new Vector2Int(j, i));
                }
            }

            m_DefaultPonyPositions.Clear();
            for (int i = 0; i < m_Board.PonyControllers.Count; i++)
            {
                // Pony positions use only x as the controller index; y is always 0.
                m_DefaultPonyPositions.Add(new Vector2Int(i, 0));
            }

            m_ProjectileController.Initialize();
        }

        /// <summary>
        /// Must be called before Initialize, which reads m_Board.TileRows and
        /// m_Board.PonyControllers.
        /// </summary>
        public void RegisterCallbacks(GameBoard gameBoard, List<PonySlot> ponySlots)
        {
            m_Board = gameBoard;

            // A new list is built on every call, so slots from an earlier board do not carry over.
            m_ActivePonySlots = new List<Vector2Int>();
            for (int i = 0; i < ponySlots.Count; i++)
            {
                // Slots whose OriginalPony is NONE are skipped.
                if (ponySlots[i].OriginalPony != ePocketPonyId.NONE)
                {
                    m_ActivePonySlots.Add(new Vector2Int(i, 0));
                }
            }

            GameEvents.Register(GameEvent.TriggerCameraShake, this);

            GameEvents.Register(GameEvent.OnGamePieceSpawned, this);
            GameEvents.Register(GameEvent.OnGamePieceRemoved, this);

            GameEvents.Register(GameEvent.ActionShoot, this);

            GameEvents.Register(GameEvent.ActionAttackBoard, this);
            GameEvents.Register(GameEvent.ActionHealBoard, this);
            GameEvents.Register(GameEvent.ActionPoisonBoard, this);
            GameEvents.Register(GameEvent.ActionChangeEnemyDepth, this);
            GameEvents.Register(GameEvent.ActionPauseTimer, this);

            GameEvents.Register(GameEvent.TriggerEffectOnActiveGamePieces, this);
            GameEvents.Register(GameEvent.TriggerEffectOnGamePieces, this);

            GameEvents.Register(GameEvent.ActionAttackPonies, this);
            GameEvents.Register(GameEvent.ActionHealPonies, this);
            GameEvents.Register(GameEvent.ActionProtectPonies, this);
            GameEvents.Register(GameEvent.ActionSwapPony, this);
            GameEvents.Register(GameEvent.ActionExplodePonies, this);

            GameEvents.Register(GameEvent.FindWeakestAlly, this);
            GameEvents.Register(GameEvent.FindAllies, this);

            GameEvents.Register(GameEvent.TriggerEffectOnPonies, this);
            GameEvents.Register(GameEvent.TriggerEffectOnGamePiece, this);

            GameEvents.Register(GameEvent.ClearBoardProjectiles, this);

            GameEvents.Register(GameEvent.TriggerBombOnGameBoard, this);
        }

        /// <summary>
        /// Mirrors the registrations in RegisterCallbacks, in a different order.
        /// m_CameraShake.Reset needs Initialize to have set m_CameraShake.
        /// </summary>
        public void CleanCallbacks()
        {
            GameEvents.Unregister(GameEvent.TriggerCameraShake, this);
            m_CameraShake.Reset();

            GameEvents.Unregister(GameEvent.OnGamePieceSpawned, this);
            GameEvents.Unregister(GameEvent.OnGamePieceRemoved, this);

            GameEvents.Unregister(GameEvent.ActionShoot, this);

            GameEvents.Unregister(GameEvent.ActionAttackBoard, this);
            GameEvents.Unregister(GameEvent.ActionHealBoard, this);
            GameEvents.Unregister(GameEvent.ActionPoisonBoard, this);
            GameEvents.Unregister(GameEvent.ActionExplodePonies, this);
            GameEvents.Unregister(GameEvent.ActionChangeEnemyDepth, this);
            GameEvents.Unregister(GameEvent.ActionPauseTimer, this);

            GameEvents.Unregister(GameEvent.TriggerEffectOnActiveGamePieces, this);
            GameEvents.Unregister(GameEvent.TriggerEffectOnGamePieces, this);

            GameEvents.Unregister(GameEvent.ActionAttackPonies, this);
            GameEvents.Unregister(GameEvent.ActionHealPonies, this);
            GameEvents.Unregister(GameEvent.ActionProtectPonies, this);
            GameEvents.Unregister(GameEvent.ActionSwapPony, this);

            GameEvents.Unregister(GameEvent.FindWeakestAlly, this);
            GameEvents.Unregister(GameEvent.FindAllies, this);

            GameEvents.Unregister(GameEvent.TriggerEffectOnPonies, this);
            GameEvents.Unregister(GameEvent.ClearBoardProjectiles, this);

            GameEvents.Unregister(GameEvent.TriggerEffectOnGamePiece, this);

            GameEvents.Unregister(GameEvent.TriggerBombOnGameBoard, this);
        }

        private void TriggerCameraShake(object sender, params object[] args)
        {
            CameraShake2D.CameraShakeWrapper shakeWrapper = null;
            // The shake settings are optional; without an argument a null wrapper is passed to
            // StartShake.
            if (args.Length > 0)
            {
                shakeWrapper = (CameraShake2D.CameraShakeWrapper)args[0];
            }

            m_CameraShake.StartShake(shakeWrapper);
        }

        protected virtual void OnGamePieceSpawned(object sender, params object[] args)
        {
        }

        protected virtual void OnGamePieceRemoved(object sender, params object[] args)
        {
            // Senders that are not game pieces are ignored.
            GamePieceBase gamePiece = sender as GamePieceBase;
            if (gamePiece != null)
            {
                // When a GamePiece is removed, we want to disable all effects that it was triggering
                var components = gamePiece.GetComponentsInChildren<EffectBase>(true);
                foreach (var effect in components)
                {
                    // Passing true above also finds components on inactive children, so queued
                    // effects that were never activated are switched off too.
                    effect.IsEnabled(false, null);
                }
            }
        }

        /// <summary>
        /// Returns its result by appending to the List&lt;Vector2Int&gt; passed as args[0]: one
        /// (index, 0) entry for the non-fainted pony with the lowest CurrentHealth / Health ratio.
        /// Nothing is added when the sender is not a pony or the list argument is missing.
        /// </summary>
        private void FindWeakestAlly(object sender, params object[] args)
        {
            if (args.Length > 0 && args[0] is List<Vector2Int>)
            {
                List<Vector2Int> boardPositions = args[0] as List<Vector2Int>;

                PocketPonyBase pony = sender as PocketPonyBase;
                if (pony is PocketPonyBase && m_Board.PonyControllers.Count > 0)
                {
                    int foundPonyIndex = -1;
                    float foundPonyRemainingHealthPercent = 0;
                    float remainingHealthPercent = 0;

                    for (int i = 0; i < m_Board.PonyControllers.Count; i++)
                    {
                        // We only consider valid non fainted ponies
                        if (!m_Board.PonyControllers[i].HasFainted)
                        {
                            // Example: controllers at 30/100 and 50/200 give ratios 0.30 and 0.25,
                            // so index 1 wins. The strict < keeps the first controller on a tie.
                            remainingHealthPercent = (float)m_Board.PonyControllers[i].CurrentHealth / (float)m_Board.PonyControllers[i].Health;
                            if (foundPonyIndex < 0 || remainingHealthPercent < foundPonyRemainingHealthPercent)
                            {
                                foundPonyRemainingHealthPercent = remainingHealthPercent;
                                foundPonyIndex = i;
                            }
                        }
                    }

                    // If every pony has fainted, foundPonyIndex stays -1 and the caller's list is
                    // left unchanged.
                    if (foundPonyIndex >= 0)
                    {
                        boardPositions.Add(new Vector2Int(foundPonyIndex, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Appends (x, 0) for each occupied slot recorded in RegisterCallbacks, whatever that
        /// pony's current health.
        /// </summary>
        private void FindAllies(object sender, params object[] args)
        {
            if (args.Length > 0 && args[0] is List<Vector2Int>)
            {
                List<Vector2Int> boardPositions = args[0] as List<Vector2Int>;

                PocketPonyBase pony = sender as PocketPonyBase;
                if (pony is PocketPonyBase)
                {
                    for (int i = 0; i < m_ActivePonySlots.Count; i++)
                    {
                        boardPositions.Add(new Vector2Int(m_ActivePonySlots[i].x, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Args by position: args[0] targetAll, args[1] targetClosestOnly, args[2] damage. The
        /// sender must be a game piece, whose ElementId and WavePosition are used.
        /// </summary>
        private void ActionAttackPonies(object sender, params object[] args)
        {
            if (args.Length < 3)
            {
                Debug.LogWarning("ActionAttackPonies game event expects 3 arguments (bool, bool, int).");
            }
            GamePieceBase gamePiece = (GamePieceBase)sender;
            bool targetAll = (bool)args[0];
            bool targetClosestOnly = (bool)args[1];
            int damagePower = (int)args[2];

            // A false targetAll damages every pony controller, including fainted ones.
            if (!targetAll)
            {
                for (int i = 0; i < m_Board.PonyControllers.Count; i++)
                {
                    m_Board.PonyControllers[i].Damage(gamePiece.ElementId, damagePower, PonyVFXController.ePonyVFX.DAMAGE);
                }
            }
            else if (m_Board.PonyControllers.Count > 0)
            {
                // Only damage the closest pony still standing and stop.
                var orderedPonyControllers = m_Board.GetClosestPonyControllerOrder(gamePiece.WavePosition);
                
                // Walks the controllers from closest to farthest. With targetClosestOnly the first
                // one above zero health is hit. Otherwise only index 0 qualifies, so if the
                // closest pony is at zero health nothing is damaged.
                for(int i = 0; i < orderedPonyControllers.Count; i++)
                {
                    if(orderedPonyControllers[i].CurrentHealth > 0)
                    {
                        if (targetClosestOnly || i == 0)
                        {
                            orderedPonyControllers[i].Damage(gamePiece.ElementId, damagePower, PonyVFXController.ePonyVFX.DAMAGE);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues timed BombAttack hits instead of applying damage now. Args by position:
        /// targetAll, targetClosestOnly and damage, each defaulting to false, false and 0 when
        /// absent. The sender must be a Bomb.
        /// </summary>
        private void ActionExplodePonies(object sender, params object[] args)
        {
            Bomb bomb = sender as Bomb;
            bool targetAll = args.Length > 0 ? (bool)args[0] : false;
            bool targetClosestOnly = args.Length > 1 ? (bool)args[1] : false;
            int damage = args.Length > 2 ? (int)args[2] : 0;

            // A sender that is not a Bomb, or damage of zero or less, only logs an error.
            if (bomb != null && damage > 0)
            {
                var orderedPonyControllers = m_Board.GetClosestPonyControllerOrder(bomb.WavePosition);
                BombAttack bombAttack = null;

                if (!targetAll)
                {
                    // In this branch every pony above zero health gets its own attack.
                    float timeLetToExplosion = 0;

                    for (int i = 0; i < orderedPonyControllers.Count; i++)
                    {
                        if (orderedPonyControllers[i].CurrentHealth > 0)
                        {
                            // The delay grows with the distance in the PonyControllers list from
                            // the closest controller. If the closest is at index 2, a pony at
                            // index 0 waits (|0 - 2| + 1) * 0.15 = 0.45s and the closest waits
                            // 0.15s.
                            timeLetToExplosion = (Mathf.Abs(m_Board.PonyControllers.IndexOf(orderedPonyControllers[i]) - m_Board.PonyControllers.IndexOf(orderedPonyControllers[0])) + 1) * m_ExplosionDelay;
                            
                            bombAttack = new BombAttack(timeLetToExplosion, orderedPonyControllers[i], bomb, OnBombAttackDone);
                            m_BombAttacks.Add(bombAttack);
                        }
                    }
                }
                else if (m_Board.PonyControllers.Count > 0)
                {
                    // Only attack the closest pony still standing and stop.
                    for (int i = 0; i < orderedPonyControllers.Count; i++)
                    {
                        if (orderedPonyControllers[i].CurrentHealth > 0)
                        {
                            if (targetClosestOnly || i == 0)
                            {
                                // Same selection as ActionAttackPonies, but one attack is queued
                                // with a single step of delay.
                                bombAttack = new BombAttack(m_ExplosionDelay, orderedPonyControllers[i], bomb, OnBombAttackDone);
                                m_BombAttacks.Add(bombAttack);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("Wrong number/type of args passed to ActionExplodePonies. It expects: Bomb, bool, bool, int.");
            }
        }

        /// <summary>
        /// Deals args[0] as direct damage to every active piece that implements IDamageable, using
        /// the sending pony's element and rarity. Damage stays 0 when no argument is given.
        /// </summary>
        private void ActionAttackBoard(object sender, params object[] args)
        {
            int damage = 0;
            if (args.Length > 0)
            {
                damage = (int)args[0];
            }
            else
            {
                Debug.LogWarning("ActionAttackBoard game event expects 1 argument (int).");
            }
            PocketPonyBase pony = (PocketPonyBase)sender;

            if (pony != null)
            {
                IDamageable piece;
                // Pieces without IDamageable are skipped.
                for (int i = 0; i < m_Board.TurnContext.ActiveGamePieces.Count; i++)
                {
                    piece = m_Board.TurnContext.ActiveGamePieces[i] as IDamageable;
                    if (piece != null)
                    {
                        // Direct damage bypasses orphan status.
                        piece.TakeDirectDamage(pony.Element, pony.Rarity, damage);
                    }
                }                
            }
        }

        /// <summary>
        /// Args: target positions (null means all ponies) and a heal amount. Only each position's x
        /// is used, as an index into PonyControllers.
        /// </summary>
        private void ActionHealPonies(object sender, params object[] args)
        {
            IList<Vector2Int> targetBoardPositions = null;
            int healValue = 0;
            if (args.Length > 1)
            {
                // Without both args the positions stay null and nothing is healed.
                targetBoardPositions = (IList<Vector2Int>)args[0] ?? m_DefaultPonyPositions;
                healValue = (int)args[1];
            }
            else
            {
                Debug.LogWarning("ActionHealPonies game event expects 4 arguments (IList<Vector2Int>, int)");
            }

            PocketPonyBase pony = sender as PocketPonyBase;
            if (pony is PocketPonyBase && targetBoardPositions != null)
            {
                var pos = 0;
                for(int i = 0; i < targetBoardPositions.Count; i++)
                {
                    pos = targetBoardPositions[i].x;
                    // ensure that the target board position is within bounds and that the target actually exists.
                    if (pos < m_Board.PonyControllers.Count && m_Board.PonyControllers[pos].Exists && !m_Board.PonyControllers[pos].HasFainted)
                    {
                        // Indices at or past the controller count, empty slots and fainted ponies
                        // are skipped.
                        m_Board.PonyControllers[pos].Heal(healValue);
                    }
                }
            }
        }

        /// <summary>
        /// Args: tile positions (null means every tile), heal amount, whether healing may pass max
        /// health, and a callback. The callback receives the positions of healed pieces other than
        /// the sender.
        /// </summary>
        private void ActionHealBoard(object sender, params object[] args)
        {
            IList<Vector2Int> targetBoardPositions = null;
            int healValue = 0;
            bool overHeal = false;
            Action<List<Vector2Int>> onCompleted = null;
            if (args.Length > 3)
            {
                targetBoardPositions = (IList<Vector2Int>)args[0] ?? m_DefaultTargetBoardPositions;
                healValue = (int)args[1];
                overHeal = (bool)args[2];
                onCompleted = (Action<List<Vector2Int>>)args[3];
            }
            else
            {
                Debug.LogWarning("ActionHealBoard game event expects 4 arguments (IList<Vector2Int>, float, bool, System.Action<List<Vector2Int>>)");
            }

            GamePieceBase sourcePiece = (GamePieceBase)sender;
            // With fewer than four args the positions stay null and the method does nothing.
            if (sourcePiece != null && targetBoardPositions != null)
            {
                List<Vector2Int> healedBoardPositions = new List<Vector2Int>();
                bool atLeastOnePieceWasHealed = false;

                Vector2Int position = Vector2Int.zero;
                for(int i = 0; i < m_Board.TurnContext.ActiveGamePieces.Count; i++)
                {
                    GamePieceBase piece = m_Board.TurnContext.ActiveGamePieces[i];
                    // HasParentTile reports whether the piece sits on one of the target tiles and,
                    // through the ref argument, which tile matched.
                    if (piece.HasParentTile(targetBoardPositions, ref position) == false)
                    {
                        // Not in the target zone.
                        continue;
                    }

                    IDamageable damageable = piece as IDamageable;
                    if (damageable == null)
                    {
                        // Not an IDamageable.  Can't be healed.
                        continue;
                    }

                    // Only a true return from Heal counts the piece as healed.
                    if (damageable.Heal(healValue, overHeal))
                    {
                        atLeastOnePieceWasHealed = true;

                        // The source still sets the flag, so if it was the only piece healed the
                        // callback gets an empty list.
                        if (piece != sourcePiece)
                        {
                            // Add to the healed list so we can pass it back to the caller if they want it.
                            healedBoardPositions.Add(position);
                        }
                    }
                }

                // When no piece was healed, neither the sound nor the callback runs.
                if (atLeastOnePieceWasHealed)
                {
                    // Play the SFX.
                    AudioManager.Instance.PlaySFXEachXFrames(m_HealSFX, 5);

                    if(onCompleted != null)
                    {
                        onCompleted(healedBoardPositions);
                    }
                }
            }
        }

        /// <summary>
        /// Args: target positions (null means all ponies), whether to share one shield, and the
        /// shield's hit count. Targets are filtered the same way as in ActionHealPonies.
        /// </summary>
        private void ActionProtectPonies(object sender, params object[] args)
        {
            IList<Vector2Int> targetBoardPositions = null;
            bool applyToAffectedPonies = false;
            int nbHits = 0;
            if (args.Length > 2)
            {
                targetBoardPositions = (IList<Vector2Int>)args[0] ?? m_DefaultPonyPositions;
                applyToAffectedPonies = (bool)args[1];
                nbHits = (int)args[2];
            }
            else
            {
                Debug.LogWarning("ActionProtectPonies game event expects 5 arguments.");
            }

            PocketPonyBase pony = sender as PocketPonyBase;
            if (pony is PocketPonyBase && targetBoardPositions != null)
            {
                var pos = 0;
                if (applyToAffectedPonies)
                {
                    // Create one shield to be used by all affected ponies.
                    var shield = CreateShield(nbHits);
                    for (int i = 0; i < targetBoardPositions.Count; i++)
                    {
                        pos = targetBoardPositions[i].x;
                        // ensure that the target board position is within bounds and that the target actually exists.
                        if (pos < m_Board.PonyControllers.Count && m_Board.PonyControllers[pos].Exists && !m_Board.PonyControllers[pos].HasFainted)
                        {
                            m_Board.PonyControllers[pos].Protect(shield);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < targetBoardPositions.Count; i++)
                    {
                        pos = targetBoardPositions[i].x;
                        // ensure that the target board position is within bounds and that the target actually exists.
                        if (pos < m_Board.PonyControllers.Count && m_Board.PonyControllers[pos].Exists && !m_Board.PonyControllers[pos].HasFainted)
                        {
                            // Create one shield per affected PonyController.
                            m_Board.PonyControllers[pos].Protect(CreateShield(nbHits));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A hit count of zero or less gives null, which is then passed to Protect.
        /// </summary>
        private static PocketPonyShield CreateShield(int nbHits)
        {
            return nbHits > 0 ? new PocketPonyShield(nbHits) : null;
        }

        /// <summary>
        /// Swaps the pony with id args[0] for args[1], both read through ToString.
        /// </summary>
        private void ActionSwapPony(object sender, params object[] args)
        {
            if (args.Length > 1)
            {
                string boardId = args[0].ToString();
                string replacementId = args[1].ToString();

                m_Board.SwapPony(boardId, replacementId);
            }

            // NOTE:  Force save the state when a pony is swapped out.
            m_ChallengeView.SaveCurrentState();

            // If the turn is interrupted by a swap (ex. pony vamp is triggered and it then heals, hurts a pony, the game should continue)
            m_Board.Continue();
        }

        /// <summary>
        /// Forwards a game piece's shot to the projectile controller. Args: board column (int),
        /// wave position (float), damage (int), speed (float).
        /// </summary>
        private void ActionShoot(object sender, params object[] args)
        {
            if (sender is GamePieceBase)
            {
                // The is checks need exact boxed types, so a damage passed as a float or a speed
                // passed as a double fails here and only logs a warning.
                if (args.Length > 3 && args[0] is int && args[1] is float && args[2] is int && args[3] is float)
                {
                    int boardX = (int)args[0];
                    float waveY = (float)args[1];
                    int damage = (int)args[2];
                    float speed = (float)args[3];

                    m_ProjectileController.Shoot((GamePieceBase)sender, boardX, waveY, damage, speed);
                }
                else
                {
                    Debug.LogWarning("ActionShoot expects 3 arguments (Vector2Int, int, float)");
                }
            }
        }

        //currently supports adding/removing an EffectBase Component up/down a target Pony's hierarchy tree
        private void TriggerEffectOnPonies(object sender, params object[] args)
        {
            // Args: positions (null means every board tile), effect type, enable flag and an
            // optional parameter dictionary. Each position's x is used as a pony index.
            IList<Vector2Int> targetBoardPositions = null;
            Type effectType = null;
            bool isEnabled = false;
            Dictionary<string, object> parameters = null;
            if (args.Length > 2)
            {
                targetBoardPositions = (IList<Vector2Int>)args[0] ?? m_DefaultTargetBoardPositions;
                effectType = (Type)args[1];
                isEnabled = (bool)args[2];
            }
            else
            {
                Debug.LogWarning("TriggerEffect game event expects 3 arguments (IList<Vector2Int>, System.Type, bool)");
            }

            if (args.Length > 3)
            {
                parameters = (Dictionary<string, object>)args[3];
            }

            int pos = 0;
            // Targets are filtered by index, existence and fainted state as in the other pony
            // handlers.
            for (int i = 0; i < targetBoardPositions.Count; i++)
            {
                pos = targetBoardPositions[i].x;
                // ensure that the target board position is within bounds and that the target actually exists.
                if (pos < m_Board.PonyControllers.Count && m_Board.PonyControllers[pos].Exists && !m_Board.PonyControllers[pos].HasFainted)
                {
                    ToggleEffect(m_Board.PonyControllers[pos].gameObject, effectType, isEnabled, parameters);
                }
            }
        }

        /// <summary>
        /// Args: effect type, enable flag and an optional parameter dictionary, applied to every
        /// active piece. ActionPoisonBoard calls this directly with args it builds itself.
        /// </summary>
        private void TriggerEffectOnActiveGamePieces(object sender, params object[] args)
        {
            // Card placement can trigger a slight position adjustment (tile shifting) that can lead to tile membership change.
            // Therefore, we must refresh all tiles to ensure correct assessment of membership inside the context refresh (which occurs at WaveStart)
            m_Board.RefreshAllTiles();

            Type effectType = null;
            bool isEnabled = false;
            Dictionary<string, object> parameters = null;
            if (args.Length > 1)
            {
                effectType = (Type)args[0];
                isEnabled = (bool)args[1];
            }
            else
            {
                Debug.LogWarning("TriggerEffect game event expects 3 arguments (System.Type, bool)");
            }

            if (args.Length > 2)
            {
                parameters = (Dictionary<string, object>)args[2];
            }

            // The sound plays once before the loop, and only for poison or stun effects.
            PlaySpecialEffectSFX(effectType);

            for (int i = 0; i < m_Board.TurnContext.ActiveGamePieces.Count; i++)
            {
                ToggleEffect(m_Board.TurnContext.ActiveGamePieces[i].gameObject, effectType, isEnabled, parameters);
            }
        }

        /// <summary>
        /// Like TriggerEffectOnActiveGamePieces, but args[0] limits the change to pieces whose
        /// parent tile is in the given positions. Null positions mean every tile.
        /// </summary>
        private void TriggerEffectOnGamePieces(object sender, params object[] args)
        {
            // Card placement can trigger a slight position adjustment (tile shifting) that can lead to tile membership change.
            // Therefore, we must refresh all tiles to ensure correct assessment of membership inside the context refresh (which occurs at WaveStart)
            m_Board.RefreshAllTiles();

            IList<Vector2Int> tilePositions = null;
            Type effectType = null;
            bool isEnabled = false;
            Dictionary<string, object> parameters = null;
            if (args.Length > 2)
            {
                tilePositions = (IList<Vector2Int>)args[0] ?? m_DefaultTargetBoardPositions;
                effectType = (Type)args[1];
                isEnabled = (bool)args[2];
            }
            else
            {
                Debug.LogWarning("TriggerEffect game event expects 3 arguments (IList<Vector2Int>, System.Type, bool)");
            }

            if (args.Length > 3)
            {
                parameters = (Dictionary<string, object>)args[3];
            }

            PlaySpecialEffectSFX(effectType);

            GamePieceBase gamePiece = null;
            Vector2Int gamePiecePosition = Vector2Int.zero;
            for (int i = 0; i < m_Board.TurnContext.ActiveGamePieces.Count; i++)
            {
                gamePiece = m_Board.TurnContext.ActiveGamePieces[i];
                // HasParentTile also writes the matched tile into gamePiecePosition, which this
                // method does not use.
                if (!gamePiece.HasParentTile(tilePositions, ref gamePiecePosition))
                {
                    continue;
                }

                ToggleEffect(gamePiece.gameObject, effectType, isEnabled, parameters);
            }
        }

        /// <summary>
        /// Toggles an effect on the sending game piece only. It needs a Type and a bool, plus an
        /// optional parameter dictionary, and logs an error if those are missing.
        /// </summary>
        private void TriggerEffectOnGamePiece(object sender, params object[] args)
        {
            if (args.Length > 1 && args[0] is Type && args[1] is bool)
            {
                GamePieceBase gamePiece = (GamePieceBase)sender;
                Type effectType = (Type)args[0];
                bool isEnabled = (bool)args[1];
                Dictionary<string, object> parameters = null;
                if (args.Length > 2)
                {
                    parameters = (Dictionary<string, object>)args[2];
                }

                if (gamePiece != null)
                {
                    ToggleEffect(gamePiece.gameObject, effectType, isEnabled, parameters);
                }
            }
            else
            {
                Debug.LogError("TriggerEffectOnGamePiece expects 2 or 3 arguments (System.Type, bool, Dictionary<string, object>).");
            }
        }

        /// <summary>
        /// Finds every EffectBase on obj and its children, including inactive ones, and keeps only
        /// those whose runtime type is exactly effectType. If parameters hold a non-empty "Id", it
        /// also keeps only effects with that Id. The rest are switched with IsEnabled and get the
        /// same parameters. A null effectType does nothing.
        /// </summary>
        public static void ToggleEffect(GameObject obj, Type effectType, bool isEnabled, Dictionary<string, object> parameters = null)
        {
            if (effectType != null)
            {
                List<EffectBase> effects = new List<EffectBase>();
                // NOTE:  Having inactive effects is how we manage queueing them up during a turn.  So, 
                //        when Enabling an effect we should always look for inactive components.
                obj.GetComponentsInChildren(true, effects);
                // The GetType comparison leaves out subclasses of effectType.
                effects.RemoveAll(x => x.GetType() != effectType);
                if (parameters != null && parameters.ContainsKey("Id"))
                {
                    string requestedId = parameters["Id"].ToString();
                    // An empty or null Id applies no Id filter.
                    if (string.IsNullOrEmpty(requestedId) == false)
                    {
                        effects.RemoveAll(x => x.Id.CompareTo(requestedId) != 0);
                    }
                }

                for (int i = 0; i < effects.Count; i++)
                {
                    effects[i].IsEnabled(isEnabled, parameters);
                }
            }
        }

        /// <summary>
        /// Turns poison args (potency, count, interval) into a parameter dictionary and enables
        /// PoisonEffect on every active piece. Missing args leave potency 0, count 1 and interval
        /// 0.
        /// </summary>
        private void ActionPoisonBoard(object sender, params object[] args)
        {
            // Parse out our params:
            float potency = 0;
            int poisonCount = 1;
            float poisonInterval = 0;
            if (args.Length > 2)
            {
                potency = (float)args[0];
                poisonCount = (int)args[1];
                poisonInterval = (float)args[2];
            }
            else
            {
                Debug.LogWarning("ActionPoisonBoard game event expects 3 arguments (float, int, float).");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("PoisonPotency", potency);
            parameters.Add("PoisonCount", poisonCount);
            parameters.Add("PoisonInterval", poisonInterval);


            // Through this call the poison sound plays and the tiles are refreshed before the
            // effect is enabled.
            TriggerEffectOnActiveGamePieces(sender, typeof(PoisonEffect), true, parameters);
        }

        /// <summary>
        /// Sets the board's FrozenTimerDuration to args[0], or to 0 when no argument is given.
        /// </summary>
        private void ActionPauseTimer(object sender, params object[] args)
        {
            float duration = 0;
            if (args.Length > 0)
            {
                duration = (float)args[0];
            }
            else
            {
                Debug.LogWarning("ActionPauseTimer game event expects 1 argument (float)");
            }

            m_Board.FrozenTimerDuration = duration;
        }

        private void ClearBoardProjectiles(object sender, params object[] args)
        {
            m_ProjectileController.ClearActiveProjectiles();
        }

        /// <summary>
        /// Effect types other than poison and stun play no sound.
        /// </summary>
        private void PlaySpecialEffectSFX(Type effectType)
        {
            if (effectType == typeof(PoisonEffect))
            {
                AudioManager.Instance.PlaySFXEachXFrames(m_PoisonSFX, 5);
            }
            else if (effectType == typeof(StunEffect))
            {
                AudioManager.Instance.PlaySFXEachXFrames(m_StunSFX, 5);
            }
        }

        /// <summary>
        /// The sender must be a Bomb and args[0] its BombData. Pieces on the bomb's own tile
        /// explode at once, then rings go out along the row and the column. Each radius step adds
        /// one more m_ExplosionDelay.
        /// </summary>
        private void TriggerBombOnGameBoard(object sender, params object[] args)
        {
            Bomb bomb = (Bomb)sender;
            BombData data = args.Length > 0 ? (BombData)args[0] : null;
            if (bomb != null && data != null)
            {
                // Card placement can trigger a slight position adjustment (tile shifting) that can lead to sudden change in
                // orphan status.  Therefore, we must refresh all tiles to ensure correct assessment of firing out a bomb right
                // after a card placement
                m_Board.RefreshAllTiles();

                // Create and execute an explosion without delay for the center pieces
                new BombExplosion(new List<Vector2Int> { bomb.BoardPosition }, bomb, data, m_Board, m_ExplosionParticles);
                // Loop through all the expected explosion positions in increasing radius values, register them accordingly
                // in order to ensure each game piece explodes at the right delay
                List<Vector2Int> explosionPositions;
                int radiusIndex = 0;
                // Each step covers the two tiles at that distance left and right of the bomb. With
                // BlastRadius (2,1) at (3,4): (4,4) and (2,4) after 0.15s, then (5,4) and (1,4)
                // after 0.30s.
                for (radiusIndex = 1; radiusIndex < data.BlastRadius.x + 1; radiusIndex++)
                {
                    explosionPositions = new List<Vector2Int>();
                    explosionPositions.Add(new Vector2Int(bomb.BoardPosition.x + radiusIndex, bomb.BoardPosition.y));
                    explosionPositions.Add(new Vector2Int(bomb.BoardPosition.x - radiusIndex, bomb.BoardPosition.y));
                    m_BombExplosions.Add(new BombExplosion(radiusIndex * m_ExplosionDelay, explosionPositions, bomb, data, m_Board, m_ExplosionParticles, OnExplosionDone));
                }
                // Same for the column: with BlastRadius.y of 1, (3,5) and (3,3) explode after
                // 0.15s, at the same time as the first row ring.
                for (radiusIndex = 1; radiusIndex < data.BlastRadius.y + 1; radiusIndex++)
                {
                    explosionPositions = new List<Vector2Int>();
                    explosionPositions.Add(new Vector2Int(bomb.BoardPosition.x, bomb.BoardPosition.y + radiusIndex));
                    explosionPositions.Add(new Vector2Int(bomb.BoardPosition.x, bomb.BoardPosition.y - radiusIndex));
                    m_BombExplosions.Add(new BombExplosion(radiusIndex * m_ExplosionDelay, explosionPositions, bomb, data, m_Board, m_ExplosionParticles, OnExplosionDone));
                }
            }
        }

        /// <summary>
        /// Called by a finished explosion to take itself out of the queue that Update ticks.
        /// </summary>
        private void OnExplosionDone(BombExplosion bombExplosion)
        {
            if (m_BombExplosions.Contains(bombExplosion))
            {
                m_BombExplosions.Remove(bombExplosion);
            }
        }

        /// <summary>
        /// Called by a finished bomb attack to take itself out of the queue that Update ticks.
        /// </summary>
        private void OnBombAttackDone(BombAttack bombAttack)
        {
            if (m_BombAttacks.Contains(bombAttack))
            {
                m_BombAttacks.Remove(bombAttack);
            }
        }

        /// <summary>
        /// Only the enemy anchor's z changes. A true args[0] sets z to 0, a false args[0] with a
        /// float in args[1] sets z to that value, and anything else leaves the anchor where it is.
        /// </summary>
        private void ActionChangeEnemyDepth(object sender, params object[] args)
        {
            if (args.Length > 0)
            {
                Vector3 newPos = m_EnemyAnchor.position;
                if ((bool)args[0])
                {
                    newPos.z = 0;
                    m_EnemyAnchor.position = newPos;
                }
                else if (args.Length > 1)
                {
                    newPos.z = (float)args[1];
                    m_EnemyAnchor.position = newPos;
                }
            }
        }
    }
}
