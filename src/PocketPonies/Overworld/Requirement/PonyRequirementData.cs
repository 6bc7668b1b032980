using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// The requirements of one pony slot of a mission (an "ElementId" entry: the pony's element; a "MinLevel"
    /// entry: the pony's lowest level); a slot with none takes any pony.
    /// </summary>
    public class PonyRequirementData
    {
        private const string KEY_ELEMENT_ID = "ElementId";
        private const string KEY_MIN_LEVEL = "MinLevel";

        private List<PonyRequirement> m_Requirements = new List<PonyRequirement>();

        public PonyRequirementData(Hashtable table)
        {
            string elementId = null;
            if (table.TryGetValue(KEY_ELEMENT_ID, ref elementId))
            {
                m_Requirements.Add(new PonyElementRequirement(elementId));
            }

            if (table.ContainsKey(KEY_MIN_LEVEL))
            {
                PonyLevelRequirement levelRequirement = new PonyLevelRequirement();
                levelRequirement.Deserialize(table, 0);
                m_Requirements.Add(levelRequirement);
            }
        }

        public bool HasRequirement { get { return m_Requirements.Count > 0; } }

        /// <summary>
        /// Whether one pony of the list meets all the slot's requirements.
        /// </summary>
        public bool IsAchievableWith(List<ePocketPonyId> ponyList)
        {
            foreach (PonyRequirement requirement in m_Requirements)
            {
                ponyList = requirement.GetPoniesMeetingRequirement(ponyList);
            }
            return ponyList.Count > 0;
        }

        public List<T> GetRequirementsOfType<T>() where T : PonyRequirement
        {
            List<T> requirements = new List<T>();
            foreach (PonyRequirement requirement in m_Requirements)
            {
                if (requirement is T)
                {
                    requirements.Add((T)requirement);
                }
            }
            return requirements;
        }
    }
}
