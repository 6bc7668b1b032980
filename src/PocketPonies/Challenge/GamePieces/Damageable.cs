/*
 * Gives a board piece health, drawn from its level's entry in its data's progression, and keeps
 * that health in an assigned HealthBar. Initialize picks the data and level and drops any old bar;
 * AssignHealthBar then fills a new bar to full. All later changes go through the bar: collisions
 * and direct damage lower it, Heal raises it, and saves read and restore it. Until a bar is
 * assigned, health reads as full, the piece never counts as dead, and damage and healing do
 * nothing.
 */
using TMPro;
using UnityEngine;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A piece with health: the Health of its level in its data's progression, held by the health bar it
    /// is given (a piece without a bar takes no damage). Shots damage it and bounce off; it is dead at 0
    /// health, and what follows is up to the kind of piece once the bar has shown it.
    /// </summary>
    public class Damageable<T> : GamePieceBase, IDamageable where T : DamageableData
    {
        #region Serialized Members
        [Header("Damage")]
        [SerializeField]
        protected Transform m_HealthBarAnchor = null;
        [SerializeField]
        protected DamageEffect[] m_DamageEffects = null;
        [SerializeField]
        protected AudioClip[] m_HitSFXs = null;
        [SerializeField]
        protected TextMeshPro m_DamageCounter = null;
        #endregion

        #region Members
        protected T m_Data;
        protected DamageableProgressionData m_ProgressionData;
        private HealthBar m_HealthBar;
        #endregion

        #region Properties
        public DamageableProgressionData DamageableData { get { return m_ProgressionData; } }
        public int CurrentHealth { get { return m_HealthBar != null ? m_HealthBar.CurrentValue : m_ProgressionData.Health; } }
        public bool IsDead { get { return m_HealthBar != null && m_HealthBar.CurrentValue <= 0; } }
        public bool WasRemovedByProjectile { get; private set; }
        #endregion

        #region Public Methods
        public override void Initialize(GameBoardInfo gameBoardInfo, GamePieceLevelInfo gamePieceLevelInfo)
        {
            // The cast yields null for data of another type, which falls back to a default
            // progression entry, just as an empty progression does.
            m_Data = GamePieceManager.Instance.GetGamePieceData(gamePieceLevelInfo.Id) as T;
            // The level is clamped to the list, so level 5 with three entries uses index 2 and a
            // negative level uses index 0.
            m_ProgressionData = m_Data != null && m_Data.Progression.Count > 0
                ? m_Data.Progression[Mathf.Clamp(gamePieceLevelInfo.Level, 0, m_Data.Progression.Count - 1)]
                : new DamageableProgressionData();
            WasRemovedByProjectile = false;

            // A bar left from an earlier use of this piece is destroyed, so only the next
            // AssignHealthBar sets health.
            if (m_HealthBar != null)
            {
                Destroy(m_HealthBar.gameObject);
                m_HealthBar = null;
            }

            base.Initialize(gameBoardInfo, gamePieceLevelInfo);
        }

        public virtual void AssignHealthBar(HealthBar healthBar)
        {
            m_HealthBar = healthBar;
            // Both max and current are the level's Health, so a new bar is always full; Initialize
            // must have run first so that m_ProgressionData is set.
            m_HealthBar.Initialize(m_ProgressionData.Health, OnHealthUpdateDone, m_ProgressionData.Health);
            // SetParent with false keeps local values and the next line zeroes the position, so
            // the bar sits exactly on the anchor, or on the piece when there is no anchor.
            m_HealthBar.transform.SetParent(m_HealthBarAnchor != null ? m_HealthBarAnchor : transform, false);
            m_HealthBar.transform.localPosition = Vector3.zero;
            UpdateDamageCounter();
        }

        /// <summary>
        /// A shot that hits a living piece bounces off it and deals its damage.
        /// </summary>
        public override bool HandleCollision(IProjectile projectile, Vector2 hit)
        {
            // A dead piece returns false and does not bounce the shot.
            if (IsDead)
            {
                return false;
            }

            projectile.Bounce();
            // A shot at a living piece is always bounced, but sound and damage need a bar.
            if (m_HealthBar != null)
            {
                PlayHitSFX();
                TakeDamage(projectile.Damage, true);
            }
            return true;
        }

        public void TakeDirectDamage(eElementId elementId, ePocketPonyRarity rarity, int damage)
        {
            // Element and rarity do not change the damage.
            TakeDamage(damage, false);
        }

        public bool Heal(int amount, bool overHeal)
        {
            if (m_HealthBar == null || IsDead)
            {
                return false;
            }

            // With Health 10 and current health 8, healing 5 gives 10, or 13 with overHeal; above
            // the max, the bar's fill stays full.
            int health = overHeal ? CurrentHealth + amount : Mathf.Min(CurrentHealth + amount, m_ProgressionData.Health);
            // No gain, such as healing at full health without overHeal, returns false and leaves
            // the bar alone.
            if (health <= CurrentHealth)
            {
                return false;
            }

            m_HealthBar.SetTarget(health, false);
            UpdateDamageCounter();
            return true;
        }

        public override void SaveCurrentState(ref SaveState.GamePieceInfo gamePieceInfo)
        {
            base.SaveCurrentState(ref gamePieceInfo);
            // Without a bar this is the full level Health.
            gamePieceInfo.Health = CurrentHealth;
        }

        public override void LoadFromSave(SaveState.GamePieceInfo gamePieceInfo)
        {
            base.LoadFromSave(gamePieceInfo);
            if (m_HealthBar != null)
            {
                // Immediate, so the bar shows the saved value at once and OnHealthUpdateDone runs
                // now.
                m_HealthBar.SetTarget(gamePieceInfo.Health, true);
                UpdateDamageCounter();
            }
        }
        #endregion

        #region Protected Methods
        protected void PlayHitSFX()
        {
            if (m_HitSFXs != null && m_HitSFXs.Length > 0)
            {
                // Random.Range with ints excludes the upper bound, so every clip in the array can
                // be chosen.
                AudioManager.Instance.PlaySFXEachXFrames(m_HitSFXs[Random.Range(0, m_HitSFXs.Length)], 5);
            }
        }

        /// <summary>
        /// The health bar finished showing a change.
        /// </summary>
        protected virtual void OnHealthUpdateDone()
        {
        }
        #endregion

        #region Private Methods
        private void TakeDamage(int damage, bool isFromProjectile)
        {
            if (m_HealthBar == null || IsDead)
            {
                return;
            }

            // The sign is forced, so a damage of -3 also lowers health by 3; from 10 health, 3
            // damage sets the target to 7.
            m_HealthBar.UpdateTarget(-Mathf.Abs(damage));
            if (IsDead)
            {
                // Set only on the hit that kills, so a piece killed by direct damage keeps it
                // false.
                WasRemovedByProjectile = isFromProjectile;
            }

            if (m_DamageEffects != null)
            {
                for (int i = 0; i < m_DamageEffects.Length; ++i)
                {
                    // Each effect is told whether this hit killed the piece.
                    m_DamageEffects[i].OnHit(IsDead);
                }
            }
            UpdateDamageCounter();
        }

        private void UpdateDamageCounter()
        {
            if (m_DamageCounter != null)
            {
                m_DamageCounter.SetText(CurrentHealth.ToString());
            }
        }
        #endregion
    }
}
