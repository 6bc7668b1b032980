using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scroller's list of entries, in order.
/// </summary>
public class ScrollData : MonoBehaviour
{
    [SerializeField]
    protected List<ScrollDataItem> m_ComponentList = new List<ScrollDataItem>();

    public List<ScrollDataItem> ComponentList
    {
        get { return m_ComponentList; }
    }

    /// <summary>
    /// The place of the entry with that id in the list; -1 when none has it.
    /// </summary>
    public int GetIndex(string itemId)
    {
        return m_ComponentList.FindIndex(item => item.ItemId == itemId);
    }

    /// <summary>
    /// Readies the entries for the scroller: an entry with nothing set to show shows itself; hidden entries
    /// are shown by the scroller as they come into view.
    /// </summary>
    public virtual void Initialization(bool isHidden)
    {
        for (int i = 0; i < m_ComponentList.Count; i++)
        {
            if (m_ComponentList[i].m_ToBeDisplayed == null)
            {
                m_ComponentList[i].m_ToBeDisplayed = m_ComponentList[i].gameObject;
            }
            m_ComponentList[i].gameObject.SetActive(!isHidden);
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
