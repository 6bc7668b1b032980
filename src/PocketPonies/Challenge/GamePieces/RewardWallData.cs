/*
 * Adds the reward count, amount per reward and reward type to a wall's data; these are written
 * after the base fields in Serialize and read back after them in Deserialize.
 */
using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// Data of a wall that pays a reward on each hit: how many rewards, how much each, and the full
    /// name of the currency type.
    /// </summary>
    [System.Serializable]
    public class RewardWallData : WallData
    {
        private const string SAVE_KEY_NUM_REWARDS = "NumRewards";
        private const string SAVE_KEY_REWARD_AMOUNT = "RewardAmount";
        private const string SAVE_KEY_REWARD_TYPE = "RewardType";

        private int m_NumRewards;
        private int m_RewardAmount;
        private string m_RewardType = string.Empty;

        public int NumRewards { get { return m_NumRewards; } }
        public int RewardAmount { get { return m_RewardAmount; } }
        public string RewardType { get { return m_RewardType; } }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            // Hashtable.Add throws ArgumentException on a key already present, so these keys must
            // differ from every key the base classes write.
            hashtable.Add(SAVE_KEY_NUM_REWARDS, m_NumRewards);
            hashtable.Add(SAVE_KEY_REWARD_AMOUNT, m_RewardAmount);
            hashtable.Add(SAVE_KEY_REWARD_TYPE, m_RewardType);
            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);
            // The fields are passed by ref, so any field that TryGetValue does not write keeps its
            // current value.
            hashtable.TryGetValue(SAVE_KEY_NUM_REWARDS, ref m_NumRewards);
            hashtable.TryGetValue(SAVE_KEY_REWARD_AMOUNT, ref m_RewardAmount);
            hashtable.TryGetValue(SAVE_KEY_REWARD_TYPE, ref m_RewardType);
        }
    }
}
