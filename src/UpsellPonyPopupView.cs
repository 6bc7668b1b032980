/*
 * Shows an upsell popup whose title key depends on which known key appears in the load parameters.
 * It notes whether the view before it was the failed payoff or the overworld, so closing can store
 * a matching back action. Opening shows the top HUD with a back button tied to CLOSE, then shows
 * the screen. A resumed popup goes straight to the base opening; otherwise the opening animation
 * plays first. Closing picks its transition from the last action: none for the saddlebag action, a
 * wipe for CLOSE, and a circle transition for anything else. Regaining focus with both mystery box
 * parameters starts the mystery box sequence.
 */
using PocketPonies.Utilities;
using System.Collections.Generic;

public class UpsellPonyPopupView : View
{
    public const string PONY_UPSELL_KEY = "PONY_UPSELL";
    public const string SLOT_RECOMMENDATION_UPSELL_KEY = "SLOT_RECOMMENDATION_UPSELL";

    [UnityEngine.SerializeField]
    private UpsellPonyPopup m_Popup;

    [UnityEngine.SerializeField]
    private UpsellPonyPopupOpening m_OpeningAnimation;

    /// <summary>
    /// Maps a load parameter key to the localization key for the popup title.
    /// </summary>
    private readonly Dictionary<string, string> POPUP_TITLE_LOCALIZED_KEYS = new Dictionary<string, string>()
    {
        { PONY_UPSELL_KEY, "UPSELL_ENHANCE_YOUR_COLLECTION" },
        { SLOT_RECOMMENDATION_UPSELL_KEY, "UPSELL_HAVING_TROUBLE" }
    };

    public const string GO_TO_FAIL_PAYOFF = "GO_TO_FAILED_PAYOFF_UPSELL";
    public const string GO_TO_OVERWORLD = "GO_TO_OVERWORLD_UPSELL";
    public const string PARAM_RESUME = "SKIP";

    private bool m_PreviousViewWasFailPayoff;
    private bool m_PreviousViewWasOverworld;

    private bool m_IsResuming;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        string localizedKeyForPopupTitle = string.Empty;
        // If no key matches, the title key stays empty. If both match, whichever comes last in the
        // dictionary's enumeration wins.
        foreach (string key in parameters.Keys)
        {
            if (POPUP_TITLE_LOCALIZED_KEYS.ContainsKey(key))
            {
                localizedKeyForPopupTitle = POPUP_TITLE_LOCALIZED_KEYS[key];
            }
        }

        m_Popup.Initialize(localizedKeyForPopupTitle, Singleton<UpsellUtilities>.Instance.CanShowGrindDiscount);
        m_OpeningAnimation.Initialize();

        // Recorded at load time and read again in StartClosingSequence.
        m_PreviousViewWasFailPayoff = FlowManager.Instance.LastActiveViewKey == "FAILED_PAYOFF";
        m_PreviousViewWasOverworld = FlowManager.Instance.LastActiveViewKey == "OVERWORLD";

        // When resuming, the opening animation starts here with no completion, and
        // StartOpeningSequence runs the base sequence once the screen shows, so each runs once.
        m_IsResuming = parameters.ContainsKey(PARAM_RESUME);
        if (m_IsResuming)
        {
            m_OpeningAnimation.StartAnimation(null);
        }
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        // Both keys are needed. The pony upsell is reset, and then only PonyId is passed on to the
        // mystery box sequence.
        if (parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP") && parameters.ContainsKey("PonyId"))
        {
            Singleton<UpsellUtilities>.Instance.ResetPonyUpsell();
            Dictionary<string, object> mysteryBoxParameters = new Dictionary<string, object>();
            mysteryBoxParameters.Add("PonyId", parameters["PonyId"]);
            FlowConstants.TriggerMysteryBoxSequence(mysteryBoxParameters);
        }
    }

    protected override void StartOpeningSequence()
    {
        SingletonComponent<TopHUDController>.Instance.Show(true,
                                                           TopHUDBackButton.eState.Back,
                                                           "CLOSE",
                                                           (t_IsHidden) => RefreshDepth(t_IsHidden));

        if (m_IsResuming)
        {
            SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(() => base.StartOpeningSequence(), false);
        }
        else
        {
            SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(() => StartOpeningAnimation(), false);
        }
    }

    protected override void StartClosingSequence()
    {
        // The saddlebag action closes with no screen transition.
        if (string.Compare(FlowManager.Instance.LastUsedActionKey, "OPEN_SADDLEBAG_PONIES") == 0)
        {
            base.StartClosingSequence();
        }
        else if (string.Compare(FlowManager.Instance.LastUsedActionKey, "CLOSE") == 0)
        {
            SingletonComponent<SceneTransitionManager>.Instance.ScreenWipeHide(() => base.StartClosingSequence());
        }
        else
        {
            // The failed payoff check comes first. If the previous view was neither,
            // SavedBackAction is left unchanged.
            if (m_PreviousViewWasFailPayoff)
            {
                FlowManager.Instance.SavedBackAction = GO_TO_FAIL_PAYOFF;
            }
            else if (m_PreviousViewWasOverworld)
            {
                FlowManager.Instance.SavedBackAction = GO_TO_OVERWORLD;
            }

            // Any other action closes behind the circle transition, after the back action has been
            // stored.
            SingletonComponent<SceneTransitionManager>.Instance.CircleTransitionHideScreen(() => base.StartClosingSequence());
        }
    }

    private void StartOpeningAnimation()
    {
        m_OpeningAnimation.StartAnimation(() =>
        {
            base.StartOpeningSequence();
        });
    }

    /// <summary>
    /// Matches the callback that TopHUDController.Show expects and refreshes the top HUD depth.
    /// </summary>
    private void RefreshDepth(bool t_IsHidden)
    {
        SingletonComponent<TopHUDController>.Instance.RefreshDepth();
    }
}
