namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The hidden item of the active themed event's theme. The game names no theme (eEventTheme.ALL
    /// is empty), so there is no active theme item.
    /// </summary>
    public class ThemeHiddenItemManager : Singleton<ThemeHiddenItemManager>
    {
        public eThemeHiddenItems ActiveThemeItem { get { return null; } }
    }
}
