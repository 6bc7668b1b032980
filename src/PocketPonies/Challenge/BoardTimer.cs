using System;
using UnityEngine;
using TelraTia.Utilities;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The clock of the player's turn: it runs down the time until the next wave (counted by the turn's
    /// updates) and tells the turn when it is out. It is disabled in the tutorial missions before the
    /// clock's own (the turn then ends when the player's shots are done); a super timer also runs while
    /// the board is frozen.
    /// </summary>
    public class BoardTimer : MonoBehaviour
    {
        private const string CONFIG_KEY_TIMER_FTUX_MISSION = "ChallengeFtux_Timer_MissionId";

        #region Serialized Members
        [SerializeField]
        private bool m_IsSuper = false;
        [SerializeField]
        private Transform m_Fill = null;
        [SerializeField]
        private GameObject m_FrozenEffect = null;
        #endregion

        #region Members
        private bool m_IsDisabled;
        private bool m_IsActive;
        private float m_Duration;
        private float m_TimeLeft;
        private bool m_HasLoadedTime;
        private Action m_OnTimerDone;
        #endregion

        #region Properties
        public bool TimerIsActive { get { return m_IsActive; } }
        public bool IsDisabled { get { return m_IsDisabled; } }
        public bool IsSuper { get { return m_IsSuper; } }
        #endregion

        #region Public Methods
        public void Initialize(string missionId)
        {
            m_IsDisabled = SaveManager.Instance.Hallway1FTUX && missionId != ConfigurationManager.Instance.GetStringValue(CONFIG_KEY_TIMER_FTUX_MISSION, string.Empty);
            m_IsActive = false;
            ShowFill();
        }

        /// <summary>
        /// Runs the clock for that long (the first time after a load, for the time it had left); onTimerDone is
        /// called when it is out. A disabled clock does not run.
        /// </summary>
        public void StartTimer(float duration, Action onTimerDone)
        {
            m_Duration = duration;
            m_TimeLeft = m_HasLoadedTime ? m_TimeLeft : duration;
            m_HasLoadedTime = false;
            m_OnTimerDone = onTimerDone;
            m_IsActive = !m_IsDisabled;
            ShowFill();
        }

        public void StopTimer()
        {
            m_IsActive = false;
            m_OnTimerDone = null;
        }

        public void UpdateTimer()
        {
            if (!m_IsActive)
            {
                return;
            }

            m_TimeLeft -= Time.deltaTime;
            ShowFill();
            if (m_TimeLeft <= 0.0f)
            {
                m_TimeLeft = 0.0f;
                m_IsActive = false;
                Action onTimerDone = m_OnTimerDone;
                m_OnTimerDone = null;
                if (onTimerDone != null)
                {
                    onTimerDone();
                }
            }
        }

        /// <summary>
        /// Leaves the clock at most that much time, so it runs out soon.
        /// </summary>
        public void CompleteTimer(float time)
        {
            m_TimeLeft = Mathf.Min(m_TimeLeft, time);
            ShowFill();
        }

        public void StopFrozenEffect()
        {
            if (m_FrozenEffect != null)
            {
                m_FrozenEffect.SetActive(false);
            }
        }

        public void SaveCurrentState(ref SaveState.TurnContextInfo turnInfo)
        {
            turnInfo.TimerTimeLeft = m_TimeLeft;
        }

        public void LoadFromSave(SaveState.TurnContextInfo turnInfo)
        {
            m_TimeLeft = turnInfo.TimerTimeLeft;
            m_HasLoadedTime = true;
            ShowFill();
        }
        #endregion

        private void ShowFill()
        {
            if (m_Fill != null)
            {
                Vector3 scale = m_Fill.localScale;
                scale.x = m_Duration > 0.0f ? Mathf.Clamp01(m_TimeLeft / m_Duration) : 0.0f;
                m_Fill.localScale = scale;
            }
        }
    }
}
