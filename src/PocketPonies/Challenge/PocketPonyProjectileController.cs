/*
 * Coordinates the projectiles that ponies fire: it tracks the active ones, moves them on each
 * unpaused frame, and returns them to a single pool when they finish. Setup is split into two
 * calls. PrePonyInitialize stores the shader and ramp texture, registers for game events and
 * attaches the pool's create handler. PostPonyInitialize attaches the get handler, which parents
 * each fetched projectile and adds it to the active list. Shoot starts a looping sound and asks
 * the pony to fire, and each finished projectile plays a particle burst and is released. When no
 * projectiles remain, the loop sound stops and OnShotsDone fires, while kills and magnetized XP
 * are credited to the last pony that shot.
 */
using TelraTia.Patterns.Pooling;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    public class PocketPonyProjectileController : MonoBehaviour
    {
        /// <summary>
        /// Format string. Shoot fills it with a counter so each volley's looping sound has its own
        /// tag, for example "SHOOT_LOOP_SFX_TAG3" for the third shot.
        /// </summary>
        private const string SHOOT_LOOP_SFX_TAG = "SHOOT_LOOP_SFX_TAG{0}";

        [Header("GameBoard")]
        [SerializeField]
        private GameBoard m_GameBoard;

        [Header("Projectile")]
        [SerializeField]
        private GameObjectPool                  m_ProjectilePool                    = null;
        [SerializeField]
        private Transform                       m_ActiveProjectileParent            = null;
        /// <summary>
        /// Projectiles currently in flight. OnProjectileGet fills this list and OnProjectileDone
        /// empties it.
        /// </summary>
        private List<PonyProjectile>            m_ActiveProjectiles                 = new List<PonyProjectile>();
        private Shader                          m_MultiColorRampShader              = null;
        private Texture2D                       m_ColorRampTex                      = null;
        /// <summary>
        /// One material shared by all projectiles, created by the first PonyProjectile.Setup call
        /// through its ref parameter.
        /// </summary>
        private Material                        m_ProjectileMaterial                = null;
        /// <summary>
        /// The pony credited with kills and XP until the next Shoot replaces it.
        /// </summary>
        private PonyController                  m_LastPonyToShoot                   = null;
        private EnemyProjectile                 m_TempEnemyProjectile               = null;

        [Header("SFX")]
        [SerializeField]
        private AudioClip m_ShootLoopSFXStart = null;
        [SerializeField]
        private AudioClip m_ShootLoopSFXLoop = null;
        [SerializeField]
        private AudioClip m_ShootLoopSFXEnd = null;

        [Header("VFX")]
        [SerializeField]
        private ParticleSystem                  m_DisappearParticle                 = null;
        [SerializeField]
        private Vector3                         m_DisappearParticleOffset           = Vector3.zero;
        [SerializeField]
        private ParticleSystem                  m_ExplodeParticle                   = null;
        [SerializeField]
        private Vector3                         m_ExplodeParticleOffset             = Vector3.zero;
        private GamePieces.GamePieceBase        m_TempGamePiece                     = null;
        private GamePieces.IDamageable          m_TempDamageable                    = null;
        /// <summary>
        /// Counter behind the loop sound tag. Stop calls use its current value, so only the most
        /// recent volley's tag is stopped.
        /// </summary>
        private int m_LoopingSFXInstanceCount = 0;

        public GameObjectPool ProjectilePool
        {
            get { return m_ProjectilePool; }
        }

        private event Action                    m_OnShoot                           = null;
        public event Action OnShoot
        {
            add { m_OnShoot += value; }
            remove { m_OnShoot -= value; }
        }

        private event Action                    m_OnShotsDone                       = null;
        public event Action OnShotsDone
        {
            add { m_OnShotsDone += value; }
            remove { m_OnShotsDone -= value; }
        }

        private void Update()
        {
            if (PauseManager.Instance.IsPaused || m_GameBoard.IsPaused)
            {
                return;
            }

            // Only moves projectiles. Removal happens through their finish callback.
            for (int i = 0; i < m_ActiveProjectiles.Count; i++)
            {
                m_ActiveProjectiles[i].UpdateProjectile();
            }
        }

        private void OnDestroy()
        {
            if (!AudioManager.IsInstanceNull)
            {
                // Skipped when the AudioManager instance is already gone.
                AudioManager.Instance.StopLoopingSFX(string.Format(SHOOT_LOOP_SFX_TAG, m_LoopingSFXInstanceCount), true);
            }

            // Matches the registrations made in PrePonyInitialize.
            GameEvents.Unregister(GameEvent.OnGamePieceRemoved, this);
            GameEvents.Unregister(GameEvent.OnCurrencyCollected, this);
        }

        public void PrePonyInitialize(Shader colorRampShader, Texture2D colorRampTexture)
        {
            m_MultiColorRampShader = colorRampShader;
            m_ColorRampTex = colorRampTexture;

            GameEvents.Register(GameEvent.OnGamePieceRemoved, this);
            GameEvents.Register(GameEvent.OnCurrencyCollected, this);

            // Detaching first keeps OnProjectileCreated from being attached twice if this method
            // runs again.
            m_ProjectilePool.ActionOnCreate -= OnProjectileCreated;
            m_ProjectilePool.ActionOnCreate += OnProjectileCreated;
        }

        public void PostPonyInitialize()
        {
            // The get handler is attached only here, after the ponies are initialized. Detaching
            // first keeps a single subscription.
            m_ProjectilePool.ActionOnGet -= OnProjectileGet;
            m_ProjectilePool.ActionOnGet += OnProjectileGet;
        }

        public void Shoot(PonyController ponyController)
        {
            m_LastPonyToShoot = ponyController;

            // Incremented before playing, so this volley's tag differs from the previous one's.
            m_LoopingSFXInstanceCount++;
            AudioManager.Instance.PlayLoopingSFX(string.Format(SHOOT_LOOP_SFX_TAG, m_LoopingSFXInstanceCount),
                m_ShootLoopSFXStart, m_ShootLoopSFXLoop, m_ShootLoopSFXEnd, 1, true);

            // The shooter is recorded and the sound started before the pony fires, so projectiles
            // spawned here already count for this pony.
            ponyController.ShootAllProjectiles();

            if (m_OnShoot != null)
            {
                m_OnShoot();
            }
        }

        public void KillAllProjectiles()
        {
            // Iterates over a copy because OnProjectileDone removes entries from
            // m_ActiveProjectiles.
            List<PonyProjectile> temp = new List<PonyProjectile>(m_ActiveProjectiles);
            for (int i = 0; i < temp.Count; i++)
            {
                // A null killer makes each projectile play the disappear particle instead of the
                // explosion.
                OnProjectileDone(temp[i], null);
            }

            // Fires even when no projectiles were active.
            if (m_OnShotsDone != null)
            {
                m_OnShotsDone();
            }
        }

        private void OnProjectileCreated(GameObject poolObject)
        {
            PonyProjectile ponyProjectile = poolObject.GetComponent<PonyProjectile>();
            if (ponyProjectile != null)
            {
                // Checked before Setup, because Setup fills a null material through the ref
                // parameter. Only that first material gets the ramp shader and texture, and later
                // projectiles share it.
                bool setShader = m_ProjectileMaterial == null;
                ponyProjectile.Setup(ref m_ProjectileMaterial, OnProjectileDone);

                if (setShader)
                {
                    m_ProjectileMaterial.shader = m_MultiColorRampShader;
                    m_ProjectileMaterial.SetTexture("_RampTex", m_ColorRampTex);
                }
            }
        }

        private void OnProjectileGet(GameObject poolObject)
        {
            PonyProjectile ponyProjectile = poolObject.GetComponent<PonyProjectile>();
            if (ponyProjectile != null)
            {
                ponyProjectile.transform.parent = m_ActiveProjectileParent;
                m_ActiveProjectiles.Add(ponyProjectile);
            }
        }

        private void OnProjectileDone(PonyProjectile projectile, UnityEngine.Object killer)
        {
            // The particle color comes from the projectile's element through the multi-ramp color.
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
            Color col = Color.white;
            eElementId.SetMultiRampColor(projectile.ElementId, ref col);
            emitParams.startColor = col;

            m_TempEnemyProjectile = killer as EnemyProjectile;
            // A projectile killed by an enemy projectile explodes. Any other killer, including
            // null, plays the disappear effect, and each effect has its own offset from the
            // projectile's position.
            if (m_TempEnemyProjectile != null)
            {
                emitParams.position = projectile.transform.position + m_ExplodeParticleOffset;
                m_ExplodeParticle.Emit(emitParams, 1);
            }
            else
            {
                emitParams.position = projectile.transform.position + m_DisappearParticleOffset;
                m_DisappearParticle.Emit(emitParams, 1);
            }

            m_ActiveProjectiles.Remove(projectile);

            // The flag stops a projectile that finishes twice from being released twice.
            if (!projectile.HasBeenReleased)
            {
                projectile.HasBeenReleased = true;
                m_ProjectilePool.Release(projectile.gameObject);
            }

            // Runs every time the last active projectile finishes.
            if (m_ActiveProjectiles.Count == 0)
            {
                OnAllProjectilesDone();
            }
        }

        private void OnAllProjectilesDone()
        {
            AudioManager.Instance.StopLoopingSFX(string.Format(SHOOT_LOOP_SFX_TAG, m_LoopingSFXInstanceCount), true);

            if (m_OnShotsDone != null)
            {
                m_OnShotsDone();
            }
        }

        private void OnGamePieceRemoved(object sender, params object[] args)
        {
            m_TempDamageable = sender as GamePieces.IDamageable;
            // Only dead damageables that were removed by a projectile count as kills.
            if (m_TempDamageable != null && m_TempDamageable.IsDead && m_TempDamageable.WasRemovedByProjectile)
            {
                // The kill is credited to m_LastPonyToShoot. That can differ from the pony whose
                // projectile did the damage if another pony has shot since.
                GameEvents.Fire(GameEvent.OnGamePieceDestroyed, m_LastPonyToShoot, sender);

                m_TempGamePiece = sender as GamePieces.GamePieceBase;
                // Only enemies notify the pony, and only if some pony has shot.
                if (m_TempGamePiece is GamePieces.Enemy && m_LastPonyToShoot != null)
                {
                    m_LastPonyToShoot.OnDestroyedEnemyWithProjectile(m_TempGamePiece.transform.position, m_TempGamePiece.ElementId);
                }
            }
        }

        private void OnCurrencyCollected(object sender, params object[] args)
        {
            // The sender must be a Type, because casting any other non-null object here throws.
            Type t = (Type)sender;
            // Expects args[0] to be a boxed float amount and args[1] a boxed bool.
            if (t != null && t == typeof(XPCurrency) && args.Length > 1)
            {
                // The amount is floored, so 12.7 becomes 12.
                int collectedAmount = Mathf.FloorToInt((float)args[0]);
                bool wasMagnetized = (bool)args[1];
                // Only magnetized XP is credited to the last shooter.
                if (wasMagnetized)
                {
                    GameEvents.Fire(GameEvent.OnXPCollected, m_LastPonyToShoot, collectedAmount);
                }
            }
        }
    }
}
