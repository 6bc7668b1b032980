using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using PocketPonies.Overworld.Requirement;
using PocketPonies.Utilities;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// One mission of the map: its id, the quest item it rewards, the levels its challenge plays, whether it
    /// is a master's mission and the requirements of each of its pony slots ("SlotRequirements", one a slot).
    /// </summary>
    public class MissionData
    {
        private const string KEY_MISSION_ID = "MissionId";
        private const string KEY_MISSION_REWARD = "MissionReward";
        private const string KEY_LEVEL_DATA_IDS = "LevelDataIds";
        private const string KEY_IS_MASTER = "IsMaster";
        private const string KEY_SLOT_REQUIREMENTS = "SlotRequirements";

        private string m_MissionId = string.Empty;
        private string m_MissionReward = eQuestItem.NONE;
        private List<string> m_LevelDataIds = new List<string>();
        private bool m_IsMaster;
        private List<PonyRequirementData> m_SlotRequirements = new List<PonyRequirementData>();

        public MissionData(Hashtable table)
        {
            table.TryGetValue(KEY_MISSION_ID, ref m_MissionId);
            table.TryGetValue(KEY_MISSION_REWARD, ref m_MissionReward);
            ArrayList levelDataIds = table[KEY_LEVEL_DATA_IDS] as ArrayList;
            if (levelDataIds != null)
            {
                foreach (object levelDataId in levelDataIds)
                {
                    m_LevelDataIds.Add(levelDataId.ToString());
                }
            }
            table.TryGetValue(KEY_IS_MASTER, ref m_IsMaster);
            ArrayList slotRequirements = table[KEY_SLOT_REQUIREMENTS] as ArrayList;
            if (slotRequirements != null)
            {
                foreach (object slot in slotRequirements)
                {
                    m_SlotRequirements.Add(new PonyRequirementData(slot as Hashtable));
                }
            }
        }

        public string MissionId { get { return m_MissionId; } }

        public eQuestItem MissionReward { get { return m_MissionReward; } }

        public List<string> LevelDataIds { get { return m_LevelDataIds; } }

        public bool IsMaster { get { return m_IsMaster; } }

        public List<PonyRequirementData> SlotRequirements { get { return m_SlotRequirements; } }

        /// <summary>
        /// Whether the player has a pony to play the mission with, and unlocked ponies that can fill each of its
        /// slots.
        /// </summary>
        public bool AreRequirementsAchievable()
        {
            List<ePocketPonyId> ponies = StoreUtilities.GetUnlockedPonies();
            return ponies.Count > 0 && m_SlotRequirements.TrueForAll(slot => slot.IsAchievableWith(ponies));
        }

        /// <summary>
        /// Readies the mission's data for play; it is all read when the data is made, so nothing is left to load.
        /// </summary>
        public void Load()
        {
        }
    }
}
