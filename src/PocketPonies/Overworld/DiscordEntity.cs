namespace PocketPonies.Overworld
{
    /// <summary>
    /// Discord's challenge during his event; the overworld gives him the first navigation icon, which points
    /// at him.
    /// </summary>
    public class DiscordEntity : ChallengeEntity
    {
        public HintIcon DiscordHintIcon { get; set; }
    }
}
