/// <summary>
/// The quest item tray: a UIPanel that QuestItemUI sizes to its items and slides in from the right edge.
/// </summary>
public class QuestItemUIPanel : UIPanel
{
}
