namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// Pony level-ups counted for the quests since their last update. Nothing in the game reports a
    /// level-up here, so there is nothing kept for Reset to clear.
    /// </summary>
    public class LevelUpStatistics : Singleton<LevelUpStatistics>
    {
        public void Reset()
        {
        }
    }
} // namespace PocketPonies.QuestSystem
