/*
 * A pony requirement that is met when at least one pony in the given list has the required
 * element, as PocketPonyDataManager reports it.
 */
using System.Collections.Generic;

namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// A pony must be of the specified element.
    /// </summary>
    public class PonyElementRequirement : PonyRequirement
    {
        private eElementId m_ElementId;

        public PonyElementRequirement(eElementId elementId)
        {
            m_ElementId = elementId;
        }

        public eElementId ElementId { get { return m_ElementId; } }

        /// <summary>
        /// Collects the ponies of the element
        /// </summary>
        protected override bool IsRequirementMet(List<ePocketPonyId> ponyList, HashSet<ePocketPonyId> poniesMeetingRequirement)
        {
            // Cleared first, so the set holds only this check's matches, whatever the caller
            // passed in.
            poniesMeetingRequirement.Clear();

            for (int i = 0; i < ponyList.Count; i++)
            {
                if (Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyList[i]).Element == m_ElementId)
                {
                    // Duplicate ids in ponyList collapse into one entry in the HashSet.
                    poniesMeetingRequirement.Add(ponyList[i]);
                }
            }

            // An empty ponyList always fails.
            return poniesMeetingRequirement.Count > 0;
        }
    }
}
