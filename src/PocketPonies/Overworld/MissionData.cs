using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// One mission of the map: its id, the quest item it rewards and the levels its challenge plays.
    /// </summary>
    public class MissionData
    {
        private const string KEY_MISSION_ID = "MissionId";
        private const string KEY_MISSION_REWARD = "MissionReward";
        private const string KEY_LEVEL_DATA_IDS = "LevelDataIds";

        private string m_MissionId = string.Empty;
        private string m_MissionReward = eQuestItem.NONE;
        private List<string> m_LevelDataIds = new List<string>();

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
        }

        public string MissionId { get { return m_MissionId; } }

        public eQuestItem MissionReward { get { return m_MissionReward; } }

        public List<string> LevelDataIds { get { return m_LevelDataIds; } }
    }
}
