using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The pony place of a boost slot: it glows in the colour of the boost it is given and lights
    /// up while a dragged boost is near enough to land.
    /// </summary>
    public class BoostablePocketPony : MonoBehaviour
    {
        [SerializeField] private Renderer m_BoostGlow = null;
        [SerializeField] private GameObject m_DropRangeHighlight = null;

        private bool m_IsInDropRange;

        public bool IsInDropRange
        {
            get { return m_IsInDropRange; }
            set
            {
                m_IsInDropRange = value;
                if (m_DropRangeHighlight != null)
                {
                    m_DropRangeHighlight.SetActive(value);
                }
            }
        }

        /// <summary>
        /// NONE puts the glow out.
        /// </summary>
        public void ApplyBoost(eBoostType boostType)
        {
            if (m_BoostGlow == null)
            {
                return;
            }

            m_BoostGlow.enabled = boostType != eBoostType.NONE;
            if (m_BoostGlow.enabled)
            {
                m_BoostGlow.material.color = eBoostType.BOOST_TEXT_COLOURS[boostType];
            }
        }
    }
}
