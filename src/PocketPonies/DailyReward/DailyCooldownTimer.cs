using System;
using PocketPonies.Utilities;

namespace PocketPonies.DailyReward
{
    /// <summary>
    /// Counts down the wait for the next reward box on the game clock; when it ends the next box
    /// opens (DailyRewardManager.UpdateRewardBoxes).
    /// </summary>
    public class DailyCooldownTimer : SingletonComponent<DailyCooldownTimer>
    {
        private DateTime m_EndTime;
        private bool m_IsRunning = false;

        public DateTime LastClaimTime { get; set; }

        public void StartCooldownTimer(DateTime startTime, TimeSpan cooldown)
        {
            m_EndTime = startTime + cooldown;
            m_IsRunning = true;
        }

        public void StopCooldownTimer()
        {
            m_IsRunning = false;
        }

        private void Update()
        {
            if (m_IsRunning && TimeUtilities.CurrentTime >= m_EndTime)
            {
                m_IsRunning = false;
                DailyRewardManager.Instance.UpdateRewardBoxes();
            }
        }
    }
}
