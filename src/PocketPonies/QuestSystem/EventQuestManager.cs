using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;
using PocketPonies.MysteryBoxes;
using PocketPonies.ThemedEvent;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// The themed event's quests, read from Configs/EventQuests (an "EVENT_QUESTS" list), played one
    /// after the other: while the event runs, the active one is the first with a sub-quest not yet
    /// collected or, when another event quest follows it, whose reward pony's reveal is not over (the
    /// reward manager still keeps the pony), and only its sub-quests progress.
    /// </summary>
    public class EventQuestManager : Singleton<EventQuestManager>
    {
        private const string JSON_FILE_NAME = "EventQuests";
        private const string JSON_KEY_VERSION = "VERSION";
        private const string JSON_KEY_EVENT_QUESTS = "EVENT_QUESTS";

        private List<EventQuest> m_EventQuests = new List<EventQuest>();

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        public List<EventQuest> EventQuests
        {
            get
            {
                return m_EventQuests;
            }
        }

        /// <summary>
        /// Null while no themed event runs, or once every event quest is collected (and, but for the last,
        /// its pony revealed).
        /// </summary>
        public EventQuest ActiveQuest
        {
            get
            {
                if (!ThemedEventManager.IsActive)
                {
                    return null;
                }
                return m_EventQuests.Find(eventQuest => !eventQuest.QuestRequirements.TrueForAll(quest => quest.IsCollected) ||
                    (eventQuest != m_EventQuests[m_EventQuests.Count - 1] && MysteryBoxRewardManager.Instance.PonyRewards.ContainsKey(eventQuest.PonyReward)));
            }
        }

        public bool HasRedeemableQuests
        {
            get
            {
                EventQuest activeQuest = ActiveQuest;
                return activeQuest != null && activeQuest.QuestRequirements.Exists(quest => quest.IsEarned && !quest.IsCollected);
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        public void UpdateStats()
        {
            EventQuest activeQuest = ActiveQuest;
            if (activeQuest != null)
            {
                activeQuest.UpdateStats();
                activeQuest.Save();
            }
        }

        /// <summary>
        /// Updates the requirements of type T of the active event quest's sub-quests not yet earned.
        /// </summary>
        public void UpdateStats<T>(params object[] obj) where T : BaseQuestRequirement
        {
            EventQuest activeQuest = ActiveQuest;
            if (activeQuest != null)
            {
                foreach (Quest quest in activeQuest.QuestRequirements.FindAll(subQuest => !subQuest.IsEarned))
                {
                    quest.UpdateStats<T>(obj);
                }
                activeQuest.Save();
            }
        }

        // --------------------------------------------------------------------
        // Protected Methods
        // --------------------------------------------------------------------

        protected override void Initialize()
        {
            base.Initialize();

            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true));
            int version = jsonFile.GetIntValue(JSON_KEY_VERSION);
            ArrayList eventQuests = jsonFile.GetObjectValue(JSON_KEY_EVENT_QUESTS) as ArrayList;
            if (eventQuests != null)
            {
                for (int i = 0; i < eventQuests.Count; ++i)
                {
                    EventQuest eventQuest = new EventQuest(i, (Hashtable)eventQuests[i], version);
                    eventQuest.Load();
                    m_EventQuests.Add(eventQuest);
                }
            }
            Destroy(jsonFile);
        }
    }
} // namespace PocketPonies.QuestSystem
