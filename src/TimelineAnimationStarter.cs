using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Plays a timeline (the PlayableDirector) and drives its timeline events each frame; calls the done
/// callback once the timeline reaches its end.
/// </summary>
public class TimelineAnimationStarter : MonoBehaviour
{
  [SerializeField]
  private PlayableDirector m_Director;

  [SerializeField]
  private List<TimelineBaseEvent> m_TimelineEvents = new List<TimelineBaseEvent>();

  private Action m_OnDone;
  private bool m_IsPlaying;

  public bool IsPlaying { get { return m_IsPlaying; } }

  public float DirectorCurrentTime { get { return (float)m_Director.time; } }

  public float DirectorDuration { get { return (float)m_Director.duration; } }

  /// <summary>
  /// The events the timeline drives from now on (a caller's own, e.g. those of the object it animates).
  /// </summary>
  public void SetEvents(List<TimelineBaseEvent> timelineEvents)
  {
    m_TimelineEvents = timelineEvents;
  }

  /// <summary>
  /// Stops the timeline where it is; the done callback is dropped, not called.
  /// </summary>
  public void ForceStop()
  {
    m_IsPlaying = false;
    m_OnDone = null;
    m_Director.Stop();
  }

  /// <summary>
  /// Stops the timeline where it is and calls the done callback, as its end would (ForceStop drops it).
  /// </summary>
  public void Stop()
  {
    Action onDone = m_OnDone;
    ForceStop();
    if (onDone != null)
    {
      onDone();
    }
  }

  public void Play(Action onDone = null)
  {
    m_OnDone = onDone;
    m_IsPlaying = true;

    foreach (TimelineBaseEvent timelineEvent in m_TimelineEvents)
    {
      timelineEvent.OnTimelineStarted();
    }

    m_Director.time = 0;
    m_Director.Play();
  }

  /// <summary>
  /// Holds the timeline where it is; Resume plays it on.
  /// </summary>
  public void Pause()
  {
    m_Director.Pause();
  }

  public void Resume()
  {
    m_Director.Resume();
  }

  /// <summary>
  /// Runs each event's start-up (the work OnTimelineStarted does) ahead of the first Play, so that Play
  /// does not stall on it; events on inactive objects are included only when asked.
  /// </summary>
  public void PrewarmEvents(bool includeInactive = false)
  {
    foreach (TimelineBaseEvent timelineEvent in m_TimelineEvents)
    {
      if (includeInactive || timelineEvent.gameObject.activeInHierarchy)
      {
        timelineEvent.OnTimelineStarted();
      }
    }
  }

  private void Update()
  {
    if (!m_IsPlaying)
    {
      return;
    }

    foreach (TimelineBaseEvent timelineEvent in m_TimelineEvents)
    {
      timelineEvent.OnTimelineUpdated((float)m_Director.time);
    }

    if (m_Director.time >= m_Director.duration)
    {
      m_IsPlaying = false;

      if (m_OnDone != null)
      {
        Action onDone = m_OnDone;
        m_OnDone = null;
        onDone();
      }
    }
  }
}
