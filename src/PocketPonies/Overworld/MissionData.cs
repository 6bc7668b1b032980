using System.Collections;
using TelraTia.JsonUtilities;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// One mission of the map: its id and the quest item it rewards.
    /// </summary>
    public class MissionData
    {
        private const string KEY_MISSION_ID = "MissionId";
        private const string KEY_MISSION_REWARD = "MissionReward";

        private string m_MissionId = string.Empty;
        private string m_MissionReward = eQuestItem.NONE;

        public MissionData(Hashtable table)
        {
            table.TryGetValue(KEY_MISSION_ID, ref m_MissionId);
            table.TryGetValue(KEY_MISSION_REWARD, ref m_MissionReward);
        }

        public string MissionId { get { return m_MissionId; } }

        public eQuestItem MissionReward { get { return m_MissionReward; } }
    }
}
