using TelraTia.AgeGates;
using TelraTia.Logging;
using TelraTia.StateManagement;
using TelraTia.TitleScreen.Buttons;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using PocketPonies.Utilities;
using TelraTia.BackButtons;
using PocketPonies.ClientConfig;
using PocketPonies.Living;
using TelraTia.UnityUtilities;
using TelraTia.Tween;
using TelraTia.Tween.Tweener;
using TelraTia.TwoScreenHUD;
using TelraTia.ScreenTransitions;
using TelraTia.TimeUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Upsell banner view.
/// </summary>
public class UpsellBannerView : View
{
    /// <summary>
    /// Parameter key read in OnViewLoaded; its value must be a boxed
    /// BannerUpsellVisuals.eBannerType or the cast throws.
    /// </summary>
    public const string BANNER_TYPE = "BANNER_TYPE";
    private const float CLOSE_TIMER = 0.5f;

    /// <summary>
    /// Visual component Representing the banner.
    /// </summary>
    [SerializeField]
    private BannerUpsellVisuals m_UpsellVisuals;

    /// <summary>
    /// Pack to buy.
    /// </summary>
    [SerializeField]
    private BitsAndGemsStorePack m_BuyButton;

    /// <summary>
    /// Button to close the view.
    /// </summary>
    [SerializeField]
    private UIButton m_NoThanksButton;

    /// <summary>
    /// Timer to delay the close of the view after interacting with the buy button.
    /// </summary>
    private Timer m_CloseTimer;

    /// <summary>
    /// The purchased store product to be provided to the MAP view for DialogPrompt display.
    /// </summary>
    private StoreProduct m_PackPurchased = null;

    /// <summary>
    /// The banner type being shown currently.
    /// </summary>
    private BannerUpsellVisuals.eBannerType m_BannerType = BannerUpsellVisuals.eBannerType.ONE_TIME_OFFER;

    /// <summary>
    /// Unity callback when the object is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears both purchase callbacks so the pack button cannot call back into this destroyed
        // view.
        m_BuyButton.OnPurchase = null;
        m_BuyButton.OnPurchaseSequenceDone = null;
    }

    /// <summary>
    /// Update related to the timer.
    /// </summary>
	private void Update()
    {
        if (m_CloseTimer != null)
        {
            m_CloseTimer.Update();
        }
    }

    /// <summary>
    /// Called when the view loads.
    /// </summary>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        // Reset on every load so a reused view does not keep the previous banner type when no
        // BANNER_TYPE parameter is passed.
        m_BannerType = BannerUpsellVisuals.eBannerType.ONE_TIME_OFFER;

        if (parameters != null && parameters.ContainsKey(BANNER_TYPE))
        {
            m_BannerType = (BannerUpsellVisuals.eBannerType)parameters[BANNER_TYPE];
        }

        Singleton<UpsellUtilities>.Instance.RestartBannerTimer();

        switch (m_BannerType)
        {
            case BannerUpsellVisuals.eBannerType.ONE_TIME_OFFER:
                // Only the one-time offer clears its relaunch trigger and records when it was last
                // viewed; other banner types change no saved state here.
                SaveManager.Instance.TriggerOneTimeUpsellOnRelaunch = false;
                SaveManager.Instance.SaveOneTimeLastView(TimeUtilities.CurrentTime);
                break;
        }

        // These handlers are added on every load; CloseView removes only the no-thanks handler, so
        // repeated loads without destroy stack the purchase-done handler.
        m_BuyButton.OnPurchaseSequenceDone += TriggerMapAction;
        m_NoThanksButton.ButtonFiredResponse += CloseView;

        m_UpsellVisuals.Initialize(m_BannerType, CloseView);
        // Subscribed here and removed in OnViewClosed; a load without a matching close leaves two
        // subscriptions and PurchasedPack runs twice per purchase.
        SingletonComponent<Store>.Instance.PurchaseSucceeded += PurchasedPack;
        m_BuyButton.SetCurrentLimitedTimeOffer();
    }

    /// <summary>
    /// Gain focus callback.
    /// </summary>
    protected override void OnFocusGain()
    {
        base.OnFocusGain();

        // On focus gain after an AgeGate purchase, trigger the confirmation popup through flow.
        if (FlowManager.Instance.LastActiveViewKey == "DIALOG_PROMPT" && m_PackPurchased != null)
        {
            // A cached purchase plus returning from the dialog prompt means the age gate passed,
            // so the pack purchase is replayed and the cache cleared so it runs once.
            m_BuyButton.PurchasePack();
            m_PackPurchased = null;
        }
        else if (m_Parameters.ContainsKey("RESULT") && (AgeGate.eResult)m_Parameters["RESULT"] == AgeGate.eResult.FAILED)
        {
            // A failed age gate closes the banner instead of returning to it.
            FlowManager.Instance.TriggerAction("CLOSE", null);
        }
    }

    /// <summary>
    /// Start the closing sequence of the view.
    /// </summary>
    protected override void StartClosingSequence()
    {
        // The base closing sequence runs only after the screen wipe has hidden.
        SingletonComponent<SceneTransitionManager>.Instance.ScreenWipeHide(base.StartClosingSequence);
    }

    /// <summary>
    /// Start the opening sequence of the view.
    /// </summary>
    protected override void StartOpeningSequence()
    {
        SingletonComponent<BottomHUDController>.Instance.Hide(true);
        // The back button in the top HUD fires GO_TO_MAP, the same action CloseView uses.
        SingletonComponent<TopHUDController>.Instance.Show(true, TopHUDBackButton.eState.Back, "GO_TO_MAP");
        SingletonComponent<TopHUDController>.Instance.ToggleTallyButtons(false);
        SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartOpeningSequence, false);
    }

    /// <summary>
    /// Called when the view is closed.
    /// </summary>
    protected override void OnViewClosed()
    {
        base.OnViewClosed();
        SingletonComponent<Store>.Instance.PurchaseSucceeded -= PurchasedPack;
    }

    /// <summary>
    /// When a pack is purchased and confirmed, if it the LTO we need to trigger the LTO transition.
    /// Cache the pack to display the UI in MAP view after the purchase.
    /// </summary>
    /// <param name="product"></param>
    private void PurchasedPack(StoreProduct product)
    {
        // Cached so OnFocusGain can detect a return from the age-gate prompt; any store purchase
        // while subscribed sets it, not only this banner's pack.
        m_PackPurchased = product;

        if (m_BannerType == BannerUpsellVisuals.eBannerType.LIMITED_TIME_OFFER)
        {
            // Only a limited-time banner reports the purchase to the offer manager.
            Singleton<LimitedTimeOfferManager>.Instance.OnLimitedTimeOfferPurchase();
        }
    }

    /// <summary>
    /// Triggers the map event after the purchase.
    /// </summary>
    private void TriggerMapAction()
    {
        // delay the close to let people see the finish of the purchase.
        m_CloseTimer = new Timer(CLOSE_TIMER, false);
        // With CLOSE_TIMER at 0.5, the view leaves half a second after the purchase sequence ends,
        // driven by Update.
        m_CloseTimer.m_OnDone = CloseView;
        m_CloseTimer.Start();
    }

    /// <summary>
    /// Closes the view.
    /// </summary>
    private void CloseView()
    {
        // Unsubscribed before leaving so a second tap cannot fire GO_TO_MAP twice.
        m_NoThanksButton.ButtonFiredResponse -= CloseView;
        FlowManager.Instance.TriggerAction("GO_TO_MAP", null);
    }
}
