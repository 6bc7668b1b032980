using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A horizontal scroller over its ScrollData's entries, laid out m_ItemSpacing apart under
/// m_ItemContainersParent, which moves to centre the selected entry. Only the entries within
/// m_ItemsShownEachSide of the selected one are shown. A scroll moves at its velocity and, once it
/// settles, tells SCROLL_FINISHED.
/// </summary>
public class ScrollItemController : BaseItemController
{
    [SerializeField]
    protected ScrollData m_ScrollData;

    [SerializeField]
    protected Transform m_ItemContainersParent;

    [SerializeField]
    private float m_ItemSpacing = 1000f;

    [SerializeField]
    private int m_ItemsShownEachSide = 1;

    private int m_SelectedIndex;
    private bool m_IsScrolling;
    private bool m_IsNotifying = true;
    private float m_ScrollVelocity;
    private ScrollTouchController m_DraggingTouch;
    private ScrollBehaviour m_ScrollBehaviour = new ScrollBehaviour();

    /// <summary>
    /// The entries' places, in order.
    /// </summary>
    protected List<Transform> m_ItemContainers = new List<Transform>();

    public ScrollData ScrollData
    {
        get { return m_ScrollData; }
        set { m_ScrollData = value; }
    }

    public Transform ItemContainersParent
    {
        get { return m_ItemContainersParent; }
    }

    public bool IsScrolling
    {
        get { return m_IsScrolling; }
    }

    public ScrollBehaviour ScrollBehaviour
    {
        get { return m_ScrollBehaviour; }
    }

    /// <summary>
    /// While a finger drags the items, no other touch can take them.
    /// </summary>
    public virtual bool IsItemContainerDragged
    {
        get { return m_DraggingTouch != null; }
    }

    public int SelectedIndex
    {
        get { return m_SelectedIndex; }
    }

    public ScrollDataItem GetSelectedComponent()
    {
        return m_ScrollData.ComponentList[m_SelectedIndex];
    }

    /// <summary>
    /// Lays the entries out in order and snaps to the first.
    /// </summary>
    public void ResetScrollController()
    {
        AdjustNbItemContainer(-1);
        SnapToItem(0);
    }

    /// <summary>
    /// The entry before this one, the last before the first.
    /// </summary>
    public virtual int GetPreviousIndex(int index)
    {
        return index > 0 ? index - 1 : m_ItemContainers.Count - 1;
    }

    /// <summary>
    /// The entry after this one, the first after the last.
    /// </summary>
    public virtual int GetNextIndex(int index)
    {
        return index + 1 < m_ItemContainers.Count ? index + 1 : 0;
    }

    public virtual void SnapToItem(int index)
    {
        m_IsScrolling = false;
        m_SelectedIndex = Mathf.Clamp(index, 0, m_ScrollData.ComponentList.Count - 1);
        m_ItemContainersParent.localPosition = new Vector3(-m_SelectedIndex * m_ItemSpacing, 0f, 0f);
        ShowItemsInView();
    }

    /// <summary>
    /// Snaps to the entry with that id (to the first when none has it).
    /// </summary>
    public void SnapToItem(string itemId)
    {
        SnapToItem(Mathf.Max(0, m_ScrollData.ComponentList.FindIndex(item => item.ItemId == itemId)));
    }

    /// <summary>
    /// Scrolls to the entry at velocity (units a second); the entries on the way are shown as they come.
    /// </summary>
    public void ScrollTo(float velocity, int index)
    {
        m_SelectedIndex = Mathf.Clamp(index, 0, m_ScrollData.ComponentList.Count - 1);
        m_ScrollVelocity = velocity;
        m_IsScrolling = true;
    }

    /// <summary>
    /// Scrolls to the entry (snaps there when snap); nothing moves, and no SCROLL_FINISHED is told, when the
    /// entry is already centred. Without notify, the scroll's end is told to no one.
    /// </summary>
    public void ScrollTo(float velocity, int index, bool notify, bool snap)
    {
        index = Mathf.Clamp(index, 0, m_ScrollData.ComponentList.Count - 1);
        if (m_ItemContainersParent.localPosition.x == -index * m_ItemSpacing)
        {
            m_SelectedIndex = index;
            return;
        }

        m_IsNotifying = notify;
        if (snap)
        {
            SnapToItem(index);
        }
        else
        {
            ScrollTo(velocity, index);
        }
    }

    public void ScrollTo(float velocity, string itemId, bool notify, bool snap)
    {
        ScrollTo(velocity, m_ScrollData.GetIndex(itemId), notify, snap);
    }

    /// <summary>
    /// Lays the first entries out in order, one place each, m_ItemSpacing apart: as many as asked, or (-1) all
    /// of them (after entries were added or taken away).
    /// </summary>
    protected void AdjustNbItemContainer(int nbContainers)
    {
        int count = nbContainers < 0 ? m_ScrollData.ComponentList.Count : Mathf.Min(nbContainers, m_ScrollData.ComponentList.Count);
        m_ItemContainers.Clear();
        for (int i = 0; i < count; i++)
        {
            Transform item = m_ScrollData.ComponentList[i].transform;
            item.SetParent(m_ItemContainersParent, false);
            item.localPosition = new Vector3(i * m_ItemSpacing, 0f, 0f);
            m_ItemContainers.Add(item);
        }
    }

    #region Touches
    /// <summary>
    /// A finger takes the items (unless they are taken): the scroll stops and the observers are told.
    /// </summary>
    public virtual bool OnTouchStart(ScrollTouchController touchCtrl)
    {
        if (IsItemContainerDragged)
        {
            return false;
        }

        m_DraggingTouch = touchCtrl;
        m_IsScrolling = false;
        NotifyObservers(touchCtrl);
        return true;
    }

    public void OnTouchMove(float deltaX)
    {
        m_ItemContainersParent.localPosition += new Vector3(deltaX, 0f, 0f);
        ShowItemsInView();
    }

    /// <summary>
    /// The finger lets go: the observers are told, and the items scroll to the entry nearest the centre.
    /// </summary>
    public void OnTouchEnd(ScrollTouchController touchCtrl, float velocity)
    {
        m_DraggingTouch = null;
        NotifyObservers(touchCtrl);
        ScrollTo(velocity, Mathf.RoundToInt(-m_ItemContainersParent.localPosition.x / m_ItemSpacing));
    }
    #endregion

    protected virtual void Update()
    {
        if (!m_IsScrolling)
        {
            return;
        }

        Vector3 position = m_ItemContainersParent.localPosition;
        position.x = Mathf.MoveTowards(position.x, -m_SelectedIndex * m_ItemSpacing, m_ScrollVelocity * Time.deltaTime);
        m_ItemContainersParent.localPosition = position;
        ShowItemsInView();

        if (position.x == -m_SelectedIndex * m_ItemSpacing)
        {
            m_IsScrolling = false;
            if (m_IsNotifying)
            {
                NotifyObservers(eNotifyState.SCROLL_FINISHED);
            }
            m_IsNotifying = true;
        }
    }

    private void ShowItemsInView()
    {
        float centre = -m_ItemContainersParent.localPosition.x / m_ItemSpacing;
        for (int i = 0; i < m_ScrollData.ComponentList.Count; i++)
        {
            m_ScrollData.ComponentList[i].gameObject.SetActive(Mathf.Abs(i - centre) <= m_ItemsShownEachSide);
        }
    }
}
