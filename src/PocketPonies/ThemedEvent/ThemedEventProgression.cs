namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The player's saved steps through the themed event.
    /// </summary>
    public static class ThemedEventProgression
    {
        private const string SAVE_KEY_HAS_SEEN_MAP_BUTTON_FTUX = "ThemedEventHasSeenMapButtonFtux";

        /// <summary>
        /// Whether the event quests screen has been opened once (its first opening plays the FTUX).
        /// </summary>
        public static bool HasSeenMapButtonFtux
        {
            get { return SaveManager.Instance.Load(SAVE_KEY_HAS_SEEN_MAP_BUTTON_FTUX, false); }
            set { SaveManager.Instance.Save(SAVE_KEY_HAS_SEEN_MAP_BUTTON_FTUX, value); }
        }
    }
}
