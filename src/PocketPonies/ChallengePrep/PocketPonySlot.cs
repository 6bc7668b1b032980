using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// A team slot of challenge prep: it holds a chosen pony under a spotlight, whose colour and
    /// animation tell the boost given to that pony.
    /// </summary>
    public class PocketPonySlot : ChallengePrepItemSlot
    {
        private const string TRIGGER_BOOST_EQUIP = "BoostEquip";
        private const string TRIGGER_BOOST_UNEQUIP = "BoostUnequip";

        [SerializeField] private Renderer m_Spotlight = null;
        [SerializeField] private Animator m_Animator = null;

        public void SetSpotlightColor(Color color)
        {
            if (m_Spotlight != null)
            {
                m_Spotlight.material.color = color;
            }
        }

        public void PlayBoostEquipAnimation()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger(TRIGGER_BOOST_EQUIP);
            }
        }

        public void PlayBoostUnequipAnimation()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger(TRIGGER_BOOST_UNEQUIP);
            }
        }
    }
}
