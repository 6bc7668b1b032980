using PocketPonies.Discord.Challenge;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The player's progress in one mission, kept in the save data.
    /// </summary>
    public class MissionProgressionData
    {
        private const string SAVE_KEY_COMPLETED_FORMAT = "{0}_IsCompleted";
        private const string SAVE_KEY_ATTEMPTS_FORMAT = "{0}_Attempts";
        private const string SAVE_KEY_NEWLY_COMPLETED_FORMAT = "{0}_IsNewlyCompleted";

        private readonly string m_MissionId;

        public MissionProgressionData(string missionId)
        {
            m_MissionId = missionId;
        }

        public bool IsCompleted
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_COMPLETED_FORMAT, m_MissionId), false); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_COMPLETED_FORMAT, m_MissionId), value); }
        }

        /// <summary>
        /// Completed for the first time, and its payoff (the dialog and the rank it raises) not yet all seen.
        /// </summary>
        public bool IsNewlyCompleted
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_NEWLY_COMPLETED_FORMAT, m_MissionId), false); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_NEWLY_COMPLETED_FORMAT, m_MissionId), value); }
        }

        /// <summary>
        /// A mission can be played once every mission listed before it is completed; Discord's missions, which
        /// stand apart, always can.
        /// </summary>
        public bool IsUnlocked
        {
            get
            {
                if (MissionDataManager.Instance.GetMissionData(m_MissionId) is DiscordMissionData)
                {
                    return true;
                }
                foreach (MissionData mission in MissionDataManager.Instance.MissionDatas)
                {
                    if (mission.MissionId == m_MissionId)
                    {
                        return true;
                    }
                    if (!(mission is DiscordMissionData) && !MissionProgressionManager.Instance.GetMissionProgression(mission.MissionId).IsCompleted)
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// How many times the mission's challenge was started.
        /// </summary>
        public int Attempts
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_ATTEMPTS_FORMAT, m_MissionId), 0); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_ATTEMPTS_FORMAT, m_MissionId), value); }
        }
    }
}
