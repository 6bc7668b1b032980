//-----------------------------------------------------------
// Extention of Scroll Std to have the capability for more items in order to maintain memory....
//-----------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// Clamps previous and next at the ends of the loaded containers instead of wrapping, since only a
/// window of items exists.
/// </summary>
public class DynamicScrollItemController : ScrollItemController
{
  #region Public Methods
  public override int GetPreviousIndex(int index)
  {
    int prevIndex = index - 1;
    if (prevIndex < 0)
    {
      prevIndex = index;
    }
    return prevIndex;
  }

  public override int GetNextIndex(int index)
  {
    int nextIndex = index + 1;
    if (nextIndex >= m_ItemContainers.Count)
    {
      nextIndex = index;
    }
    return nextIndex;
  }
  #endregion

  #region Scroll Controls
  /// <summary>
  /// Refusing the touch while scrolling means a drag cannot start before the current scroll ends
  /// and the window is rebuilt.
  /// </summary>
  public override bool OnTouchStart(ScrollTouchController touchCtrl)
  {
    // We don't want to scroll until the current one completes scrolling...
    if (IsScrolling)
    {
      return false;
    }
    return base.OnTouchStart(touchCtrl);
  }

  /// <summary>
  /// Adjusts the container count before snapping, because the loaded item count changes between
  /// snaps.
  /// </summary>
  public override void SnapToItem(int index)
  {
    AdjustNbItemContainer(-1);
    base.SnapToItem(index);
  }
  #endregion
}
