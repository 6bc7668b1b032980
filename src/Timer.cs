using UnityEngine;

/// <summary>
/// Counts game time towards StartTime while started: Update (called by the owner each frame) adds
/// Time.deltaTime, calls m_OnUpdate, and calls m_OnDone once when the time is reached.
/// </summary>
public class Timer
{
  public delegate void OnDone();
  public delegate void OnUpdate();

  public OnDone m_OnDone;
  public OnUpdate m_OnUpdate;

  private float m_TimeSpent;

  /// <summary>
  /// Creates a stopped timer of startTime seconds; start it now when start is true.
  /// </summary>
  public Timer(float startTime = 0f, bool start = false)
  {
    StartTime = startTime;
    if (start)
    {
      Start();
    }
  }

  #region Properties
  public float StartTime { get; set; }
  public bool IsStarted { get; set; }
  public bool IsDone { get; set; }
  public float TimeSpent { get { return m_TimeSpent; } }

  /// <summary>
  /// Time spent over StartTime, from 0 to 1 (1 for a timer of no length).
  /// </summary>
  public float Ratio { get { return StartTime <= 0f ? 1f : Mathf.Clamp01(m_TimeSpent / StartTime); } }
  #endregion

  #region Public
  public void Start()
  {
    m_TimeSpent = 0f;
    IsDone = false;
    IsStarted = true;
  }

  public void Start(float startTime)
  {
    StartTime = startTime;
    Start();
  }

  public void Stop()
  {
    IsStarted = false;
  }

  public void Reset()
  {
    m_TimeSpent = 0f;
    IsDone = false;
    IsStarted = false;
  }

  public void Update()
  {
    if (!IsStarted || IsDone)
    {
      return;
    }

    m_TimeSpent = Mathf.Min(m_TimeSpent + Time.deltaTime, Mathf.Max(StartTime, 0f));

    if (m_OnUpdate != null)
    {
      m_OnUpdate();
    }

    if (m_TimeSpent >= StartTime)
    {
      IsDone = true;
      IsStarted = false;

      if (m_OnDone != null)
      {
        m_OnDone();
      }
    }
  }
  #endregion
}
