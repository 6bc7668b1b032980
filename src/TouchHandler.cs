/// <summary>
/// Receives touches from the TouchManager for its ITouchable.
/// </summary>
public class TouchHandler
{
  public enum Priority
  {
    Interface6
  }

  public bool m_HandleMultipleTouch;
  public bool m_CancelPreviousTouches;

  public TouchHandler(ITouchable touchable, Priority priority)
  {
    Touchable = touchable;
    HandlerPriority = priority;
  }

  public ITouchable Touchable { get; private set; }

  public Priority HandlerPriority { get; private set; }
}
