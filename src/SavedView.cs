/// <summary>
/// A view that keeps what it shows across a detour to another view: it remembers its state (its
/// own save state) when it loses focus or closes for a while, and is rebuilt from it when the flow
/// comes back to it.
/// </summary>
public class SavedView : View
{
}
