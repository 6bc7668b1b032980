using UnityEngine;

/// <summary>
/// Looks after a scroller's list: told by the scroller when a scroll has settled (OnScrollFinished),
/// and tells its own observers.
/// </summary>
public class ItemManager : Subject
{
    [SerializeField]
    protected ScrollData m_ScrollData;

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (args is BaseItemController.eNotifyState && (BaseItemController.eNotifyState)args == BaseItemController.eNotifyState.SCROLL_FINISHED)
        {
            OnScrollFinished();
        }
    }

    protected virtual void OnScrollFinished()
    {
    }
}
