// Stand-in for UnityEngine.AnimationClip (Unity engine), written from the game's calls: a named length with
// events; no curves. length has a setter here (Unity derives it from the curves); the clip loops when its
// wrapMode is Loop.
using System.Collections.Generic;

namespace UnityEngine
{
  public sealed class AnimationClip : Object
  {
    List<AnimationEvent> m_Events = new List<AnimationEvent>();

    public float length { get; set; }
    public float frameRate { get; set; } = 60f;
    public WrapMode wrapMode { get; set; }
    public bool isLooping { get { return wrapMode == WrapMode.Loop; } }

    /// <summary>A copy of the events, in time order; setting replaces them all.</summary>
    public AnimationEvent[] events
    {
      get { return m_Events.ToArray(); }
      set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public void AddEvent(AnimationEvent evt)
    {
      if (evt == null) return;
      int i = m_Events.FindLastIndex(e => e.time <= evt.time);
      m_Events.Insert(i + 1, evt);
    }
  }
}
