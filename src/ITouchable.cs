/// <summary>
/// An object told of the touches its TouchableComponent's handler receives.
/// </summary>
public interface ITouchable
{
  bool OnTouchBegan(TouchEvent evt);

  void OnTouchMoved(TouchEvent evt);

  void OnTouchEnded(TouchEvent evt);
}
