using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Discord.Payoff
{
    /// <summary>
    /// How a Discord challenge ended: the enemies destroyed, the reward tiers that reaches and whether it
    /// reaches the top one.
    /// </summary>
    [System.Serializable]
    public class DiscordPayoffDefinition
    {
        [SerializeField]
        private int m_DestroyedEnemyCount;
        [SerializeField]
        private int m_EarnedRewards;
        [SerializeField]
        private bool m_HighestRewardEarned;

        public DiscordPayoffDefinition(int destroyedEnemyCount, List<int> rewardTiers)
        {
            m_DestroyedEnemyCount = destroyedEnemyCount;
            m_EarnedRewards = rewardTiers.FindAll(tier => destroyedEnemyCount >= tier).Count;
            m_HighestRewardEarned = rewardTiers.Count > 0 && m_EarnedRewards == rewardTiers.Count;
        }

        public int DestroyedEnemyCount { get { return m_DestroyedEnemyCount; } }

        /// <summary>
        /// The number of tiers reached (the first ones, the tiers being ascending).
        /// </summary>
        public int EarnedRewards { get { return m_EarnedRewards; } }

        public bool HighestRewardEarned { get { return m_HighestRewardEarned; } }
    }
}
