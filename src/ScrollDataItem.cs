using UnityEngine;

/// <summary>
/// An entry of a scroller's list: its id, and the object the scroller shows for it.
/// </summary>
public class ScrollDataItem : MonoBehaviour
{
    public GameObject m_ToBeDisplayed;

    /// <summary>
    /// The entry's extent on the scroller (its width lays the shelves out).
    /// </summary>
    public Collider2D m_ItemCollider;

    [SerializeField]
    private string m_ItemId;

    public virtual string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }
}
