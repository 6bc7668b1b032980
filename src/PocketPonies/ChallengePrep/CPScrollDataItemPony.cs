/*
 * Scroll data item for a pony shelf slot; ItemId is the child visuals controller's pony id passed
 * through StrippedPonyId, and the setter only writes the base value, which this getter never
 * reads.
 */
using PocketPonies;

namespace PocketPonies.ChallengePrep
{
    public class CPScrollDataItemPony : ScrollDataItem
    {
        private PonyShelfVisualsController m_PonyVisuals = null;

        public override string ItemId
        {
            get { return ePocketPonyId.StrippedPonyId(m_PonyVisuals.PonyId); }
            set { base.ItemId = value; }
        }

        public PonyShelfVisualsController PonyVisuals { get { return m_PonyVisuals; } }

        private void Awake()
        {
            m_PonyVisuals = GetComponentInChildren<PonyShelfVisualsController>();
        }
    }
}
