using UnityEngine;

/// <summary>
/// An entry of a scroller's list: its id, and the object the scroller shows for it.
/// </summary>
public class ScrollDataItem : MonoBehaviour
{
    public GameObject m_ToBeDisplayed;

    [SerializeField]
    private string m_ItemId;

    public virtual string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }
}
