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
  /// <summary>
  /// A touch this handler takes is offered to no handler behind it.
  /// </summary>
  public bool m_SwallowsTouches;

  public TouchHandler(ITouchable touchable, Priority priority)
  {
    Touchable = touchable;
    HandlerPriority = priority;
  }

  public ITouchable Touchable { get; private set; }

  public Priority HandlerPriority { get; private set; }
}
