using UnityEngine;

/// <summary>
/// The touch area of a scroller: a touch that starts on its collider drags the scroller's items
/// sideways with the finger; when it ends, the scroller settles on the nearest entry. Its state is
/// what the scroller's observers are told at the start and the end.
/// </summary>
public class ScrollTouchController : MonoBehaviour, ITouchable
{
    public enum TouchStates
    {
        None,
        TouchBegin,
        TouchEnd,
    }

    [SerializeField] private ScrollItemController m_ItemController = null;
    [SerializeField] private float m_SettleVelocity = 2000f;

    private TouchableComponent m_TouchableComponent;
    private float m_LastTouchX;

    public TouchStates TouchState { get; private set; }

    private void Awake()
    {
        m_TouchableComponent = new TouchableComponent(this, false);
        m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
    }

    #region ITouchable
    public bool OnTouchBegan(TouchEvent evt)
    {
        Collider2D area = GetComponent<Collider2D>();
        Vector3 point = UIButton.ShowingCamera(this).ScreenToWorldPoint(evt.position);
        if (!isActiveAndEnabled || area == null || !area.bounds.Contains(new Vector3(point.x, point.y, area.bounds.center.z)))
        {
            return false;
        }

        TouchState = TouchStates.TouchBegin;
        if (!m_ItemController.OnTouchStart(this))
        {
            TouchState = TouchStates.None;
            return false;
        }
        m_LastTouchX = point.x;
        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        if (TouchState == TouchStates.TouchBegin)
        {
            float x = UIButton.ShowingCamera(this).ScreenToWorldPoint(evt.position).x;
            m_ItemController.OnTouchMove(x - m_LastTouchX);
            m_LastTouchX = x;
        }
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        if (TouchState == TouchStates.TouchBegin)
        {
            TouchState = TouchStates.TouchEnd;
            m_ItemController.OnTouchEnd(this, m_SettleVelocity);
        }
    }
    #endregion
}
