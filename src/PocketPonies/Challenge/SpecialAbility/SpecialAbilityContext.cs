/*
 * Runs one pony's special ability as a coroutine. ExecuteSpecial marks it running, then the
 * optional action shot plays until its completion callback fires. After that, the action named by
 * the data's ActionId goes out as a game event, and the running flag clears after the effect time.
 * StopSpecial can cut this short at any point and hides the shot. Initialize must come before
 * ExecuteSpecial, because the coroutine reads the stored pony and data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// A pony's special ability on the board (a prefab per action): executed, it plays the pony's action
    /// shot, then does its action through the board's game events (PushBack, Attack, Heal, Protect, Freeze
    /// or Poison with the ability's values) and runs for its effect time.
    /// </summary>
    public class SpecialAbilityContext : MonoBehaviour
    {
        /// <summary>
        /// Seconds that IsSpecialRunning stays true after the action has been fired.
        /// </summary>
        [SerializeField]
        private float m_EffectTime = 1.0f;

        private PonyController m_Pony;
        private SpecialAbilityData m_Data;
        private ActionShot m_ActionShot;
        private bool m_IsSpecialRunning;

        /// <summary>
        /// True from ExecuteSpecial until the effect time ends or StopSpecial runs.
        /// </summary>
        public bool IsSpecialRunning { get { return m_IsSpecialRunning; } }

        public void Initialize(GameBoardInfo gameBoardInfo, int positionIndex, PonyController pony, SpecialAbilityData data, ActionShot actionShot)
        {
            m_Pony = pony;
            m_Data = data;
            m_ActionShot = actionShot;
        }

        public void ExecuteSpecial()
        {
            m_IsSpecialRunning = true;
            // Each call starts its own coroutine, so two calls before the first one ends fire the
            // action twice.
            StartCoroutine(RunSpecial());
        }

        public void StopSpecial()
        {
            // A stop before the shot finishes means no action is fired. A stop after that point
            // does not undo the event already sent.
            StopAllCoroutines();
            if (m_ActionShot != null)
            {
                m_ActionShot.gameObject.SetActive(false);
            }
            m_IsSpecialRunning = false;
        }

        private IEnumerator RunSpecial()
        {
            if (m_ActionShot != null)
            {
                bool isShotDone = false;
                m_ActionShot.Play(() => isShotDone = true);
                // Waits for the shot's callback; a shot that never calls back holds the action
                // until StopSpecial.
                yield return new WaitUntil(() => isShotDone);
            }

            // The action is fired only after the shot, so the effect lands when the shot's
            // animation has finished.
            DoAction(m_Data.Action);
            yield return new WaitForSeconds(m_EffectTime);
            m_IsSpecialRunning = false;
        }

        private void DoAction(SpecialAbilityData.ActionData action)
        {
            switch (action.ActionId)
            {
                case "PushBack":
                    // Values are floats in the data, and RoundToInt turns them into whole amounts.
                    // Unity rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                    GameEvents.Fire(GameEvent.ActionPushBackGamePieces, m_Pony, Mathf.RoundToInt(action.Value));
                    break;
                case "Attack":
                    GameEvents.Fire(GameEvent.ActionAttackBoard, m_Pony, Mathf.RoundToInt(action.Value));
                    break;
                case "Heal":
                    GameEvents.Fire(GameEvent.ActionHealPonies, m_Pony, null, Mathf.RoundToInt(action.Value));
                    break;
                case "Protect":
                    GameEvents.Fire(GameEvent.ActionProtectPonies, m_Pony, null, true, Mathf.RoundToInt(action.Value));
                    break;
                case "Freeze":
                    // Freeze passes the raw float Value, unrounded, to pause the timer, then
                    // triggers a stun on the active game pieces.
                    GameEvents.Fire(GameEvent.ActionPauseTimer, m_Pony, action.Value);
                    GameEvents.Fire(GameEvent.TriggerEffectOnActiveGamePieces, m_Pony, typeof(StunEffect), true);
                    break;
                case "Poison":
                    // Poison passes Value, Count and Interval unchanged.
                    GameEvents.Fire(GameEvent.ActionPoisonBoard, m_Pony, action.Value, action.Count, action.Interval);
                    break;
                default:
                    // An unknown id only logs a warning; the effect-time wait still follows.
                    Debug.LogWarning("Unknown special ability action " + action.ActionId);
                    break;
            }
        }
    }
}
