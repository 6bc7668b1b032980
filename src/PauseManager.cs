/// <summary>
/// Whether the game is paused.
/// </summary>
public class PauseManager : SingletonComponent<PauseManager>
{
  public bool IsPaused { get; private set; }

  public void Pause()
  {
    IsPaused = true;
  }

  public void Resume()
  {
    IsPaused = false;
  }
}
