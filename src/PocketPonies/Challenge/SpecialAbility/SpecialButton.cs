using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge.SpecialAbility
{
    /// <summary>
    /// A pony's special button: it fills as the pony earns its special and fires only when full, which
    /// empties it. Full, it pulses with the other special buttons. A disabled one (no special, or the
    /// tutorial) stays off.
    /// </summary>
    public class SpecialButton : UIButton
    {
        #region Serialized Members
        [Header("Special")]
        [SerializeField]
        private List<AlriLix> m_ColorRampedVisuals = new List<AlriLix>();
        [SerializeField]
        private Transform m_IconAnchor = null;
        [SerializeField]
        private Transform m_Fill = null;
        [SerializeField]
        private float m_PulseScale = 0.1f;
        #endregion

        #region Members
        private float m_Ratio;
        private bool m_IsDisabled;
        #endregion

        #region Properties
        public List<AlriLix> ColorRampedVisuals { get { return m_ColorRampedVisuals; } }
        public Transform IconAnchor { get { return m_IconAnchor; } }
        public float Ratio { get { return m_Ratio; } }
        public bool IsFull { get { return m_Ratio >= 1.0f; } }
        public bool IsDisabled { get { return m_IsDisabled; } }
        #endregion

        #region Public Methods
        public void Initialize(eElementId elementId)
        {
            m_IsDisabled = false;
            eElementId.SetMultiRampColor(elementId, m_ColorRampedVisuals);
            SetFillRatio(0.0f);
        }

        public void Disable()
        {
            m_IsDisabled = true;
            SetEnabled(false);
        }

        public override void SetEnabled(bool isEnabled)
        {
            base.SetEnabled(isEnabled && !m_IsDisabled);
        }

        public void SetFillRatio(float ratio)
        {
            m_Ratio = Mathf.Clamp01(ratio);
            ForceUpdateClippingLimits();
        }

        /// <summary>
        /// Shows the fill at its ratio.
        /// </summary>
        public void ForceUpdateClippingLimits()
        {
            if (m_Fill != null)
            {
                Vector3 scale = m_Fill.localScale;
                scale.y = m_Ratio;
                m_Fill.localScale = scale;
            }
        }

        /// <summary>
        /// The pulse of a full button, from 0 to 1 (the others rest at their size).
        /// </summary>
        public void UpdatePulseRatio(float pulseRatio)
        {
            transform.localScale = Vector3.one * (1.0f + (IsFull ? m_PulseScale * Mathf.Sin(pulseRatio * Mathf.PI) : 0.0f));
        }

        public override void OnButtonFire()
        {
            if (IsFull && m_IsEnabled)
            {
                base.OnButtonFire();
                SetFillRatio(0.0f);
            }
            else
            {
                RefreshVisualStartState();
            }
        }
        #endregion
    }
}
