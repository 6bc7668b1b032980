/// <summary>
/// The base of the scrollers: it tells its observers (its item manager, the view) when a scroll has
/// settled on an entry.
/// </summary>
public class BaseItemController : Subject
{
    public enum eNotifyState
    {
        SCROLL_FINISHED
    }
}
