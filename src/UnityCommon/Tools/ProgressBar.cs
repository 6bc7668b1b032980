using System;
using UnityEngine;

namespace UnityCommon.Tools
{
    /// <summary>
    /// A bar whose centre piece is scaled along x to its value over its maximum. A new target is reached
    /// over time (at m_FillSpeed of the full bar a second) or at once; each step updates the value and,
    /// once the target is reached, the bar is done and calls back.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField]
        protected Transform m_Centre;

        [SerializeField]
        private float m_FillSpeed = 1f;

        private float m_FullScale = 1f;
        private bool m_HasFullScale;
        private int m_MaxValue;
        private int m_CurrentValue;
        private float m_CurrentRatio;
        private float m_TargetRatio;
        private bool m_IsUpdating;
        private Action m_OnTargetReached;

        public int MaxValue { get { return m_MaxValue; } }

        public int CurrentValue { get { return m_CurrentValue; } }

        public bool IsFull { get { return m_CurrentValue >= m_MaxValue; } }

        public float CurrentRatio { get { return m_CurrentRatio; } }

        public void Initialize(int maxValue, Action onTargetReached = null, int currentValue = 0)
        {
            if (!m_HasFullScale)
            {
                Reinitialize();
            }

            m_MaxValue = maxValue;
            m_OnTargetReached = onTargetReached;
            m_IsUpdating = false;
            SetRatio(GetRatio(currentValue));
        }

        /// <summary>
        /// Takes the centre piece's present width as the full bar's.
        /// </summary>
        public void Reinitialize()
        {
            m_FullScale = m_Centre.localScale.x;
            m_HasFullScale = true;
        }

        public virtual void SetTarget(int target, bool immediate = false)
        {
            m_TargetRatio = GetRatio(target);
            if (immediate)
            {
                SetRatio(m_TargetRatio);
                m_IsUpdating = false;
                OnDone();
            }
            else
            {
                m_IsUpdating = true;
            }
        }

        /// <summary>
        /// Fills over time from currentRatio to targetRatio of the bar, then calls onTargetReached (in
        /// place of the bar's own callback).
        /// </summary>
        public void SetTargetRatio(float targetRatio, float currentRatio, Action onTargetReached)
        {
            m_OnTargetReached = onTargetReached;
            SetRatio(currentRatio);
            m_TargetRatio = targetRatio;
            m_IsUpdating = true;
        }

        protected virtual void Update()
        {
            if (m_IsUpdating)
            {
                float step = m_FillSpeed * Time.deltaTime;
                SetRatio(m_CurrentRatio < m_TargetRatio ? Mathf.Min(m_CurrentRatio + step, m_TargetRatio) : Mathf.Max(m_CurrentRatio - step, m_TargetRatio));
                if (m_CurrentRatio == m_TargetRatio)
                {
                    m_IsUpdating = false;
                    OnDone();
                }
            }
        }

        protected virtual void OnValueUpdated(float currentRatio)
        {
            Vector3 scale = m_Centre.localScale;
            scale.x = m_FullScale * currentRatio;
            m_Centre.localScale = scale;
        }

        protected virtual void OnDone()
        {
            if (m_OnTargetReached != null)
            {
                m_OnTargetReached();
            }
        }

        private float GetRatio(int value)
        {
            return m_MaxValue > 0 ? Mathf.Clamp01(value / (float)m_MaxValue) : 0f;
        }

        private void SetRatio(float ratio)
        {
            m_CurrentRatio = ratio;
            m_CurrentValue = Mathf.RoundToInt(ratio * m_MaxValue);
            OnValueUpdated(ratio);
        }
    }
}
