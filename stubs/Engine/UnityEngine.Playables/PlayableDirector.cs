// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine), written from the game's calls: a timeline's
// clock (time, state, wrap at the end of playableAsset's duration); nothing is animated.
namespace UnityEngine.Playables
{
  public class PlayableDirector : Behaviour
  {
    double m_Time;
    bool m_Playing;
    internal bool m_GraphValid;
    /// <summary>The game clock reading up to which m_Time is brought.</summary>
    double m_Clock;

    public PlayableAsset playableAsset { get; set; }
    public double duration { get { return playableAsset != null ? playableAsset.duration : 0.0; } }
    public double initialTime { get; set; }
    public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
    public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
    public PlayableGraph playableGraph { get { return new PlayableGraph(this); } }
    public PlayState state { get { Settle(); return m_Playing ? PlayState.Playing : PlayState.Paused; } }
    /// <summary>While playing (not in Manual mode) it runs on with game time (unscaled time in UnscaledGameTime or DSPClock mode).</summary>
    public double time { get { Settle(); return m_Time; } set { Settle(); m_Time = value; } }

    /// <summary>Plays from the current time; a director not yet playing or stopped starts at initialTime.</summary>
    public void Play()
    {
      Settle();
      if (!m_GraphValid) { m_GraphValid = true; m_Time = initialTime; }
      m_Playing = true;
    }
    public void Pause() { Settle(); m_GraphValid = true; m_Playing = false; }
    public void Resume() { Settle(); if (m_GraphValid) m_Playing = true; }
    public void Stop() { Settle(); m_Playing = false; m_GraphValid = false; m_Time = initialTime; }
    public void Evaluate() { Settle(); m_GraphValid = true; }

    double Clock() { return timeUpdateMode == DirectorUpdateMode.GameTime ? Time.time : Time.unscaledTime; }

    void Settle()
    {
      double now = Clock();
      double elapsed = now - m_Clock;
      m_Clock = now;
      if (m_Playing && timeUpdateMode != DirectorUpdateMode.Manual && elapsed > 0) Advance(elapsed);
    }

    internal void Step(double deltaTime) { Settle(); if (m_Playing) Advance(deltaTime); }

    void Advance(double deltaTime)
    {
      m_Time += deltaTime;
      double end = duration;
      if (m_Time < end) return;
      switch (extrapolationMode)
      {
        case DirectorWrapMode.Hold: m_Time = end; break;
        case DirectorWrapMode.Loop: m_Time = end > 0 ? m_Time % end : 0; break;
        default: m_Playing = false; m_GraphValid = false; m_Time = initialTime; break;
      }
    }
  }
}
