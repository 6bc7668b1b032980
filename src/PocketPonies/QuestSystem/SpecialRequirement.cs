/*
 * A quest requirement on how many special abilities the ponies used, optionally limited to listed
 * pony Ids. Counts come from ChallengeStatistics' per-pony statistics and are added to the running
 * total each time UpdateCompletionRatio runs with a true or missing flag. Two saved options change
 * counting. CountOnce counts each pony at most once until the per-challenge reset. UseTemp reads
 * and clears each pony's temporary count, so a special is added only once.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;

namespace PocketPonies.QuestSystem
{
    public class SpecialRequirement : BaseQuestRequirement
    {
        private const string SAVE_KEY_PONY_IDS      = "PonyIds";
        private const string SAVE_KEY_COUNT_ONCE    = "CountOnce";
        private const string SAVE_KEY_USE_TEMP_SPECIAL = "UseTemp";
        private bool m_CountSpecialsOnce;
        private bool m_UseTempSpecialCount;
		private List<string> m_PonySpecialsUsed = new List<string>();
		private List<string> m_PonyIds = new List<string>();

        public SpecialRequirement()
        {
            
        }

        public SpecialRequirement(Hashtable dataHashtable, int versionNumber) : base(dataHashtable, versionNumber)
        {

        }

        protected override string TargetLabel { get { return "Number of Specials used"; } }

        public override void DrawRequirement()
        {
            base.DrawRequirement();
        }

        public override void UpdateCompletionRatio(params object[] obj)
        {
            base.UpdateCompletionRatio(obj);

            // No arguments means count; otherwise obj[0] must be a bool, or the cast throws.
            bool useNonTemporarySpecialCount = obj.Length == 0 || (bool)obj[0];

            if (AreAllSubRequirementsMet && useNonTemporarySpecialCount)
            {
                m_CurrentTotal += GetCurrentCount(ChallengeStatistics.Instance.PonyStatistics);
                // Completion is all or nothing: with a target of 5, a total of 4 gives 0 and a
                // total of 5 gives 1.
                CompletionRatio = m_CurrentTotal >= m_RequirementTarget ? 1.0f : 0.0f;
            }
        }

        public override void ResetPerChallengeRequirements()
        {
            base.ResetPerChallengeRequirements();
            // Without CountOnce the running total carries over between challenges.
            if (m_CountSpecialsOnce)
            {
                m_CurrentTotal = 0;
                m_PonySpecialsUsed.Clear();
            }
        }

        protected int GetCurrentCount(Dictionary<ePocketPonyId, PonyStatistic> stats)
        {
            int count = 0;

            foreach (var key in stats.Keys)
            {
                // An empty Id list means every pony in the statistics counts.
                if (m_PonyIds.Count > 0)
                {
                    if (m_PonyIds.Contains((string)key))
                    {
                        count+=GetCurrentCount(stats[key]);
                    }
                }
                else
                {
                    count+=GetCurrentCount(stats[key]);
                }
            }

            return count;
        }

        protected int GetCurrentCount(PonyStatistic stats)
        {
            if (m_CountSpecialsOnce)
            {
                // For example, pony A with 2 specials and pony B with 0 give 1 on the first call
                // and 0 afterwards, because A is now in m_PonySpecialsUsed.
                if (stats.SpecialCount > 0 && !m_PonySpecialsUsed.Contains((string)stats.PonyData.PonyId))
                {
                    m_PonySpecialsUsed.Add((string)stats.PonyData.PonyId);
                    return 1;
                }
                return 0;
            }
            else
            {
                int count = stats.SpecialCount;
                if (m_UseTempSpecialCount)
                {
                    count = stats.TempSpecialCount;
                    // Zeroing the temp count after reading keeps the same specials from being
                    // added again on the next update: a pony with a temp count of 3 adds 3 now,
                    // and 0 next time unless it uses more specials.
                    stats.TempSpecialCount = 0;
                }
                return count;
            }
        }

		public override Hashtable Serialize()
		{
			Hashtable hashtable = base.Serialize();

			ArrayList ponyRequirements = new ArrayList();
			for (int i = 0; i < m_PonyIds.Count; i++)
			{
				ponyRequirements.Add(m_PonyIds[i].ToString());
			}

			// Pony Ids and both flags are always written, even when the Id list is empty.
			hashtable.Add(SAVE_KEY_PONY_IDS, ponyRequirements);
			hashtable.Add(SAVE_KEY_COUNT_ONCE, m_CountSpecialsOnce);
			hashtable.Add(SAVE_KEY_USE_TEMP_SPECIAL, m_UseTempSpecialCount);

			return hashtable;
		}

		public override void Deserialize(Hashtable hashtable, int versionNumber)
		{
			base.Deserialize(hashtable, versionNumber);

			if (hashtable.ContainsKey(SAVE_KEY_PONY_IDS))
			{
				ArrayList ponyRequirements = hashtable[SAVE_KEY_PONY_IDS] as ArrayList;
				if (ponyRequirements != null)
				{
					foreach (object ponyString in ponyRequirements)
					{
						// Ids are appended to the existing list, so a second Deserialize adds them
						// again.
						m_PonyIds.Add(ponyString.ToString());
					}
				}
			}

			hashtable.TryGetValue<bool>(SAVE_KEY_COUNT_ONCE, ref m_CountSpecialsOnce);
			hashtable.TryGetValue<bool>(SAVE_KEY_USE_TEMP_SPECIAL, ref m_UseTempSpecialCount);
		}
    }
} // namespace PocketPonies.QuestSystem
