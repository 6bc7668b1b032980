/*
 * Stores an integer health value and animates a fill transform's x scale toward that value's share
 * of the maximum. SetTarget and UpdateTarget change the value at once and then either redraw
 * immediately or start a timed lerp. Unity's per-frame Update advances that lerp, and the owner's
 * callback runs when the shown fill reaches the target.
 */
using System;
using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// A health bar: it holds the health (CurrentValue, the target the bar moves to) and shows it as a
    /// fill over its full value; once the fill reached a new target the owner is told.
    /// </summary>
    public class HealthBar : MonoBehaviour
    {
        #region Serialized Members
        [SerializeField]
        protected Transform m_Fill = null;
        [SerializeField]
        protected AlriLix m_FillSprite = null;
        [SerializeField]
        private float m_UpdateTime = 0.25f;
        #endregion

        #region Members
        private int m_MaxValue;
        private int m_CurrentValue;
        private float m_ShownRatio;
        private float m_StartRatio;
        private float m_UpdateTimeLeft;
        private Action m_OnUpdated;
        #endregion

        #region Properties
        public int CurrentValue { get { return m_CurrentValue; } }
        public int MaxValue { get { return m_MaxValue; } }
        public AlriLix FillSprite { get { return m_FillSprite; } }
        #endregion

        #region Public Methods
        public void Initialize(int maxValue, Action onUpdated, int currentValue)
        {
            m_MaxValue = maxValue;
            m_OnUpdated = onUpdated;
            m_CurrentValue = currentValue;
            m_UpdateTimeLeft = 0.0f;
            // Shows the starting fill at once, without calling the callback.
            ShowRatio(TargetRatio);
        }

        /// <summary>
        /// Sets the health (never below 0), shown at once or over the update time.
        /// </summary>
        public void SetTarget(int value, bool immediate)
        {
            m_CurrentValue = Mathf.Max(0, value);
            if (immediate)
            {
                m_UpdateTimeLeft = 0.0f;
                ShowRatio(TargetRatio);
                OnUpdateDone();
            }
            else
            {
                // The lerp starts from what is shown now, so a new target set mid-animation
                // continues from the current fill instead of jumping.
                m_StartRatio = m_ShownRatio;
                m_UpdateTimeLeft = m_UpdateTime;
            }
        }

        public void UpdateTarget(int delta)
        {
            // With health 2, a delta of -5 gives -3, which SetTarget raises to 0.
            SetTarget(m_CurrentValue + delta, false);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A max of 0 shows an empty bar instead of dividing by zero.
        /// </summary>
        private float TargetRatio { get { return m_MaxValue > 0 ? (float)m_CurrentValue / m_MaxValue : 0.0f; } }

        private void Update()
        {
            if (m_UpdateTimeLeft <= 0.0f)
            {
                return;
            }

            m_UpdateTimeLeft -= Time.deltaTime;
            // The lerp weight falls from 1 to 0 as time runs out: going from 10 to 7 of 10 over
            // 0.25 seconds, 0.15 seconds left gives a weight of 0.6 and a fill of 0.88.
            ShowRatio(Mathf.Lerp(TargetRatio, m_StartRatio, Mathf.Max(0.0f, m_UpdateTimeLeft) / m_UpdateTime));
            if (m_UpdateTimeLeft <= 0.0f)
            {
                // The callback runs once per animation, on the frame it ends.
                OnUpdateDone();
            }
        }

        private void ShowRatio(float ratio)
        {
            m_ShownRatio = ratio;
            if (m_Fill != null)
            {
                Vector3 scale = m_Fill.localScale;
                // Values above the max, such as overhealed health, still show a full bar.
                scale.x = Mathf.Clamp01(ratio);
                m_Fill.localScale = scale;
            }
        }

        private void OnUpdateDone()
        {
            if (m_OnUpdated != null)
            {
                m_OnUpdated();
            }
        }
        #endregion
    }
}
