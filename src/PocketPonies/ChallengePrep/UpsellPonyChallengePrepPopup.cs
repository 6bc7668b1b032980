using PocketPonies.Challenge;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The pony upsell offered in the challenge prep for a slot left empty: the pony on offer, with
    /// its discount while it runs. Later declines it; the arrow points at the empty slot while the
    /// offer slides in over the team bar.
    /// </summary>
    public class UpsellPonyChallengePrepPopup : UpsellPonyPopup
    {
        private const string INTRO_TRIGGER = "Intro";

        [SerializeField] private UIButton m_LaterButton = null;
        [SerializeField] private GameObject m_Arrow = null;
        [SerializeField] private GameObject m_TeamBar = null;
        [SerializeField] private int m_OverUpsellLayer = 0;
        [SerializeField] private Animator m_Animator = null;

        private int m_TeamBarLayer;

        public UIButton LaterButton { get { return m_LaterButton; } }

        /// <summary>
        /// The offer is the same whatever the challenge; its kind is told to the voice-overs.
        /// </summary>
        public void Initialize(string localizedKey, bool isDiscountUpsell, ChallengeDefinition challengeDefinition)
        {
            Initialize(localizedKey, isDiscountUpsell);
            UpsellUtilities.UpsellType = (isDiscountUpsell ? eUpsellType.DISCOUNT : eUpsellType.BUY_NOW).ToString();
            GameEvents.Fire(GameEvent.OnChallengePrepUpsell, this);
        }

        /// <summary>
        /// The offer comes in: the team bar goes to the layer drawn over it so the empty slot shows, the
        /// arrow points there.
        /// </summary>
        public void PlayIntroAnimation()
        {
            m_TeamBarLayer = m_TeamBar.layer;
            m_TeamBar.ChangeLayersRecursively(m_OverUpsellLayer);
            m_Arrow.SetActive(true);
            m_Animator.SetTrigger(INTRO_TRIGGER);
        }

        public void ResetBarLayer()
        {
            m_TeamBar.ChangeLayersRecursively(m_TeamBarLayer);
        }

        public void HideArrow()
        {
            m_Arrow.SetActive(false);
        }
    }
}
