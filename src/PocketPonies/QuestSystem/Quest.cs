/*
 * A quest built from a list of requirements, each created from its type name in the quest's data,
 * plus a title key, a goal icon and a currency reward. Reports go from UpdateStats to each
 * requirement's UpdateCompletionRatio. The quest's ratio and totals are not stored but computed
 * from the requirements on every read. Progression is saved per requirement under keys numbered by
 * list position, either through the base save or into a table handed to the event quest that holds
 * this one. Loading therefore needs the requirements in the same order as when they were saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// A quest of requirements and a currency reward; it is complete when every requirement is met.
    /// </summary>
    public class Quest : QuestBase
    {
        private const string SAVE_KEY_ID            = "QuestId";
        private const string SAVE_KEY_PREFIX        = "QUEST_";
        private const string SAVE_KEY_TITLE         = "Title";
        private const string SAVE_KEY_GOAL_ICON     = "GoalIcon";
        private const string SAVE_KEY_REWARD_TYPE   = "RewardType";
        private const string SAVE_KEY_REWARD_AMOUNT = "RewardAmount";
        private const string SAVE_KEY_REQUIREMENTS  = "Requirements";
        /// <summary>
        /// Formatted with the requirement's index in the list, so requirement 0's progress sits
        /// under "Requirement0". Reordering the requirements in the data moves saved progress onto
        /// a different requirement.
        /// </summary>
        private const string HASH_KEY_REQUIREMENT   = "Requirement{0}";

        private string m_TitleKey = string.Empty;
        private string m_GoalIconName = string.Empty;
        /// <summary>
        /// Null when the data names no reward type or names one Type.GetType cannot resolve.
        /// </summary>
        private Type m_RewardType;
        private int m_RewardAmount;
        /// <summary>
        /// Filled only by Deserialize, in the data's order; that order is the index used by the
        /// saved progression.
        /// </summary>
        private List<BaseQuestRequirement> m_Requirements = new List<BaseQuestRequirement>();

        public Quest(int index, Hashtable hashtable, int serializationVersion, bool loadCompletionStates = true) : base(index, hashtable, serializationVersion, loadCompletionStates)
        {

        }

        protected override string SaveKeyId { get { return SAVE_KEY_ID; } }
        protected override string SaveKeyPrefix { get { return SAVE_KEY_PREFIX; } }

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        /// <summary>
        /// The localization key of the title; its text takes the total requirement as {0}.
        /// </summary>
        public string TitleKey { get { return m_TitleKey; } }
        public string GoalIconName { get { return m_GoalIconName; } }
        /// <summary>
        /// The currency paid on collection, or null for none.
        /// </summary>
        public Type RewardType { get { return m_RewardType; } }
        public int RewardAmount { get { return m_RewardAmount; } }
        /// <summary>
        /// The live list is returned, so callers can change the requirements the quest uses.
        /// </summary>
        public List<BaseQuestRequirement> Requirements { get { return m_Requirements; } }

        /// <summary>
        /// The mean of the requirements' ratios; 0 without requirements.
        /// </summary>
        public override float CompletionRatio
        {
            get
            {
                // Without this check the division below would be 0 / 0 and give NaN.
                if (m_Requirements.Count == 0)
                {
                    return 0.0f;
                }

                float ratio = 0.0f;
                for (int i = 0; i < m_Requirements.Count; ++i)
                {
                    ratio += m_Requirements[i].CompletionRatio;
                }
                // Every requirement weighs the same, whatever its target: ratios of 1.0 and 0.5
                // give 0.75 even if the targets are 1 and 100.
                return ratio / m_Requirements.Count;
            }
        }

        public override int TotalRequirement
        {
            get
            {
                int total = 0;
                for (int i = 0; i < m_Requirements.Count; ++i)
                {
                    // Adds targets of different kinds together; targets of 10 pieces and 3 of
                    // something else give 13.
                    total += m_Requirements[i].RequirementTarget;
                }
                return total;
            }
        }

        public override int CurrentTotal
        {
            get
            {
                int total = 0;
                for (int i = 0; i < m_Requirements.Count; ++i)
                {
                    // This is the raw sum. A requirement such as GamePieceRequirement keeps
                    // counting past its target, so this can exceed TotalRequirement.
                    total += m_Requirements[i].CurrentTotal;
                }
                return total;
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        public override void UpdateStats(params object[] obj)
        {
            // Every requirement gets the same arguments and picks out what it needs; a quest with
            // no requirements ignores reports.
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                m_Requirements[i].UpdateCompletionRatio(obj);
            }
        }

        /// <summary>
        /// Updates only the requirements of type T, which read what obj holds for that type.
        /// </summary>
        public void UpdateStats<T>(params object[] obj) where T : BaseQuestRequirement
        {
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                // The "is" test also matches subclasses of T.
                if (m_Requirements[i] is T)
                {
                    m_Requirements[i].UpdateCompletionRatio(obj);
                }
            }
        }

        /// <summary>
        /// An earned quest stays earned while its per-challenge requirements start over.
        /// </summary>
        public void ResetPerChallengeRequirements()
        {
            // IsEarned is copied into m_IsEarned before the loop below resets the requirements, so
            // the flag is taken from the state before the reset.
            m_IsEarned = IsEarned;
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                m_Requirements[i].ResetPerChallengeRequirements();
            }
        }

        public override void Reset()
        {
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                m_Requirements[i].Reset();
            }
            // Requirements are reset first, then the base quest state.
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
        /// Loads the progression kept by the event quest that holds this one; null loads nothing.
        /// </summary>
        public void LoadRequirements(Hashtable serializedObject)
        {
            if (serializedObject != null)
            {
                // The base progression loads first, then each requirement's entry under its
                // numbered key.
                LoadProgression(serializedObject);
            }
        }

        /// <summary>
        /// The progression, for the event quest that holds this one to save.
        /// </summary>
        public Hashtable SerializeRequirements()
        {
            Hashtable hashtable = new Hashtable();
            // The table starts empty, and the base and each requirement add their keys to it.
            // Hashtable.Add throws if a key is already there.
            SaveProgression(ref hashtable);
            return hashtable;
        }

        public override Hashtable Serialize()
        {
            Hashtable hashtable = base.Serialize();
            hashtable.Add(SAVE_KEY_TITLE, m_TitleKey);
            hashtable.Add(SAVE_KEY_GOAL_ICON, m_GoalIconName);
            // No key is written when there is no reward, and Deserialize then leaves the reward
            // type null.
            if (m_RewardType != null)
            {
                // Type.ToString gives the full name without the assembly, which Type.GetType
                // resolves only for types in the calling assembly or mscorlib.
                hashtable.Add(SAVE_KEY_REWARD_TYPE, m_RewardType.ToString());
            }
            hashtable.Add(SAVE_KEY_REWARD_AMOUNT, m_RewardAmount);

            ArrayList requirements = new ArrayList();
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                // Each requirement's full data is nested as a table, in list order, and is read
                // back by type name in Deserialize.
                requirements.Add(m_Requirements[i].Serialize());
            }
            hashtable.Add(SAVE_KEY_REQUIREMENTS, requirements);

            return hashtable;
        }

        public override void Deserialize(Hashtable hashtable, int versionNumber)
        {
            base.Deserialize(hashtable, versionNumber);

            // Missing keys leave the current values, which start as empty strings and 0.
            hashtable.TryGetValue<string>(SAVE_KEY_TITLE, ref m_TitleKey);
            hashtable.TryGetValue<string>(SAVE_KEY_GOAL_ICON, ref m_GoalIconName);
            hashtable.TryGetValue<int>(SAVE_KEY_REWARD_AMOUNT, ref m_RewardAmount);
            if (hashtable.ContainsKey(SAVE_KEY_REWARD_TYPE))
            {
                // Currencies are named by class, as Type.GetType finds them.
                m_RewardType = Type.GetType(hashtable[SAVE_KEY_REWARD_TYPE].ToString());
            }

            ArrayList requirements = hashtable[SAVE_KEY_REQUIREMENTS] as ArrayList;
            if (requirements != null)
            {
                foreach (Hashtable requirementHashtable in requirements)
                {
                    // The type key must be present; without it, ToString throws
                    // NullReferenceException.
                    string typeName = requirementHashtable[BaseQuestRequirement.SAVE_KEY_TYPE].ToString();
                    Type requirementType = Type.GetType(typeName);
                    // A name that does not resolve, or names a type that is not a requirement, is
                    // logged and skipped. Every later requirement then moves down one index, and
                    // with it the saved progression it is paired with.
                    if (requirementType == null || !typeof(BaseQuestRequirement).IsAssignableFrom(requirementType))
                    {
                        Debug.LogError(typeName + " is not a valid quest requirement type! (" + m_Id + ")");
                        continue;
                    }
                    // Activator needs a public (Hashtable, int) constructor on the type, like
                    // GamePieceRequirement's, or it throws MissingMethodException. Requirements
                    // are appended, so a second Deserialize duplicates them.
                    m_Requirements.Add((BaseQuestRequirement)Activator.CreateInstance(requirementType, requirementHashtable, versionNumber));
                }
            }
        }

        // --------------------------------------------------------------------
        // Protected Methods
        // --------------------------------------------------------------------

        protected override void LoadProgression(Hashtable serializedObject)
        {
            base.LoadProgression(serializedObject);
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                // A missing entry, or one that is not a table, leaves that requirement's progress
                // unchanged.
                Hashtable requirementProgress = serializedObject[string.Format(HASH_KEY_REQUIREMENT, i)] as Hashtable;
                if (requirementProgress != null)
                {
                    m_Requirements[i].LoadProgress(requirementProgress);
                }
            }
        }

        protected override void SaveProgression(ref Hashtable hashtable)
        {
            base.SaveProgression(ref hashtable);
            for (int i = 0; i < m_Requirements.Count; ++i)
            {
                // Keyed by the same list index that LoadProgression looks up.
                hashtable.Add(string.Format(HASH_KEY_REQUIREMENT, i), m_Requirements[i].SerializeProgress());
            }
        }
    }
} // namespace PocketPonies.QuestSystem
