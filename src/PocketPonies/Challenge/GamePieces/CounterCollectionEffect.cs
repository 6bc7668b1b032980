/*
 * Shows a TextMeshPro counter such as "+ 5" on an effect that spins upwards when collected. The
 * initializers hide the text and fill in the amount, Collect shows it at full alpha, and OnUpdate
 * fades it out as m_Time grows.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PocketPonies.Challenge.GamePieces
{
    [RequireComponent(typeof(TextMeshPro))]
    public class CounterCollectionEffect : SpinUpwardsEffect
    {
        private const string COUNTER_FORMAT = "+ {0}";
        private TextMeshPro m_Counter;
        [Header("Text Mesh Pro")]
        [SerializeField]
        private string m_CounterFormat = COUNTER_FORMAT;

        #region IPickup implementation
        /// <summary>
        /// Colours the text from BOOST_TEXT_COLOURS only when the pickup is a Boost whose type has
        /// an entry, then writes its Value through m_CounterFormat. m_Counter is assigned only in
        /// the parameterless Initialize, so that must have run first.
        /// </summary>
        public override void Initialize<T>(Pickup<T> pickup)
        {
            base.Initialize(pickup);

            if (pickup != null)
            {
                Boost boost = pickup as Boost;
                if (boost != null && eBoostType.BOOST_TEXT_COLOURS.ContainsKey(boost.Type))
                {
                    m_Counter.color = eBoostType.BOOST_TEXT_COLOURS[boost.Type];
                }

                m_Counter.SetText(string.Format(m_CounterFormat, pickup.Value));
            }
        }
        #endregion

        #region Base Overrides
        /* Use this for initialization */
        public override void Initialize()
        {
            base.Initialize();

            if (m_Counter == null)
            {
                m_Counter = GetComponent<TextMeshPro>();
            }

            m_Counter.alpha = 0.0f;
        }

        public void Initialize(int counterAmount)
        {
            Initialize();
            m_Counter.SetText(string.Format(m_CounterFormat, counterAmount));
        }

        public override void Collect(Action oncollected)
        {
            base.Collect(oncollected);
            m_Counter.alpha = 1.0f;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Skipped when m_FadeTime is zero or less. Otherwise alpha stays at 1 until m_Time
            // passes m_FadeTime, then falls linearly: with m_FadeTime 0.6 and m_Time 0.8, alpha is
            // 0.2 / 0.4 = 0.5.
            if(m_FadeTime > 0.0f)
                m_Counter.alpha = Mathf.Clamp01((1.0f - m_Time) / (1.0f - m_FadeTime));
        }
        #endregion
    }
}
