/*
 * Builds a calendar's list of reward boxes from a config table, one DailyRewardData per REWARDS
 * entry in file order. The version is passed on to each box.
 */
using System.Collections;
using System.Collections.Generic;

namespace PocketPonies.DailyReward
{
    /// <summary>
    /// One calendar of reward boxes ({"REWARDS": [box, ...]}).
    /// </summary>
    public class DailyRewardCalendarData
    {
        private const string KEY_REWARDS = "REWARDS";

        private readonly List<DailyRewardData> m_RewardDatas = new List<DailyRewardData>();

        public List<DailyRewardData> RewardDatas { get { return m_RewardDatas; } }

        public void Deserialize(Hashtable table, int version)
        {
            // Clearing first makes a repeat Deserialize replace the boxes instead of adding to
            // them. A null table or a missing REWARDS key leaves the list empty.
            m_RewardDatas.Clear();
            ArrayList rewards = table != null ? table[KEY_REWARDS] as ArrayList : null;
            if (rewards != null)
            {
                // Each entry must be a Hashtable, or the foreach cast throws.
                foreach (Hashtable reward in rewards)
                {
                    DailyRewardData data = new DailyRewardData();
                    data.Deserialize(reward, version);
                    m_RewardDatas.Add(data);
                }
            }
        }
    }
}
