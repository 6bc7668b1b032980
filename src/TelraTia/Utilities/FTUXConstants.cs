using PocketPonies.Overworld;

namespace TelraTia.Utilities
{
    /// <summary>
    /// The tutorials tied to a mission: the configuration names the mission of each tutorial.
    /// </summary>
    public static class FTUXConstants
    {
        /// <summary>
        /// Whether the tutorial whose mission the configuration key names can still run on this mission: it
        /// is that mission and the mission is not completed yet.
        /// </summary>
        public static bool CanTriggerFtux(string missionId, string configKey)
        {
            return missionId == ConfigurationManager.Instance.GetStringValue(configKey, string.Empty)
                && !MissionProgressionManager.Instance.GetMissionProgression(missionId).IsCompleted;
        }
    }
}
