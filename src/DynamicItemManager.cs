//-----------------------------------------------------------
// Dynamic Item Manager
// NOTE: Created for endless loading and unloading of items in a ScrollView
//       Navigation is done with 2 arrow buttons.
//       1 on the left side
//       1 on the right side
//-----------------------------------------------------------
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a sliding window of scroll items around the centred entry of a longer list, so only a few
/// item objects exist at once. Initialize registers with both arrow buttons, rebuilds the window
/// around startIndex and snaps ast to it, and arrow notifications make ast scroll toward an edge of
/// the window. When a scroll ends, LoadItems runs a frame later, maps the selected item to its list
/// position through GetItemIndex, trims the far end of m_ScrollData.ComponentList, adds one item on
/// the near side and re-snaps. Subclasses supply ListCount, AddItem and GetItemIndex; here they
/// return 0 or do nothing.
/// </summary>
public class DynamicItemManager : ItemManager
{
  protected const int ARROW_SCROLL_VELOCITY = 3000;

  [SerializeField] protected DynamicScrollItemController ast;

  [SerializeField] private UIButton m_LeftArrow;
  [SerializeField] private UIButton m_RightArrow;
  [SerializeField] protected int m_MaxLoadedItems = 3;

  /// <summary>
  /// Number of items loaded on each side of the centred one; it sets the range Initialize loads,
  /// the arrow scroll targets and how far LoadItems trims at either end of the list.
  /// </summary>
  [SerializeField] protected int m_maxLoadedItemsOnEitherSide = 1;

  protected int m_CurrentItemIndex;
  protected int m_PreviousItemIndex;

  #region Properties
  /// <summary>
  /// Returns 0 here, so InitializeScrollerItems adds nothing and the arrow checks compare against
  /// -1 until a subclass overrides it.
  /// </summary>
  protected virtual int ListCount
  {
    get { return 0; }
  }
  #endregion

  #region Monobehaviour
  protected override void OnDestroy()
  {
    base.OnDestroy();
    if (m_LeftArrow != null)
    {
      m_LeftArrow.UnregisterObserver(this);
    }

    if (m_RightArrow != null)
    {
      m_RightArrow.UnregisterObserver(this);
    }
  }
  #endregion

  #region Public Methods
  public virtual void Initialize(int startIndex = 0)
  {
    if (m_LeftArrow != null)
    {
      m_LeftArrow.RegisterObserver(this);
    }

    if (m_RightArrow != null)
    {
      m_RightArrow.RegisterObserver(this);
    }

    // Loading starts one entry before startIndex so a left neighbour exists, except at 0, which
    // has none.
    int i = startIndex;
    if (i > 0)
    {
      i--;
    }

    // Every existing item object is destroyed and the list emptied, so calling Initialize again
    // rebuilds the window instead of appending to it.
    foreach (ScrollDataItem item in m_ScrollData.ComponentList)
    {
      Destroy(item.gameObject);
    }
    m_ScrollData.ComponentList.Clear();

    InitializeScrollerItems(i, startIndex);

    m_CurrentItemIndex = startIndex;
    // Previous is set to differ from current, so the next LoadItems always sees a change and
    // re-snaps.
    m_PreviousItemIndex = m_CurrentItemIndex - 1;

    int snapTarget = GetScrollerStartingIndex(startIndex);

    ast.ScrollData = m_ScrollData;
    ast.SnapToItem(snapTarget);

    // Only one arrow is hidden here: index 0 hides the left one, and otherwise the last index
    // hides the right one.
    if (m_CurrentItemIndex == 0 && m_LeftArrow != null)
    {
      m_LeftArrow.gameObject.SetActive(false);
    }
    else if (m_CurrentItemIndex == (ListCount - 1) && m_RightArrow != null)
    {
      m_RightArrow.gameObject.SetActive(false);
    }
  }

  public override void OnNotify(ISubject subject, object args)
  {
    base.OnNotify(subject, args);

    // Arrow presses are ignored while a scroll is running.
    if (!ast.IsScrolling)
    {
      if (m_LeftArrow != null && m_LeftArrow.IsFired(subject, args))
      {
        // With one item on each side, the target is index 0, the left neighbour of the centred
        // item.
        ast.ScrollTo(DynamicItemManager.ARROW_SCROLL_VELOCITY, m_maxLoadedItemsOnEitherSide - 1);
      }
      else if (m_RightArrow != null && m_RightArrow.IsFired(subject, args))
      {
        // With three loaded items and one on each side, the target is index 2, the right
        // neighbour.
        ast.ScrollTo(DynamicItemManager.ARROW_SCROLL_VELOCITY, m_ScrollData.ComponentList.Count - m_maxLoadedItemsOnEitherSide);
      }
    }
  }
  #endregion

  #region Scroll Controls
  protected virtual void InitializeScrollerItems(int i, int startIndex)
  {
    int index = 0;
    // For startIndex 5, ListCount 10 and one per side, i runs 4 to 6 and adds items 4, 5 and 6 at
    // positions 0, 1 and 2; indices at or beyond ListCount are skipped without using a position.
    for (; i < startIndex + m_maxLoadedItemsOnEitherSide + 1; i++)
    {
      if (i < ListCount)
      {
        AddItem(index, i);
        index++;
      }
    }
  }

  protected virtual int GetScrollerStartingIndex(int startIndex)
  {
    // Matches InitializeScrollerItems: for startIndex above 0 the centred item sits at position 1,
    // behind its left neighbour.
    return startIndex > 0 ? 1 : 0;
  }

  protected override void OnScrollFinished()
  {
    base.OnScrollFinished();
    StartCoroutine(LoadItems());

    ast.ScrollBehaviour.ResetScrollPreviousPosition(Vector2.zero);
  }

  protected virtual void AddItem(int index, int listIndex)
  {
  }

  protected virtual IEnumerator LoadItems()
  {
    // Waits one frame before reading the selected component.
    yield return null;
    LoadItems(ast.GetSelectedComponent());
  }

  protected virtual void LoadItems(ScrollDataItem item)
  {
    m_PreviousItemIndex = m_CurrentItemIndex;
    m_CurrentItemIndex = GetItemIndex(item.ItemId);

    // Nothing is added, removed or re-snapped when the scroll ended on the same item.
    if (m_PreviousItemIndex != m_CurrentItemIndex)
    {
      if (m_CurrentItemIndex == ListCount - 1)
      {
        // Swapping to the right
        while (m_ScrollData.ComponentList.Count > (m_maxLoadedItemsOnEitherSide + 1))
        {
          RemoveItem(0);
        }

        if (m_RightArrow != null)
        {
          m_RightArrow.gameObject.SetActive(false);
        }
      }
      else if (m_CurrentItemIndex == 0)
      {
        // Swapping to the left
        while (m_ScrollData.ComponentList.Count > (m_maxLoadedItemsOnEitherSide + 1))
        {
          RemoveItem(m_maxLoadedItemsOnEitherSide + 1);
        }

        if (m_LeftArrow != null)
        {
          m_LeftArrow.gameObject.SetActive(false);
        }
      }
      else if (m_CurrentItemIndex > m_PreviousItemIndex)
      {
        // Moving right from 4 to 5 with ListCount 10, m_MaxLoadedItems 3 and one per side: items
        // 3,4,5 lose item 3 at position 0, then item 6 is appended, giving 4,5,6. Near the end,
        // the second condition keeps trimming while the count exceeds items per side plus
        // ListCount minus the current index.
        while (m_ScrollData.ComponentList.Count >= (m_MaxLoadedItems) || (m_CurrentItemIndex > ListCount - m_maxLoadedItemsOnEitherSide && m_ScrollData.ComponentList.Count > m_maxLoadedItemsOnEitherSide + ListCount - m_CurrentItemIndex))
        {
          RemoveItem(0);
        }

        // Add the item after the item that just was centered
        if (m_CurrentItemIndex + m_maxLoadedItemsOnEitherSide < ListCount)
        {
          AddItem(m_ScrollData.ComponentList.Count, m_CurrentItemIndex + m_maxLoadedItemsOnEitherSide);
        }

        // Check if it should go back to being visible
        if (m_LeftArrow != null && !m_LeftArrow.gameObject.activeSelf)
        {
          m_LeftArrow.gameObject.SetActive(true);
        }
      }
      else
      {
        // Mirror of the rightward case: trims from the end, then inserts the new left neighbour at
        // position 0, so list positions shift by one.
        while (m_ScrollData.ComponentList.Count >= (m_MaxLoadedItems) || (m_CurrentItemIndex < m_maxLoadedItemsOnEitherSide && m_ScrollData.ComponentList.Count > m_CurrentItemIndex + m_maxLoadedItemsOnEitherSide + 1))
        {
          RemoveItem(m_ScrollData.ComponentList.Count - 1);
        }

        // Add the item before the item that just was centered
        if (m_CurrentItemIndex - m_maxLoadedItemsOnEitherSide >= 0)
        {
          AddItem(0, m_CurrentItemIndex - m_maxLoadedItemsOnEitherSide);
        }

        // Check if it should go back to being visible
        if (m_RightArrow != null && !m_RightArrow.gameObject.activeSelf)
        {
          m_RightArrow.gameObject.SetActive(true);
        }
      }

      SnapToCurrentItem();
    }
  }

  /// <summary>
  /// The game object is destroyed before its entry is removed, so no item object is left without a
  /// list entry.
  /// </summary>
  protected virtual void RemoveItem(int index)
  {
    Destroy(m_ScrollData.ComponentList[index].gameObject);
    m_ScrollData.ComponentList.RemoveAt(index);
  }

  protected virtual int GetItemIndex(string itemId)
  {
    return 0;
  }
  #endregion

  #region Virtual Methods
  protected void SnapToCurrentItem()
  {
    if (m_CurrentItemIndex > 0)
    {
      // For m_MaxLoadedItems 3 and current index 1, max is 3, so position 1 is used; for index 5,
      // max is 0, so position m_maxLoadedItemsOnEitherSide, the window's centre, is used.
      int max = (int)Mathf.Floor((float)m_MaxLoadedItems / m_CurrentItemIndex);
      if (max >= m_CurrentItemIndex)
      {
        ast.SnapToItem(m_CurrentItemIndex);
      }
      else
      {
        ast.SnapToItem(m_maxLoadedItemsOnEitherSide);
      }
    }
    else
    {
      ast.SnapToItem(0);
    }
  }
  #endregion
}
