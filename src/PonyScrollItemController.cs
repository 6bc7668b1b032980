/// <summary>
/// The ponies screen's diorama scroller: a window of dioramas, the centred one current.
/// </summary>
public class PonyScrollItemController : DynamicScrollItemController
{
    public int CurrentDataItemIndex
    {
        get { return m_ScrollData.ComponentList.IndexOf(GetSelectedComponent()); }
    }
}
