using System;
using System.Collections.Generic;

namespace PocketPonies.DailyReward
{
    /// <summary>
    /// The player's place in the daily reward calendars: the active calendar and the state of each
    /// of its boxes, saved as one string of state numbers ("2,1,0,...").
    /// </summary>
    public class CalenderDataProgress
    {
        private const char SEPARATOR = ',';

        public uint m_CalenderIndex = 0;
        public List<RewardDataProgress> m_RewardData = new List<RewardDataProgress>();

        /// <summary>
        /// All boxes locked, count of them.
        /// </summary>
        public void ResetRewardProgress(int count)
        {
            m_RewardData.Clear();
            for (int i = 0; i < count; i++)
            {
                m_RewardData.Add(new RewardDataProgress());
            }
        }

        public string Serialize(uint count)
        {
            List<string> states = new List<string>();
            for (int i = 0; i < count && i < m_RewardData.Count; i++)
            {
                states.Add(((int)m_RewardData[i].m_RewardState).ToString());
            }
            return string.Join(SEPARATOR.ToString(), states);
        }

        /// <summary>
        /// Sized to count boxes: saved states beyond it are dropped, boxes without one stay locked.
        /// </summary>
        public void Deserialize(string data, uint count)
        {
            ResetRewardProgress((int)count);
            string[] states = data.Split(SEPARATOR);
            for (int i = 0; i < count && i < states.Length; i++)
            {
                int state;
                if (int.TryParse(states[i], out state) && Enum.IsDefined(typeof(RewardDataProgress.eRewardState), state))
                {
                    m_RewardData[i].m_RewardState = (RewardDataProgress.eRewardState)state;
                }
            }
        }
    }
}
