using System.Collections.Generic;
using System.Linq;
using PocketPonies.Upsell;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The offer of boosts on the prep's boost panel: it shows with the panel while the player has no
    /// boost of any kind, and its button opens the boost upsell popup.
    /// </summary>
    public class ChallengePrepBoostUpsell : MonoBehaviour
    {
        [SerializeField] private UIButton m_Button = null;

        private bool m_IsShown;

        private static bool HasBoosts
        {
            get { return BoostCurrencyManager.CURRENCY_DICTIONARY.Keys.Any(boost => BoostCurrencyManager.GetFundsAmount(boost) > 0); }
        }

        public void Initialize()
        {
            m_Button.ButtonFiredResponse -= OnButtonFired;
            m_Button.ButtonFiredResponse += OnButtonFired;
            Hide();
        }

        public void Show()
        {
            m_IsShown = true;
            gameObject.SetActive(!HasBoosts);
        }

        public void Hide()
        {
            m_IsShown = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Back from a detour (the upsell popup, a purchase), the offer goes once the player has boosts.
        /// </summary>
        public void Refresh(Dictionary<string, object> parameters)
        {
            if (m_IsShown)
            {
                Show();
            }
        }

        private void OnButtonFired()
        {
            FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.BOOST_UPSELL);
        }
    }
}
