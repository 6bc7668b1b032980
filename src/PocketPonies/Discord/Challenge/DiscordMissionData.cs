using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using PocketPonies.Overworld;

namespace PocketPonies.Discord.Challenge
{
    /// <summary>
    /// A mission of the Discord challenge: besides a mission's data, its reward tiers ("RewardTiers": the
    /// enemies to destroy for each tier, ascending) and each tier's reward ("Rewards", one a tier:
    /// {"CurrencyType" (a currency class), "Amount"}) and its rule ("ChallengeModifier", an eChallengeModifier name; none
    /// without).
    /// </summary>
    public class DiscordMissionData : MissionData
    {
        public const string KEY_REWARD_TIERS = "RewardTiers";
        private const string KEY_REWARDS = "Rewards";
        private const string KEY_CURRENCY_TYPE = "CurrencyType";
        private const string KEY_AMOUNT = "Amount";
        private const string KEY_CHALLENGE_MODIFIER = "ChallengeModifier";

        private readonly List<int> m_RewardTiers = new List<int>();
        private readonly List<Type> m_RewardTypes = new List<Type>();
        private readonly List<int> m_RewardAmounts = new List<int>();

        public DiscordMissionData(Hashtable table) : base(table)
        {
            string modifier = null;
            if (table.TryGetValue(KEY_CHALLENGE_MODIFIER, ref modifier))
            {
                ChallengeModifier = (eChallengeModifier)Enum.Parse(typeof(eChallengeModifier), modifier);
            }

            foreach (object tier in (ArrayList)table[KEY_REWARD_TIERS])
            {
                m_RewardTiers.Add(Convert.ToInt32(tier));
            }

            ArrayList rewards = table[KEY_REWARDS] as ArrayList;
            if (rewards != null)
            {
                foreach (Hashtable reward in rewards)
                {
                    string currencyType = string.Empty;
                    int amount = 0;
                    reward.TryGetValue(KEY_CURRENCY_TYPE, ref currencyType);
                    reward.TryGetValue(KEY_AMOUNT, ref amount);
                    m_RewardTypes.Add(Type.GetType(currencyType));
                    m_RewardAmounts.Add(amount);
                }
            }
        }

        public List<int> RewardTiers { get { return m_RewardTiers; } }

        public eChallengeModifier ChallengeModifier { get; private set; }

        /// <summary>
        /// The reward of a tier, counted from 1: its amount, and its currency; none (0 and null) for a tier
        /// without a reward.
        /// </summary>
        public int GetCurrencyReward(int tier, out Type currencyType)
        {
            currencyType = null;
            if (tier < 1 || tier > m_RewardAmounts.Count)
            {
                return 0;
            }

            currencyType = m_RewardTypes[tier - 1];
            return m_RewardAmounts[tier - 1];
        }
    }
}
