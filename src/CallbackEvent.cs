using System;

/// <summary>
/// A timeline event that calls its listeners once, when the timeline reaches its first frame.
/// </summary>
public class CallbackEvent : TimelineBaseEvent
{
    public event Action OnEventTriggered;

    protected override void OnStart()
    {
        base.OnStart();

        if (OnEventTriggered != null)
        {
            OnEventTriggered();
        }
    }

    protected override void OnUpdate(float ratio)
    {
    }
}
