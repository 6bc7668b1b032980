/*
 * Base for timeline-driven components that act over a frame window at a given frame rate and
 * receive their progress through it as a ratio from 0 to 1. The caller calls OnTimelineStarted to
 * sanitise the window and reset the counters, then calls OnTimelineUpdated with elapsed time.
 * Subclasses get OnStart when the window is entered, OnUpdate on each update inside it, and OnDone
 * once Max is reached, and sound effects are started or stopped on those start and done steps.
 * Events sort by their start time through CompareTo.
 */
using UnityEngine;
using System;

public abstract class TimelineBaseEvent : MonoBehaviour, IComparable<TimelineBaseEvent>
{
    private const float DEFAULT_TIMELINE_FPS = 30;

    [Space (15f), SerializeField]
    private MinMaxInt m_Frames = new MinMaxInt(0, 1);
    [SerializeField]
    protected float m_FrameRate = DEFAULT_TIMELINE_FPS;

    [SerializeField, Header("Use Begin/End for non-looping SFX")]
    private AudioClip m_BeginSFX;
    [SerializeField]
    private AudioClip m_LoopSFX;
    [SerializeField]
    private AudioClip m_EndSFX;
    [SerializeField]
    private bool m_FadeInOutSFX;

    protected float m_FrameCounter;
    private float m_Ratio;
    private bool m_IsMarkedForDestroy;

    public float FirstFrameTime
    {
        get { return m_Frames.Min / m_FrameRate; }
    }

    public float LastFrameTime
    {
        get { return m_Frames.Max / m_FrameRate; }
    }

    public bool IsMarkedForDestroy
    {
        get { return m_IsMarkedForDestroy; }
        set
        {
            // A destroy is requested only on the first true assignment; false is ignored and the
            // flag is never cleared.
            if (!m_IsMarkedForDestroy && value)
            {
                m_IsMarkedForDestroy = true;
                Destroy(this);
            }
        }
    }

    public void OnTimelineStarted()
    {
        m_Frames.Min = Mathf.Max(0, m_Frames.Min);
        m_Frames.Max = Mathf.Max(1, m_Frames.Max);

        // With Max at least 1 and Min at least 0, Min is pulled down to Max-1 when it is not below
        // Max, so the divisor Max-Min is never zero; for example, Min 5 and Max 3 become Min 2 and
        // Max 3.
        if (m_Frames.Min >= m_Frames.Max)
        {
            m_Frames.Min = m_Frames.Max - 1;
        }

        m_FrameCounter = 0;
        m_Ratio = 0;

        Initialize();
    }

    public virtual void RefreshFrameCounter(float time)
    {
        m_FrameCounter = m_FrameRate * time;
        m_Ratio = Mathf.Clamp01((m_FrameCounter - m_Frames.Min) / (m_Frames.Max - m_Frames.Min));
    }

    public virtual void OnTimelineUpdated(float time)
    {
        // Once the counter reaches Max, later updates return at once, so OnDone does not repeat
        // unless RefreshFrameCounter or OnTimelineStarted moves the counter back.
        if (gameObject.activeSelf == false || m_FrameCounter >= m_Frames.Max)
        {
            return;
        }

        m_FrameCounter = m_FrameRate * time;
        if (m_FrameCounter >= m_Frames.Min)
        {
            // The ratio is still zero on the first update inside the window, so OnStart runs
            // before the first OnUpdate.
            if (m_Ratio == 0)
            {
                OnStart();
            }

            m_Ratio = Mathf.Clamp01((m_FrameCounter - m_Frames.Min) / (m_Frames.Max - m_Frames.Min));
            OnUpdate(m_Ratio);
        }

        if(m_FrameCounter >= m_Frames.Max)
        {
            OnDone();
        }
    }

    public void SetTimeFrame(float totalTime, float startTime = 0f)
    {
        // At 30 fps, startTime 0.5 and totalTime 1.02 give Min = ceil(15) = 15 and Max = 15 +
        // ceil(30.6) = 46.
        m_Frames.Min = (int) Mathf.CeilToInt(startTime * m_FrameRate);
        m_Frames.Max = m_Frames.Min + (int) Mathf.CeilToInt(totalTime * m_FrameRate);
    }

    protected abstract void OnUpdate(float ratio);

    protected virtual void Initialize()
    {
    }

    protected virtual void OnStart()
    {
        if (m_LoopSFX != null)
        {
            AudioManager.Instance.PlayLoopingSFX(GetInstanceID().ToString(), m_BeginSFX, m_LoopSFX, m_EndSFX, fadeInOut: m_FadeInOutSFX);
        }
        else
        {
            AudioManager.Instance.PlaySFX(m_BeginSFX);
        }
    }

    protected virtual void OnDone()
    {
        if (m_LoopSFX != null)
        {
            AudioManager.Instance.StopLoopingSFX(GetInstanceID().ToString(), m_FadeInOutSFX);
        }
        else
        {
            AudioManager.Instance.PlaySFX(m_EndSFX);
        }
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    public int CompareTo(TimelineBaseEvent other)
    {
        if (other == null)
        {
            // A null other sorts after this event.
            return -1;
        }

        if (this.FirstFrameTime < other.FirstFrameTime)
        {
            return -1;
        }
        if (this.FirstFrameTime > other.FirstFrameTime)
        {
            return 1;
        }
        return 0;
    }
}
