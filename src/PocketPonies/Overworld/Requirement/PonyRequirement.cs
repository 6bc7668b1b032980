using System.Collections;
using System.Collections.Generic;

namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// A condition a pony must meet to take a mission's slot.
    /// </summary>
    public abstract class PonyRequirement
    {
        /// <summary>
        /// Where the requirement is checked among a slot's requirements (lower first).
        /// </summary>
        protected virtual int SortingPriority
        {
            get { return 0; }
        }

        /// <summary>
        /// Collects the ponies of the list that meet the requirement; true when there is one.
        /// </summary>
        protected abstract bool IsRequirementMet(List<ePocketPonyId> ponyList, HashSet<ePocketPonyId> poniesMeetingRequirement);

        /// <summary>
        /// The ponies of the list that meet the requirement.
        /// </summary>
        public List<ePocketPonyId> GetPoniesMeetingRequirement(List<ePocketPonyId> ponyList)
        {
            HashSet<ePocketPonyId> ponies = new HashSet<ePocketPonyId>();
            IsRequirementMet(ponyList, ponies);
            return new List<ePocketPonyId>(ponies);
        }

        public virtual Hashtable Serialize()
        {
            return new Hashtable();
        }

        public virtual void Deserialize(Hashtable hashtable, int serializationVersion)
        {
        }
    }
}
