namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The hidden item of the active themed event. No themed event is ever active here
    /// (ThemedEventManager), so there is no active theme item.
    /// </summary>
    public class ThemeHiddenItemManager : Singleton<ThemeHiddenItemManager>
    {
        public eThemeHiddenItems ActiveThemeItem { get { return null; } }
    }
}
