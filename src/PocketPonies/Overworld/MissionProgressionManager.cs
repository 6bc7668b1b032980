using System.Collections.Generic;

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
    }
}
