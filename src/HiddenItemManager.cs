using UnityEngine;

/// <summary>
/// The hidden items of the overworld. A hidden item's data names no item in this build (no file of the
/// game gives one), so no hidden item is ever opened and there is no hint arrow to restore on a return.
/// </summary>
public class HiddenItemManager : SingletonComponent<HiddenItemManager>
{
    public void RefreshOpenHiddenItems(eLocationId locationId)
    {
    }
}
