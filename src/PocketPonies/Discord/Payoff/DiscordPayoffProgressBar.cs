using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Discord.Payoff
{
    /// <summary>
    /// The Discord payoff's kill meter: it fills from empty to a target ratio at m_FillSpeed a second,
    /// telling its listener each step; at each reward anchor it passes it stops and tells which, until
    /// told to go on; it tells when the target is reached. The fill is clipped to its height (the
    /// material's clip height) while it fills.
    /// </summary>
    public class DiscordPayoffProgressBar : MonoBehaviour
    {
        private const string CLIP_HEIGHT_PROPERTY = "_ClipHeight";

        [SerializeField]
        private Renderer m_Fill;
        [SerializeField]
        private Transform m_BottomAnchor;
        [SerializeField]
        private Transform m_TopAnchor;
        /// <summary>
        /// One anchor a reward tier, bottom to top.
        /// </summary>
        [SerializeField]
        private List<Transform> m_RewardAnchors = new List<Transform>();
        [SerializeField]
        private float m_FillSpeed = 0.25f;

        private Action<float> m_OnRatioUpdated;
        private Action<int> m_OnPaused;
        private Action m_OnComplete;
        private float m_Ratio;
        private float m_TargetRatio;
        private int m_NextReward;
        private bool m_IsFilling;
        private bool m_IsPaused;

        public Vector3 BottomAnchorPosition { get { return m_BottomAnchor.position; } }

        public void Initialize(int maxValue, Action<float> onRatioUpdated, Action<int> onPaused, Action onComplete)
        {
            m_OnRatioUpdated = onRatioUpdated;
            m_OnPaused = onPaused;
            m_OnComplete = onComplete;
            m_Ratio = 0f;
            m_NextReward = 0;
            m_IsFilling = false;
            m_IsPaused = false;
            SetClipHeight(0f);
        }

        /// <summary>
        /// Where a reward's anchor sits on the bar, from 0 (bottom) to 1 (top).
        /// </summary>
        public float GetRewardAnchorRatio(int rewardIndex)
        {
            float bottom = m_BottomAnchor.position.y;
            return Mathf.Clamp01((m_RewardAnchors[rewardIndex].position.y - bottom) / (m_TopAnchor.position.y - bottom));
        }

        public void SetTargetRatio(float targetRatio)
        {
            m_TargetRatio = targetRatio;
            m_IsFilling = true;
        }

        public void TogglePause(bool isPaused)
        {
            m_IsPaused = isPaused;
        }

        /// <summary>
        /// The fill keeps its height as its scale instead of its clip, so it scales with what moves it.
        /// </summary>
        public void AdjustClipHeightsToScale()
        {
            Vector3 scale = m_Fill.transform.localScale;
            scale.y *= m_Ratio;
            m_Fill.transform.localScale = scale;
            SetClipHeight(1f);
        }

        private void Update()
        {
            if (!m_IsFilling || m_IsPaused)
            {
                return;
            }

            m_Ratio = Mathf.Min(m_Ratio + m_FillSpeed * Time.deltaTime, m_TargetRatio);
            bool isAtReward = m_NextReward < m_RewardAnchors.Count && GetRewardAnchorRatio(m_NextReward) <= m_Ratio;
            if (isAtReward)
            {
                m_Ratio = GetRewardAnchorRatio(m_NextReward);
            }

            SetClipHeight(m_Ratio);
            m_OnRatioUpdated(m_Ratio);

            if (isAtReward)
            {
                m_IsPaused = true;
                m_OnPaused(m_NextReward++);
            }
            else if (m_Ratio >= m_TargetRatio)
            {
                m_IsFilling = false;
                m_OnComplete();
            }
        }

        private void SetClipHeight(float ratio)
        {
            m_Fill.material.SetFloat(CLIP_HEIGHT_PROPERTY, ratio);
        }
    }
}
