/// <summary>
/// The game's touch input: while IsHandlingTouches is false, touches are ignored.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
  public bool IsHandlingTouches { get; set; } = true;
}
