using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// The quests, read from Configs/Quests (a "QUESTS" list), and their progression. Up to
    /// MAX_ACTIVE_QUESTS are active at once, the first quests in the list not yet collected; only
    /// active quests progress. A collected quest leaves its place to the next one.
    /// </summary>
    public class QuestManager : Singleton<QuestManager>
    {
        private const string JSON_FILE_NAME = "Quests";
        private const string JSON_KEY_VERSION = "VERSION";
        private const string JSON_KEY_QUESTS = "QUESTS";
        private const int MAX_ACTIVE_QUESTS = 3;

        private List<Quest> m_Quests = new List<Quest>();
        private List<Quest> m_ActiveQuests = new List<Quest>();
        private bool m_IsProgressBannerEnabled = true;

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        public List<Quest> ActiveQuests
        {
            get
            {
                return m_ActiveQuests;
            }
        }

        /// <summary>
        /// Whether an active quest is earned and waits to be collected.
        /// </summary>
        public bool HasRedeemableQuests
        {
            get
            {
                return m_ActiveQuests.Exists(quest => quest.IsEarned && !quest.IsCollected);
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        /// <summary>
        /// Fills the free places with the next quests not yet collected and returns those added.
        /// </summary>
        public List<Quest> GetNextActiveQuests()
        {
            List<Quest> nextQuests = m_Quests.FindAll(quest => !quest.IsCollected && !m_ActiveQuests.Contains(quest));
            nextQuests = nextQuests.GetRange(0, Math.Min(nextQuests.Count, MAX_ACTIVE_QUESTS - m_ActiveQuests.Count));
            m_ActiveQuests.AddRange(nextQuests);
            return nextQuests;
        }

        public string GetTitleText(Quest quest)
        {
            return string.Format(LocalizationManager.Instance.GetLocalizedString(quest.TitleKey), quest.TotalRequirement);
        }

        /// <summary>
        /// Collects an earned quest once: it is saved as collected and leaves the active quests, and its
        /// reward is paid unless the caller pays it (giveReward false). A sub-quest of the active event
        /// quest is collected in its event quest and saved with it; its panel pays it. Anything else is
        /// ignored.
        /// </summary>
        public void CollectQuest(Quest quest, bool giveReward = true)
        {
            if (!quest.IsEarned || quest.IsCollected)
            {
                return;
            }

            EventQuest eventQuest = EventQuestManager.Instance.ActiveQuest;
            if (eventQuest != null && eventQuest.QuestRequirements.Contains(quest))
            {
                eventQuest.CollectQuest(quest);
                eventQuest.Save();
                return;
            }

            quest.IsCollected = true;
            quest.Save();
            m_ActiveQuests.Remove(quest);
            Telemetry.Quest_Achieved_Redeemed(quest.Id);

            if (giveReward && quest.RewardType != null)
            {
                PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.QuestReward, quest.RewardAmount, quest.RewardType);
            }
        }

        /// <summary>
        /// Updates the active quests not yet earned after a challenge, from its statistics.
        /// </summary>
        public void UpdateStats()
        {
            foreach (Quest quest in m_ActiveQuests.FindAll(activeQuest => !activeQuest.IsEarned))
            {
                quest.UpdateStats();
                OnQuestUpdated(quest);
            }
        }

        /// <summary>
        /// Updates the requirements of type T of the active quests not yet earned with what obj reports.
        /// </summary>
        public void UpdateStats<T>(params object[] obj) where T : BaseQuestRequirement
        {
            foreach (Quest quest in m_ActiveQuests.FindAll(activeQuest => !activeQuest.IsEarned))
            {
                quest.UpdateStats<T>(obj);
                OnQuestUpdated(quest);
            }
        }

        public void ResetActiveQuestsPerChallengeRequirements()
        {
            for (int i = 0; i < m_ActiveQuests.Count; ++i)
            {
                m_ActiveQuests[i].ResetPerChallengeRequirements();
                m_ActiveQuests[i].Save();
            }
        }

        /// <summary>
        /// While the progress banner is off, UpdateNotifications shows nothing.
        /// </summary>
        public void ToggleProgressBanner(bool isEnabled)
        {
            m_IsProgressBannerEnabled = isEnabled;
        }

        /// <summary>
        /// Shows the top bar's quest notification while a quest or an event quest waits to be collected.
        /// </summary>
        public void UpdateNotifications()
        {
            if (m_IsProgressBannerEnabled)
            {
                SingletonComponent<TopHUDController>.Instance.ToggleQuestNotification(HasRedeemableQuests || EventQuestManager.Instance.HasRedeemableQuests);
            }
        }

        public void HideNotifications()
        {
            SingletonComponent<TopHUDController>.Instance.ToggleQuestNotification(false);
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
            ArrayList quests = jsonFile.GetObjectValue(JSON_KEY_QUESTS) as ArrayList;
            if (quests != null)
            {
                for (int i = 0; i < quests.Count; ++i)
                {
                    Quest quest = new Quest(i, (Hashtable)quests[i], version);
                    quest.Load();
                    m_Quests.Add(quest);
                }
            }
            Destroy(jsonFile);

            GetNextActiveQuests();
        }

        // --------------------------------------------------------------------
        // Private Methods
        // --------------------------------------------------------------------

        /// <summary>
        /// Saves the quest's progression and reports it when it has just been earned (and when that
        /// was the last quest to earn).
        /// </summary>
        private void OnQuestUpdated(Quest quest)
        {
            quest.Save();
            if (quest.IsEarned)
            {
                Telemetry.Quest_Achieved(quest.Id);
                if (m_Quests.TrueForAll(eachQuest => eachQuest.IsEarned))
                {
                    Telemetry.Quest_Achieved_Completed();
                }
            }
        }
    }
} // namespace PocketPonies.QuestSystem
