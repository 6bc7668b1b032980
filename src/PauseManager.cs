/// <summary>
/// Whether the game is paused.
/// </summary>
public class PauseManager : SingletonComponent<PauseManager>
{
  public bool IsPaused { get; private set; }
}
