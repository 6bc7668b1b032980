using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.QuestSystem
{
    /// <summary>
    /// One goal of a quest: a running total against a target. Its sub-requirements are the missions
    /// it counts in (none listed: any mission). A per-challenge requirement starts over with each
    /// challenge. Definitions name the concrete class under "RequirementType".
    /// </summary>
    public abstract class BaseQuestRequirement : ISerializable
    {
        public const string SAVE_KEY_TYPE              = "RequirementType";
        private const string SAVE_KEY_TARGET           = "Target";
        private const string SAVE_KEY_PER_CHALLENGE    = "PerChallenge";
        private const string SAVE_KEY_MISSION_IDS      = "MissionIds";
        private const string SAVE_KEY_CURRENT_TOTAL    = "CurrentTotal";
        private const string SAVE_KEY_COMPLETION_RATIO = "CompletionRatio";

        protected int m_RequirementTarget = 1;
        protected int m_CurrentTotal;
        private float m_CompletionRatio;
        private bool m_IsPerChallenge;
        private List<string> m_MissionIds = new List<string>();

        public BaseQuestRequirement()
        {

        }

        public BaseQuestRequirement(Hashtable dataHashtable, int versionNumber)
        {
            Deserialize(dataHashtable, versionNumber);
        }

        // --------------------------------------------------------------------
        // Getters
        // --------------------------------------------------------------------

        /// <summary>
        /// From 0 to 1; the requirement is met at 1.
        /// </summary>
        public float CompletionRatio
        {
            get
            {
                return m_CompletionRatio;
            }
            protected set
            {
                m_CompletionRatio = value;
            }
        }

        /// <summary>
        /// The running total, never shown past the target.
        /// </summary>
        public int CurrentTotal
        {
            get
            {
                return System.Math.Min(m_CurrentTotal, m_RequirementTarget);
            }
        }

        public int RequirementTarget
        {
            get
            {
                return m_RequirementTarget;
            }
        }

        /// <summary>
        /// The label of the target in the quest editor.
        /// </summary>
        protected abstract string TargetLabel { get; }

        /// <summary>
        /// Whether the challenge being played is one this requirement counts in.
        /// </summary>
        protected bool AreAllSubRequirementsMet
        {
            get
            {
                return m_MissionIds.Count == 0 || m_MissionIds.Contains(ChallengeStatistics.Instance.MissionId);
            }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------

        /// <summary>
        /// Draws the requirement (its target under TargetLabel) in the quest editor; the editor is
        /// Unity's, not the game's, so a build draws nothing.
        /// </summary>
        public virtual void DrawRequirement()
        {
        }

        /// <summary>
        /// Counts what the arguments report (each requirement type reads its own); the base counts
        /// nothing.
        /// </summary>
        public virtual void UpdateCompletionRatio(params object[] obj)
        {
        }

        public virtual void ResetPerChallengeRequirements()
        {
            if (m_IsPerChallenge)
            {
                Reset();
            }
        }

        public void Reset()
        {
            m_CurrentTotal = 0;
            m_CompletionRatio = 0.0f;
        }

        public Hashtable SerializeProgress()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(SAVE_KEY_CURRENT_TOTAL, m_CurrentTotal);
            hashtable.Add(SAVE_KEY_COMPLETION_RATIO, m_CompletionRatio);
            return hashtable;
        }

        public void LoadProgress(Hashtable hashtable)
        {
            hashtable.TryGetValue<int>(SAVE_KEY_CURRENT_TOTAL, ref m_CurrentTotal);
            hashtable.TryGetValue<float>(SAVE_KEY_COMPLETION_RATIO, ref m_CompletionRatio);
        }

        public virtual Hashtable Serialize()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(SAVE_KEY_TYPE, GetType().ToString());
            hashtable.Add(SAVE_KEY_TARGET, m_RequirementTarget);
            hashtable.Add(SAVE_KEY_PER_CHALLENGE, m_IsPerChallenge);
            hashtable.Add(SAVE_KEY_MISSION_IDS, new ArrayList(m_MissionIds));
            return hashtable;
        }

        public virtual void Deserialize(Hashtable hashtable, int versionNumber)
        {
            hashtable.TryGetValue<int>(SAVE_KEY_TARGET, ref m_RequirementTarget);
            hashtable.TryGetValue<bool>(SAVE_KEY_PER_CHALLENGE, ref m_IsPerChallenge);

            ArrayList missionIds = hashtable[SAVE_KEY_MISSION_IDS] as ArrayList;
            if (missionIds != null)
            {
                foreach (object missionId in missionIds)
                {
                    m_MissionIds.Add(missionId.ToString());
                }
            }
        }
    }
} // namespace PocketPonies.QuestSystem
