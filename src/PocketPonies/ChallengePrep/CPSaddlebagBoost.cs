/*
 * Extends the saddlebag boost for Challenge Prep with a banner, a special info button and an
 * optional purchase pack. Initialize must run before the pack is used: it sets up the banner,
 * finds the pack, drops it during the boost FTUX and subscribes the info button. GetAmount reports
 * owned boosts minus the copies of this key already placed in ChallengePrepSelectedBoosts.
 * UpdateVisuals uses that amount to show the pack and to disable the banner when it is zero or
 * less.
 */
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.ChallengePrep.FTUX;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// Specialization of SaddlebagBoost for use in ChallengePrep, this logic
    /// has no other use in the Overworld, so that why it was created as a subclass
    /// </summary>
    public class CPSaddlebagBoost : SaddlebagBoost
    {
        [SerializeField] private BoostBanner m_Banner = null;

        [SerializeField] private SpecialInfoButton m_SpecialButton = null;

        [Header("Current Selection")]
        [SerializeField] private ChallengePrepSelectedBoosts m_SelectedBoosts = null;

        /// <summary>
        /// Null until Initialize finds a pack, and set back to null during the FTUX, so every use
        /// checks it first.
        /// </summary>
        private BoostCPPack m_Pack = null;

        public UIButton SpecialButton { get { return m_SpecialButton; } }

        /// <summary>
        /// Whether the Purchase button is being shown. Only works when called after Initialize 
        /// </summary>
        public bool IsShowingPurchaseButton { get { return m_Pack != null ? m_Pack.IsShowingPurchaseButton : false; } }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_SpecialButton.ButtonFiredResponse -= OnSpecialInfoButtonFired;
        }

        /// <summary>
        /// Initialize this component
        /// </summary>
        /// <param name="sharedMaterials"></param>
        public void Initialize(Dictionary<Material, Material> sharedMaterials)
        {
            // m_Key is cast to eBoostType to choose the banner's type.
            m_Banner.Initialize((eBoostType)m_Key, sharedMaterials);
            RefreshCount(false);

            // The search includes inactive children, so a pack that starts hidden is still found.
            m_Pack = GetComponentInChildren<BoostCPPack>(true);

            // Hide purchase button if on FTUX
            if (m_Pack != null)
            {
                // During the boost FTUX the pack is hidden and dropped, so no purchase UI appears
                // and IsShowingPurchaseButton reads false.
                if (SaveManager.Instance.ChallengePrepBoostFTUX)
                {
                    m_Pack.gameObject.SetActive(false);
                    m_Pack = null;
                }
                else
                {
                    // The pack is told whether the count is already empty; counter text is then
                    // shown only if no purchase button is showing.
                    m_Pack.Initialize(this, CurrentBoostAmount <= 0);
                    EnableCounterText();
                }
            }

            // Removing the handler before adding it keeps a repeated Initialize from subscribing
            // it twice.
            m_SpecialButton.ButtonFiredResponse -= OnSpecialInfoButtonFired;
            m_SpecialButton.ButtonFiredResponse += OnSpecialInfoButtonFired;
        }

        /// <summary>
        /// Refreshes the boost box, This is used since we want
        /// to lock certain shelves items and then update them
        /// </summary>
        public void OnPurchaseRefresh()
        {
            if (m_Pack != null)
            {
                m_Pack.OnPurchaseRefresh();
            }
        }

        public override int GetAmount()
        {
            // If FTUX return 1 for FTUX hidden boost, 0 for everything else
            if (SaveManager.Instance.ChallengePrepBoostFTUX)
            {
                // During the FTUX only the FTUX boost type reports 1, and every other key reports
                // 0.
                return m_Key.CompareTo(BoostSelectionPrompt.FTUX_BOOST_TYPE) == 0 ? 1 : 0; 
            }

            // Slots already holding this key are subtracted, and empty or null slot strings are
            // skipped. Example: 4 owned with this key in two slots gives 2.
            return base.GetAmount() -
                 m_SelectedBoosts.SelectedBoosts.FindAll((string x) => { return !string.IsNullOrEmpty(x) && x.CompareTo(m_Key) == 0; }).Count;
        }

        /// <summary>
        /// If the user has not boosts for this item, it shows a message
        /// that a purchase is allowed
        /// </summary>
        protected override void UpdateVisuals()
        {
            if (m_Pack != null)
            {
                // The pack shows when the count is 0 or less, and it is handed EnableCounterText
                // as its callback.
                m_Pack.Show(CurrentBoostAmount <= 0, EnableCounterText);
            }

            base.UpdateVisuals();

            m_Banner.DisabledBanner(CurrentBoostAmount <= 0);
        }

        /// <summary>
        /// Triggers the status of the logic to show the info popup when pressing the special button
        /// </summary>
        private void OnSpecialInfoButtonFired()
        {
            Dictionary<string, object> context = new Dictionary<string, object>();
            context.Add("BoostType", Key);
            FlowManager.Instance.TriggerAction(DisplayPonyPrep.ACTION_SPECIAL_INFO_POPUP, context, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        /// <summary>
        /// This is called after a number is shown on the purchase button, which
        /// mean the counter can be displayed safely
        /// </summary>
        private void EnableCounterText()
        {
            // Reached only where m_Pack is set; the counter shows while the pack is not showing
            // its purchase button.
            EnableCounterText(!m_Pack.IsShowingPurchaseButton);
        }
    }
}
