/*
 * Requirement that a pony's progression level be at least m_MinLevel, inclusive, saving and
 * loading that minimum as text. IsRequirementMet clears the result set and adds every listed pony
 * at or above the minimum. It reports the requirement as met when at least one pony qualifies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// A pony must be at least at the specified level
    /// </summary>
    public class PonyLevelRequirement : PonyRequirement
    {
        /// <summary>
        /// Parameter to signal if the max level requirement should be saved
        /// </summary>
        public const string PARAM_MAX_LEVEL_COUNTER = "MaxLevelCounter";

        /// <summary>
        /// Save serialization key for minimum level
        /// </summary>
        private const string SAVE_KEY_MIN_LEVEL = "MinLevel";

        /// <summary>
        /// The minimum level for progression, inclusive
        /// </summary>
        private int m_MinLevel = 1;

        /// <summary>
        /// Stores the minimum level of progression, level is inclusive
        /// </summary>
        public int MinLevel
        {
            get { return m_MinLevel; }
        }

        protected override int SortingPriority
        {
            // Fixed priority of 4 used in the base's sorting.
            get { return 4; }
        }

        /// <summary>
        /// Collects the ponies whose level is at least the minimum level
        /// </summary>
        protected override bool IsRequirementMet(List<ePocketPonyId> ponyList, HashSet<ePocketPonyId> poniesMeetingRequirement)
        {
            // Cleared first so results from an earlier call never carry over.
            poniesMeetingRequirement.Clear();

            PocketPonyProgression progression = null;

            for (int i = 0; i < ponyList.Count; i++)
            {
                progression = PocketPonyProgressionManager.Instance.GetPonyProgression(ponyList[i]);

                // Example: with MinLevel 3, ponies at levels 2, 3 and 5 give the last two.
                if (progression.Level >= m_MinLevel)
                {
                    poniesMeetingRequirement.Add(ponyList[i]);
                }
            }

            return poniesMeetingRequirement.Count > 0;
        }

        public override Hashtable Serialize()
        {
            Hashtable serialization = base.Serialize();

            // The minimum is saved as a string under the MinLevel key.
            serialization.Add(SAVE_KEY_MIN_LEVEL, m_MinLevel.ToString());

            return serialization;
        }

        public override void Deserialize(Hashtable hashtable, int serializationVersion)
        {
            base.Deserialize(hashtable, serializationVersion);

            if (hashtable != null && hashtable.ContainsKey(SAVE_KEY_MIN_LEVEL))
            {
                // A missing key keeps the current value; if the stored text does not parse,
                // TryParse sets m_MinLevel to 0, so every level passes.
                int.TryParse(hashtable[SAVE_KEY_MIN_LEVEL].ToString(), out m_MinLevel);
            }
        }
    }
}
