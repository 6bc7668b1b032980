using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.GamePieces;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// Poisons the game piece it is on: switched on with PoisonPotency, PoisonCount and PoisonInterval,
    /// it deals the potency (rounded) as direct damage count times, one every interval, then switches
    /// off. It waits while the game or the board is paused.
    /// </summary>
    public class PoisonEffect : EffectBase
    {
        private const string PARAM_POTENCY = "PoisonPotency";
        private const string PARAM_COUNT = "PoisonCount";
        private const string PARAM_INTERVAL = "PoisonInterval";

        private int m_Damage;
        private int m_DosesLeft;
        private float m_Interval;
        private float m_TimeLeft;

        public override void IsEnabled(bool isEnabled, Dictionary<string, object> parameters)
        {
            base.IsEnabled(isEnabled, parameters);
            if (isEnabled && parameters != null)
            {
                m_Damage = Mathf.RoundToInt((float)parameters[PARAM_POTENCY]);
                m_DosesLeft = (int)parameters[PARAM_COUNT];
                m_Interval = (float)parameters[PARAM_INTERVAL];
                m_TimeLeft = m_Interval;
            }
        }

        private void Update()
        {
            GameBoard board = GetComponentInParent<GameBoard>();
            if (PauseManager.Instance.IsPaused || (board != null && board.IsPaused) || m_DosesLeft <= 0)
            {
                return;
            }

            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft <= 0.0f)
            {
                m_TimeLeft += m_Interval;
                --m_DosesLeft;

                IDamageable damageable = GetComponentInParent<IDamageable>();
                if (damageable != null)
                {
                    damageable.TakeDirectDamage(eElementId.POISON, ePocketPonyRarity.NONE, m_Damage);
                }

                if (m_DosesLeft <= 0)
                {
                    IsEnabled(false, null);
                }
            }
        }
    }
}
