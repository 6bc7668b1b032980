/*
 * Forwards quest stat updates to both the regular and the event quest managers. The argument-less
 * UpdateQuests then clears challenge and level-up statistics, so the managers read those
 * statistics before they are reset.
 */
using PocketPonies.Challenge;

namespace PocketPonies.QuestSystem
{
    public static class QuestWrapper
    {
        public static void UpdateQuests()
        {
            Singleton<QuestManager>.Instance.UpdateStats();
            Singleton<EventQuestManager>.Instance.UpdateStats();
            ResetStatistics();
        }

        public static void UpdateQuests<T>(params object[] obj) where T : BaseQuestRequirement
        {
            Singleton<QuestManager>.Instance.UpdateStats<T>(obj);
			Singleton<EventQuestManager>.Instance.UpdateStats<T>(obj);
        }

        public static void ResetStatistics()
        {
            Singleton<ChallengeStatistics>.Instance.Reset();
            Singleton<LevelUpStatistics>.Instance.Reset();
        }
    } // class QuestWrapper
} // namespace PocketPonies.QuestSystem
