using System.Collections.Generic;
using PocketPonies.Discord.Challenge;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// Hands out the progress of each mission, one object per mission id.
    /// </summary>
    public class MissionProgressionManager : Singleton<MissionProgressionManager>
    {
        private readonly Dictionary<string, MissionProgressionData> m_Progressions = new Dictionary<string, MissionProgressionData>();

        public MissionProgressionData GetMissionProgression(string missionId)
        {
            if (!m_Progressions.ContainsKey(missionId))
            {
                m_Progressions.Add(missionId, new MissionProgressionData(missionId));
            }
            return m_Progressions[missionId];
        }

        /// <summary>
        /// The first mission, in the missions' order, not yet completed (Discord's, which stand apart, left
        /// out); null once all are.
        /// </summary>
        public string GetNextMissionID()
        {
            foreach (MissionData mission in MissionDataManager.Instance.MissionDatas)
            {
                if (!(mission is DiscordMissionData) && !GetMissionProgression(mission.MissionId).IsCompleted)
                {
                    return mission.MissionId;
                }
            }
            return null;
        }
    }
}
