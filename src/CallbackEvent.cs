using System;

/// <summary>
/// A timeline event that calls its listeners once a run of the timeline, when the timeline reaches its first
/// frame (the base starts it again while the timeline is told a time exactly at that frame).
/// </summary>
public class CallbackEvent : TimelineBaseEvent
{
    public event Action OnEventTriggered;

    private bool m_HasTriggered;

    protected override void Initialize()
    {
        base.Initialize();
        m_HasTriggered = false;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (!m_HasTriggered && OnEventTriggered != null)
        {
            m_HasTriggered = true;
            OnEventTriggered();
        }
    }

    protected override void OnUpdate(float ratio)
    {
    }
}
