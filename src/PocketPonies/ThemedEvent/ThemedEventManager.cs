using PocketPonies.QuestSystem;
using UnityEngine;

namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The themed event: it runs while a THEMED_EVENT timed event does (TimedEventManager), and its
    /// ponies are the event quests' rewards; a diorama is in the event when one of its ponies is.
    /// </summary>
    public static class ThemedEventManager
    {
        public static bool IsActive
        {
            get { return TimedEventManager.Instance.GetActiveEventOfType(eTimedEvent.THEMED_EVENT) != null; }
        }

        /// <summary>
        /// The event runs and can be reached (the device is online).
        /// </summary>
        public static bool IsAccessible
        {
            get { return IsActive && Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public static bool IsPonyInActiveEvent(ePocketPonyId ponyId)
        {
            return IsActive && EventQuestManager.Instance.EventQuests.Exists(eventQuest => eventQuest.PonyReward == ponyId);
        }

        public static bool IsDioramaInActiveEvent(eSaddlebagDiorama diorama)
        {
            return PocketPonyDataManager.Instance.GetAllPoniesFromDiorama(diorama).Exists(IsPonyInActiveEvent);
        }
    }
}
