// Stand-in for UnityEngine.Time (Unity engine): a fixed step of 1/30 s a frame.
namespace UnityEngine
{
  public static class Time
  {
    public const float FrameStep = 1f / 30f;
    static float s_TimeScale = 1f;

    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float realtimeSinceStartup { get { return unscaledTime; } }
    public static float timeSinceLevelLoad { get { return time; } }
    public static float smoothDeltaTime { get { return deltaTime; } }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float maximumDeltaTime { get; set; } = 0.3333333f;
    public static int frameCount { get; private set; }
    public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }

    /// <summary>Back to the start of a run (a new process starts its clocks at 0).</summary>
    internal static void Reset()
    {
      frameCount = 0;
      time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
      s_TimeScale = 1f;
    }

    internal static void Advance()
    {
      frameCount++;
      unscaledDeltaTime = FrameStep;
      unscaledTime += FrameStep;
      deltaTime = FrameStep * s_TimeScale;
      time += deltaTime;
    }
  }
}
