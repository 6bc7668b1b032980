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
        /// How many times the mission's challenge was started.
        /// </summary>
        public int Attempts
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_ATTEMPTS_FORMAT, m_MissionId), 0); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_ATTEMPTS_FORMAT, m_MissionId), value); }
        }
    }
}
