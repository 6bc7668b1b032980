/// <summary>
/// Joins an ITouchable to the TouchManager through a TouchHandler.
/// </summary>
public class TouchableComponent
{
  private ITouchable m_Touchable;
  private TouchHandler m_TouchHandler;

  public TouchableComponent(ITouchable touchable, bool isRegistered)
  {
    m_Touchable = touchable;
  }

  public void RegisterTouchComponent(TouchHandler.Priority priority)
  {
    m_TouchHandler = new TouchHandler(m_Touchable, priority);
    TouchManager.Instance.Register(m_TouchHandler);
  }

  public TouchHandler getTouchHandler()
  {
    return m_TouchHandler;
  }
}
