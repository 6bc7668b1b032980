/*
 * Models an event quest whose progress is the number of earned sub-quests in its requirement list.
 * Stat updates and resets are passed on to every requirement. Serialize and Deserialize store the
 * quest definition: the requirement list plus an optional reward pony id. Progress is stored in
 * one of two ways. It can go into a hashtable with one entry per requirement index, or into
 * separate SaveManager entries, one for each requirement. Deserialize must build the requirement
 * list first, because every progression key is matched to a requirement by its position in that
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using UnityEngine;
using PocketPonies.Challenge;

namespace PocketPonies.QuestSystem
{
    public class EventQuest : QuestBase
    {
        private const string SAVE_KEY_ID                    = "EventQuestId";
        private const string SAVE_KEY_REQUIREMENTS          = "QuestRequirements";
        private const string SAVE_KEY_REWARD_ID             = "RewardPonyId";
        private const string SAVE_KEY_PREFIX                = "EVENT_";
        /// <summary>
        /// Formats to keys such as "Requirement0" and "Requirement1" inside a progression
        /// hashtable, so each stored entry is tied to a requirement by its list position.
        /// </summary>
        private const string HASH_KEY_REQUIREMENT           = "Requirement{0}";
        /// <summary>
        /// Takes the quest id and a requirement index; for example, id "Spring" and index 2 give
        /// "EVENT_QUEST_Spring_2_REQUIREMENTS".
        /// </summary>
        private const string SAVE_KEY_QUEST_REQUIREMENTS_FORMAT = "EVENT_QUEST_{0}_{1}_REQUIREMENTS";

        protected ePocketPonyId m_PonyReward;
        /// <summary>
        /// Only Deserialize fills this list, and its order sets the indices used by every
        /// progression key.
        /// </summary>
        protected List<Quest> m_QuestRequirements = new List<Quest>();

        public EventQuest(string id) : base(id)
        {

        }

        public EventQuest(int index, Hashtable hashtable, int serializationVersion, bool loadCompletionStates = true) : base(index, hashtable, serializationVersion, loadCompletionStates)
        {

        }

        protected override string SaveKeyId { get { return SAVE_KEY_ID; } }
        protected override string SaveKeyPrefix { get { return SAVE_KEY_PREFIX; } }

        public ePocketPonyId PonyReward
        {
            get
            {
                return m_PonyReward;
            }
            set
            {
                m_PonyReward = value;
            }
        }

        public List<Quest> QuestRequirements
        {
            get
            {
                return m_QuestRequirements;
            }
        }

        public override float CompletionRatio
        {
            get
            {
                // An empty list returns 0 instead of dividing by zero; otherwise 3 earned out of 4
                // requirements gives 0.75.
                if (m_QuestRequirements.Count == 0)
                {
                    return 0.0f;
                }
                return (float)CurrentTotal / TotalRequirement;
            }
        }

        public override int TotalRequirement
        {
            get
            {
                return m_QuestRequirements.Count;
            }
        }

        public override int CurrentTotal
        {
            get
            {
                int completeRequirements = 0;
                for (int i = 0; i < m_QuestRequirements.Count; ++i)
                {
                    completeRequirements += m_QuestRequirements[i].IsEarned ? 1 : 0;
                }
                return completeRequirements;
            }
        }

        public override void UpdateStats(params object[] obj)
        {
            // Each requirement gets the same arguments; this class keeps no counters of its own.
            for (int i = 0; i < m_QuestRequirements.Count; ++i)
            {
                m_QuestRequirements[i].UpdateStats(obj);
            }
        }

        public override void Reset()
        {
            // Requirements are reset before the base state is reset.
            for (int i = 0; i < m_QuestRequirements.Count; ++i)
            {
                m_QuestRequirements[i].Reset();
            }
            base.Reset();
        }

        public void Load()
        {
            Initialize();
        }
        
        public void Save()
        {
            SaveProgression();
        }

        /// <summary>
        /// Sets the collected flag on the quest that is passed in; nothing here changes this
        /// quest's own state.
        /// </summary>
        public void CollectQuest(Quest quest)
        {
            quest.IsCollected = true;
        }

        protected override void LoadProgression(Hashtable serializedObject)
        {
            base.LoadProgression(serializedObject);
            string requirementKey = null;
            for (int i = 0; i < m_QuestRequirements.Count; ++i)
            {
                requirementKey = string.Format(HASH_KEY_REQUIREMENT, i);
                // A requirement with no stored key is skipped and keeps its current progress.
                if (serializedObject.ContainsKey(requirementKey))
                {
                    m_QuestRequirements[i].LoadRequirements((Hashtable)serializedObject[requirementKey]);
                }
            }
        }

        protected override void LoadProgression()
        {
            base.LoadProgression();

            string jsonLoad;
            Hashtable requirementData;
            for (int i = 0; i < m_QuestRequirements.Count; ++i)
            {
                // Each requirement is saved under its own key built from its quest's id and its
                // index; a missing entry loads as an empty string.
                jsonLoad = SaveManager.Instance.Load(string.Format(SAVE_KEY_QUEST_REQUIREMENTS_FORMAT, m_Id, i), "");
                // The as cast gives null when the stored text does not decode to a Hashtable, and
                // that null is passed on to LoadRequirements.
                requirementData = SolnoLin.jsonDecode(jsonLoad) as Hashtable;
                m_QuestRequirements[i].LoadRequirements(requirementData);
            }
        }

        protected override void SaveProgression(ref Hashtable hashtable)
        {
            base.SaveProgression(ref hashtable);

            string requirementKey = null;
            for (int i = 0; i < m_QuestRequirements.Count; ++i)
            {
                requirementKey = string.Format(HASH_KEY_REQUIREMENT, i);
                // Hashtable.Add throws if the key already exists, so the base call must not write
                // keys in the Requirement{n} form.
                hashtable.Add(requirementKey, m_QuestRequirements[i].SerializeRequirements());
            }
        }

		public override Hashtable Serialize()
		{
			Hashtable hashtable = base.Serialize();

			// Each requirement definition is written in list order, and that order becomes the
			// index used on reload.
			ArrayList requirements = new ArrayList();
			for (int i = 0; i < m_QuestRequirements.Count; ++i)
			{
				requirements.Add(m_QuestRequirements[i].Serialize());
			}

			hashtable.Add(SAVE_KEY_REQUIREMENTS, requirements);

			// The reward id is written only when a reward is set, so Deserialize checks for the
			// key before reading it.
			if (m_PonyReward != null)
			{
				hashtable.Add(SAVE_KEY_REWARD_ID, m_PonyReward.ToString());
			}

			return hashtable;
		}

		public override void Deserialize(Hashtable hashtable, int versionNumber)
		{
			base.Deserialize(hashtable, versionNumber);

			if (hashtable != null)
			{
				if (hashtable.ContainsKey(SAVE_KEY_REWARD_ID))
				{
					m_PonyReward = (ePocketPonyId)hashtable[SAVE_KEY_REWARD_ID].ToString();
				}

				if (hashtable.ContainsKey(SAVE_KEY_REQUIREMENTS))
				{
					ArrayList requirementList = hashtable[SAVE_KEY_REQUIREMENTS] as ArrayList;
					int index = 0;
					// The index counts positions in the stored list, which matches the
					// Requirement{n} and per-requirement save keys used for progression.
					foreach (Hashtable questHashtable in requirementList)
					{
						// Requirements are appended to the list, and the base class's
						// completion-state flag is passed on so each sub-quest loads the same way.
						m_QuestRequirements.Add(new Quest(index, questHashtable, versionNumber, m_LoadCompletionStates));
						++index;
					}
				}
			}

			// An empty requirement list is only logged, not thrown, so the quest still works but
			// CompletionRatio stays at zero.
			if (m_QuestRequirements.Count == 0)
			{
				Debug.LogError("No quest requirements defined for Event Quest! (" + m_Id + ")");
			}
		}
    } // class EventQuest
} // namespace PocketPonies.QuestSystem
