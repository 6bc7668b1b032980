namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// The quests (issue 14 writes them in full): the top bar's quest notification is shown and hidden
    /// around the screens that may complete a quest.
    /// </summary>
    public class QuestManager : Singleton<QuestManager>
    {
        public void UpdateNotifications()
        {
        }

        public void HideNotifications()
        {
        }
    }
}
