/*
 * Reads one reward box from a config table. The cooldown in minutes becomes a TimeSpan, and each
 * CurrencyRewards entry becomes a currency type, looked up by name, plus an amount. CurencyRewards
 * is null until Deserialize has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.DailyReward
{
    /// <summary>
    /// One reward box: the wait before it opens (Cooldown, in minutes in the config) and the
    /// currencies it gives ({"RewardType": currency class name, "RewardAmount"}).
    /// </summary>
    public class DailyRewardData
    {
        private const string KEY_COOLDOWN = "Cooldown";
        private const string KEY_CURRENCY_REWARDS = "CurrencyRewards";
        private const string KEY_REWARD_TYPE = "RewardType";
        private const string KEY_REWARD_AMOUNT = "RewardAmount";

        public class CurrencyReward
        {
            public Type RewardType;
            public int RewardAmount;
        }

        public TimeSpan Cooldown { get; private set; }

        public List<CurrencyReward> CurencyRewards { get; private set; }

        public void Deserialize(Hashtable table, int version)
        {
            // A missing Cooldown leaves 0, so the box has no wait. A value of 90 gives a TimeSpan
            // of 1 hour 30 minutes.
            double minutes = 0;
            table.TryGetValue(KEY_COOLDOWN, ref minutes);
            Cooldown = TimeSpan.FromMinutes(minutes);

            CurencyRewards = new List<CurrencyReward>();
            // A missing list still leaves an empty, non-null reward list.
            ArrayList rewards = table[KEY_CURRENCY_REWARDS] as ArrayList;
            if (rewards != null)
            {
                foreach (Hashtable reward in rewards)
                {
                    string type = string.Empty;
                    CurrencyReward currencyReward = new CurrencyReward();
                    reward.TryGetValue(KEY_REWARD_TYPE, ref type);
                    // A missing RewardAmount stays 0.
                    reward.TryGetValue(KEY_REWARD_AMOUNT, ref currencyReward.RewardAmount);
                    // Type.GetType needs an assembly-qualified name unless the type sits in the
                    // calling assembly or mscorlib. A name it cannot resolve gives a null
                    // RewardType, and the reward is still added.
                    currencyReward.RewardType = Type.GetType(type);
                    CurencyRewards.Add(currencyReward);
                }
            }
        }
    }
}
