namespace PocketPonies.Discord
{
    /// <summary>
    /// The player's progression in the Discord event. The event's timed data is not part of this build,
    /// so the event is never started here.
    /// </summary>
    public class DiscordEventProgression : Singleton<DiscordEventProgression>
    {
        private bool m_IsEventStarted = false;

        public bool IsEventStarted
        {
            get { return m_IsEventStarted; }
        }
    }
}
