using UnityEngine;

/// <summary>
/// A vertical scroller. Its scrolling object (the content, a child of the scroller) shows the top of the
/// content at local zero and scrolls up until the content's bottom reaches the bottom of the view. The
/// content's height is the box collider on the scrolling object (the touch area its owner sizes to it);
/// the view's height is m_ViewHeight. Dragging is the touch input's part and is not rebuilt here.
/// </summary>
public class ExtendedScrollableView : MonoBehaviour
{
    #region Unity Members

    public GameObject m_ScrollingObject;

    [SerializeField]
    private float m_ViewHeight = 0f;

    #endregion

    #region Fields

    private float m_ScrollRange;

    #endregion

    #region Public Methods

    /// <summary>
    /// Measures the content again; the scrolling object stays where it is.
    /// </summary>
    public void Refresh()
    {
        BoxCollider content = m_ScrollingObject.GetComponent<BoxCollider>();
        float contentHeight = content == null ? 0f : content.size.y * m_ScrollingObject.transform.localScale.y;
        m_ScrollRange = Mathf.Max(0f, contentHeight - m_ViewHeight);
    }

    public void RefreshAndSnapToBegin()
    {
        Refresh();
        m_ScrollingObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The position the scrolling object may take nearest the one asked: x and z of the begin, y within the range.
    /// </summary>
    public Vector3 GetValidatedEndPosition(Vector3 position)
    {
        Vector3 begin = transform.position;
        float end = begin.y + m_ScrollRange * transform.lossyScale.y;
        begin.y = Mathf.Clamp(position.y, begin.y, end);
        return begin;
    }

    /// <summary>
    /// Puts the scrolling object back within its range.
    /// </summary>
    public void ValidateEndPosition()
    {
        m_ScrollingObject.transform.position = GetValidatedEndPosition(m_ScrollingObject.transform.position);
    }

    #endregion
}
