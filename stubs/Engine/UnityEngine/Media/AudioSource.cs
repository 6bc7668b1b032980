// Stand-in for UnityEngine.AudioSource (Unity engine), written from the game's calls: holds the values the game
// sets and reads; no sound. isPlaying is true from Play until the clip's length (at its pitch) has passed, as
// audio does, in unscaled game time (Unity's audio does not follow Time.timeScale), unless it loops, is stopped
// or paused. playOnAwake is held only.
using System;

namespace UnityEngine
{
  public class AudioSource : Behaviour
  {
    AudioClip m_Clip;
    float m_Pitch = 1f;
    /// <summary>Playback in progress; readonly so a copy made by Instantiate starts silent.</summary>
    readonly Playback m_Playback = new Playback();

    class Playback
    {
      public bool m_Playing, m_Paused;
      public float m_Start;           // unscaled time at which the clip's time 0 is (or would be) heard
      public float m_PausedAt;        // clip time when paused
      public float m_OneShotEnd = float.NegativeInfinity;
    }

    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public bool mute { get; set; }
    public bool playOnAwake { get; set; } = true;
    public float spatialBlend { get; set; }
    public float panStereo { get; set; }
    public float pitch { get { return m_Pitch; } set { float t = time; m_Pitch = value; if (m_Playback.m_Playing && !m_Playback.m_Paused) time = t; } }
    public AudioClip clip { get { return m_Clip; } set { if (!ReferenceEquals(m_Clip, value)) m_Playback.m_Playing = false; m_Clip = value; } }

    static float Now { get { return Time.unscaledTime; } }
    float Rate { get { return Math.Abs(m_Pitch); } }

    /// <summary>Seconds into the clip.</summary>
    public float time
    {
      get
      {
        if (!m_Playback.m_Playing || m_Clip == null) return 0f;
        if (m_Playback.m_Paused) return m_Playback.m_PausedAt;
        float t = Math.Max(0f, (Now - m_Playback.m_Start) * Rate);
        return loop && m_Clip.length > 0f ? t % m_Clip.length : Math.Min(t, m_Clip.length);
      }
      set
      {
        if (m_Playback.m_Paused) m_Playback.m_PausedAt = value;
        else m_Playback.m_Start = Rate > 0f ? Now - value / Rate : Now;
      }
    }

    public bool isPlaying
    {
      get
      {
        if (m_Playback.m_Paused) return false;
        if (Now < m_Playback.m_OneShotEnd) return true;
        if (!m_Playback.m_Playing || m_Clip == null) return false;
        if (loop || Rate == 0f) return true;
        return Now < m_Playback.m_Start + m_Clip.length / Rate;
      }
    }

    public void Play() { PlayDelayed(0f); }
    public void PlayDelayed(float delay)
    {
      if (m_Clip == null) return;
      m_Playback.m_Playing = true;
      m_Playback.m_Paused = false;
      m_Playback.m_Start = Now + delay;
    }
    public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
    public void PlayOneShot(AudioClip clip, float volumeScale)
    {
      if (clip == null) return;
      float end = Now + (Rate > 0f ? clip.length / Rate : float.PositiveInfinity);
      m_Playback.m_OneShotEnd = Math.Max(m_Playback.m_OneShotEnd, end);
    }
    public void Stop()
    {
      m_Playback.m_Playing = m_Playback.m_Paused = false;
      m_Playback.m_OneShotEnd = float.NegativeInfinity;
    }
    public void Pause()
    {
      if (!isPlaying) return;
      m_Playback.m_PausedAt = time;
      m_Playback.m_Paused = true;
    }
    public void UnPause()
    {
      if (!m_Playback.m_Paused) return;
      m_Playback.m_Paused = false;
      time = m_Playback.m_PausedAt;
    }
  }
}
