namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The themed events. The game names no theme (eEventTheme.ALL is empty), so no event is ever
    /// active and no diorama or pony belongs to one.
    /// </summary>
    public static class ThemedEventManager
    {
        public static bool IsDioramaInActiveEvent(eSaddlebagDiorama diorama)
        {
            return false;
        }

        public static bool IsPonyInActiveEvent(ePocketPonyId ponyId)
        {
            return false;
        }
    }
}
