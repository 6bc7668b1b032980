namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// The running totals of one subject of a challenge (PonyStatistic keeps one pony's).
    /// </summary>
    public abstract class SingularStatistic
    {
    }
} // namespace PocketPonies.QuestSystem
