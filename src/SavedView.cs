/// <summary>
/// A view the player can leave for a detour (a store, a popup) and come back to as it was: each such
/// view keeps its own save state (the challenge prep's SaveState, for one) and is rebuilt from it when
/// the flow comes back to it.
/// </summary>
public class SavedView : View
{
}
