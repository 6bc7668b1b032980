using TelraTia.Extensions;
using TelraTia.Voiceovers;
using PocketPonies;
using PocketPonies.MysteryBoxes;
using PocketPonies.QuestSystem;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen that lists the player's dioramas and runs mystery box pony reveals. The flag
/// m_IsGoingToMysteryBox, set on load, decides whether the open and focus steps run the normal
/// screen or hand control to the mystery box flow.
/// </summary>
public class SaddlebagPoniesTabView : SaddlebagTabView {
    // Constants.
    public const float DIORAMA_PONY_REVEAL_RIPPLE_HINT_DELAY = 8.0f;

    public const string DIORAMA_PONY_REVEAL_HINT = "DIORAMA_PONY_REVEAL_HINT";
    public const string GO_TO_PONY_STATS = "GO_TO_PONY_STATS";
    public const string PONY_DIORAMA_INDEX_KEY = "PONY_DIORAMA_INDEX_KEY";
    public const string LAST_VIEWED_PONY_ID_KEY = "LAST_VIEWED_PONY_ID_KEY";
    public const string GO_TO_THEMED_QUESTS_SCREEN = "GO_TO_THEMED_QUESTS_SCREEN";
    public const string OPEN_LEVEL_UP_VIEW = "OPEN_LEVEL_UP_VIEW";
    public const string MYSTERY_BOX_PONY_REVEAL = "MYSTERY_BOX_PONY_REVEAL";
    public const string MYSTERY_BOX_ASSET = "MYSTERY_BOX_ASSET";
    private const string UI_LAYER = "UI";

    private const float REVEAL_NEXT_EVENT_QUEST_DELAY_TIME = 1.0f;

    /// <summary>
    /// Views that return focus after a mystery box pop-up. Coming back from one of these turns the
    /// scroll touch controller on again, since it was turned off on load.
    /// </summary>
    private static readonly HashSet<string> MYSTERYBOX_REVEAL_VIEWS = new HashSet<string>{
        "MYSTERY_BOX_SEQUENCE",
        "MYSTERY_BOX_DUPLICATE_PONY"
    };

    [SerializeField] protected SaddlebagPonyItemManager m_SaddlebagPonyItemManager;
    [SerializeField] protected SaddlebagDioramaController m_SaddlebagDioramaController;
    [SerializeField] protected DioramaPonyRevealContext m_DioramaPonyRevealContext;
    [SerializeField] protected DioramaPonyFTUXContext m_DioramaPonyFTUXContext;
    [Header("FTUX Controller"), SerializeField] private FTUXStatsRedirect m_ExternalFTUXStatsRedirect;
    [SerializeField] private ScrollTouchController m_ScrollTouchController;

    // Rainbow Mode.
    private bool m_RainbowModeEnabled = false;

    // Music
    private AudioClip m_LastMusicPlaying;

    // Times used to trigger messages.
    private Timer m_RevealNextEventQuestDelayTimer;

    // Flags.
    private bool m_ShowRevealFTUX;
    /// <summary>
    /// Set once a mystery box is opened from this screen. A later reveal then uses the reward
    /// set-up path and does not jump to the reward's diorama.
    /// </summary>
    private bool m_WasPurchasedFromDiorama = false;
    private bool m_IsGoingToMysteryBox = false;

    // Mystery Box parameters.
    // this is a global to work around the below information.
    // NOTE: this is working around a bug in our flow contexts.
    // if you use more than one occurance of a context, the second occurance
    // uses the same params as the first occurance.
    private Dictionary<string, object> m_MysteryBoxParameters = new Dictionary<string, object>();

    /// <summary>
    /// The event quest delay timer only counts down here, so it stops while this component is
    /// disabled.
    /// </summary>
    private void Update() {
        if (m_RevealNextEventQuestDelayTimer != null) {
            m_RevealNextEventQuestDelayTimer.Update();
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters) {
        base.OnViewLoaded(parameters);
        m_RainbowModeEnabled = RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA);
        Singleton<PocketPonyProgressionManager>.Instance.UpdatePonyOrderList(m_RainbowModeEnabled);

        // cache the music that is playing at this point.
        m_LastMusicPlaying = AudioManager.Instance.PlayingMusicClip;

        int ponyIndex = 0;
        // Mystery box path. The scroller is left uninitialised here because
        // InitializeMysteryBoxSequence sets it to the reward's diorama.
        if (parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP")) {
            // if we are going to open the mystery box, then the flow state is
            // called by a 'View Finished' event. This, in some cases, moves the
            // parent of the mystery box. Thus, I need to move the mystery box asset
            // back to the UI hiearchy on the widget.
            if (parameters.ContainsKey(MYSTERY_BOX_ASSET)) {
                GameObject assetChest = (GameObject)parameters[MYSTERY_BOX_ASSET];
                if (assetChest != null) {
                    // Only re-layers when needed, since ChangeLayersRecursively walks the whole
                    // hierarchy.
                    if (assetChest.layer != LayerMask.NameToLayer(UI_LAYER)) {
                        assetChest.ChangeLayersRecursively(UI_LAYER);
                    }
                    // Reparenting keeps the chest asset under this view so it is not left under a
                    // parent that the finished flow may move.
                    assetChest.transform.parent = this.transform;
                }
            }

            // If we're about the purchase a mystery box, we don't want to initialize like normal.
            m_ScrollTouchController.gameObject.SetActive(false);
            m_IsGoingToMysteryBox = true;
            InitializeMysteryBoxSequence(parameters);
        } else {
            // Grab the ponies index to show
            if (parameters.ContainsKey(LAST_VIEWED_PONY_ID_KEY)) {
                // A pony id takes priority over a diorama index. With neither key present, the
                // first diorama (index 0) is shown.
                m_SaddlebagPonyItemManager.Initialize((ePocketPonyId)parameters[LAST_VIEWED_PONY_ID_KEY]);
            } else {
                if (parameters.ContainsKey(PONY_DIORAMA_INDEX_KEY)) {
                    ponyIndex = (int)parameters[PONY_DIORAMA_INDEX_KEY];
                }

                m_SaddlebagPonyItemManager.Initialize(ponyIndex, true);
            }

            // Update the stats redirect.
            m_ExternalFTUXStatsRedirect.Initialize(m_SaddlebagDioramaController.CurrentDiorama, parameters);
        }

        Telemetry.Screen_Viewed_Diorama(EnumExtensions.EnumToAssetName(FlowManager.Instance.SaddlebagFromView));
    }

    protected override void StartOpeningSequence() {
        // if we are going to open the mystery box, then the flow state handles
        // transitioning to other flowstates.
        if (m_IsGoingToMysteryBox) {
            base.StartOpeningSequence();
        } else {
            // On the normal path the opening sequence waits until the scene transition has shown
            // the screen. On the mystery box path it starts at once.
            SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartOpeningSequence);
        }
    }

    protected override void OnViewOpened() {
        base.OnViewOpened();
        // if we are going to open the mystery box, our flowstate handles
        // transitioning to other flowstates. We do not want to start
        // an hint to the user about how to tap on a pony.
        if (m_IsGoingToMysteryBox) {
            // Sends the parameters stored by InitializeMysteryBoxSequence, not the current ones,
            // so the pop-up gets this load's own values.
            FlowManager.Instance.TriggerAction(
                "OPEN_MYSTERY_BOX_POP_UP",
                m_MysteryBoxParameters,
                null,
                UnityEngine.SceneManagement.LoadSceneMode.Additive);
        } else {
            ViewOpened();
        }
    }

    public override void CloseView(Dictionary<string, object> parameters) {
        // The voiceover and tap hint can only be running before the last NPC dialog tutorial has
        // been seen, so they are only stopped then.
        if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX) {
            SingletonComponent<VoiceoverManager>.Instance.StopCurrent();
            SingletonComponent<HintManager>.Instance.StopHint(DIORAMA_PONY_REVEAL_HINT);
        }

        base.CloseView(parameters);
    }

    public override void GainFocus(Dictionary<string, object> parameters) {
        base.GainFocus(parameters);
        // MYSTERY_BOX_SEQUENCE is going to a pop up so we re-enable the scroll touch controller.
        // The reason we are checking for LastActiveViewKey is because we need to re-enable the
        // scroll touch controller in the LoseFocus block.
        if (MYSTERYBOX_REVEAL_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey)) {
            m_ScrollTouchController.gameObject.SetActive(true);
        } else if (m_DioramaPonyFTUXContext.SelectedDiorama == null) {
            m_SaddlebagDioramaController.UpdateDioramaVisuals();
        }

        if (parameters.ContainsKey(MYSTERY_BOX_PONY_REVEAL)) {
            // check if we need to do ponies reveals, or just show done with the window.
            SingletonComponent<MysteryBoxRewardManager>.Instance.InitializeRewardReveals();

            // If the Pony was not purchased through this screen, show the poory that we just bought.
            if (m_WasPurchasedFromDiorama == false) {
                // The reward came from somewhere else, so the scroller jumps to its diorama. -1
                // means no diorama is listed for it, and the reveal is skipped with only a visual
                // refresh.
                int dioramaIndex = m_DioramaPonyRevealContext.FindDioramaIndex(
                    SingletonComponent<MysteryBoxRewardManager>.Instance.LastRewardToReveal);

                if (dioramaIndex != -1) {
                    m_SaddlebagPonyItemManager.Initialize(
                        dioramaIndex,
                        true,
                        true);
                    m_DioramaPonyRevealContext.Initialize(OnDioramaPonyRevealDone);
                } else {
                    // This 'else' check is here because we changed how unlocked dioramas are shown.
                    // We now show all new ponies at the end of the diorama ponies. This causes the
                    // big bug where you buy from the dioramas, but nothing changes because we use
                    // this callback incorrectly. This disables the reveal from this screen when
                    // buying ponies from the diorama screen because we don't need it.
                    m_SaddlebagDioramaController.UpdateDioramaVisuals();
                }
            } else {
                // Do normal setup for reveals.
                m_DioramaPonyRevealContext.SetPonyReward(SingletonComponent<MysteryBoxRewardManager>.Instance.CurrentReward);
                m_DioramaPonyRevealContext.CheckForDioramaCompletion(SingletonComponent<MysteryBoxRewardManager>.Instance.CurrentRewardId);
            }

            // Don't allow touches yet
            SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

            // The above call also scrolls, so we want the scroll to happen before this code is called.
            if (!SaveManager.Instance.HasSeenDioramaPonyRevealFTUX) {
                m_SaddlebagDioramaController.EnablePurchaseButtons();
            }

            m_DioramaPonyRevealContext.StartContext();
        } else if ( parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP") ) {
            // Later focus events treat any reveal as one bought from this screen.
            m_WasPurchasedFromDiorama = true;
            // Without a PonyId the flag is still set, but no pop-up opens.
            if (parameters.ContainsKey("PonyId")) {
                InitializeMysteryBoxSequence(parameters);
                FlowManager.Instance.TriggerAction(
                    "OPEN_MYSTERY_BOX_POP_UP",
                    m_MysteryBoxParameters,
                    null,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }
        } else {
            RestartMusic();
        }

        // m_Parameters holds the load parameters, not the ones passed in here.
        if (FlowManager.Instance.LastActiveViewKey == "REVIVE_CONFIRMATION_POPUP" && m_Parameters.ContainsKey("PonyId")) {
            Telemetry.Diorama_Pony_Revived();
            SingletonComponent<TopHUDController>.Instance.ToggleButtons(true);
        }

        m_DioramaPonyRevealContext.OnContextGainFocus(parameters);
        m_DioramaPonyFTUXContext.OnContextGainFocus(parameters);
    }

    public override void LoseFocus(Dictionary<string, object> parameters) {
        // check if we're going to the mystery box window.
        // If we are we need to take a screenshot of the dioramas.
        if (FlowManager.Instance.LastUsedActionKey.CompareTo("GO_TO_DIORAMA_CHEST_POPUP") == 0) {
            // take a screenshot and send it with this action.
            parameters.Add(
                "ScreenshotTransition",
                SingletonComponent<SceneTransitionManager>.Instance.TakeScreenshot(UI_LAYER, true)
            );
        }

        base.LoseFocus(parameters);
    }

    /// <summary>
    /// Runs when a reveal ends. It gives touches back and either waits a set delay and then opens
    /// the event quest screen, or starts the diorama tutorial flow.
    /// </summary>
    public void OnDioramaPonyRevealDone() {
        RestartMusic();

        // Set the FTUX flag here, so it triggers on first successful reveal.
        if (!SaveManager.Instance.HasSeenDioramaPonyRevealFTUX) {
            // Saves the first-reveal flag and remembers that this visit should show the follow-up
            // tutorial panel.
            SaveManager.Instance.HasSeenDioramaPonyRevealFTUX = m_ShowRevealFTUX = true;
        }

        // When a diorama was completed, the visual refresh is skipped.
        if (m_DioramaPonyRevealContext.CompletedDioramaIds.Count == 0) {
            m_SaddlebagDioramaController.UpdateDioramaVisuals();
        }

        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;

        // If the pony that was revealed completes an event quest (and we have a event that has the diorama ftux set)
        // Reset the flag assuring the FTUX shows on going to the diorama screen
        if (ThemedEventManager.IsActive &&
            Singleton<EventQuestManager>.Instance.ActiveQuest != null &&
            Singleton<EventQuestManager>.Instance.ActiveQuest.PonyReward == m_DioramaPonyRevealContext.TargetPony.PonyId) {
            // Waits REVEAL_NEXT_EVENT_QUEST_DELAY_TIME seconds (1) before RevealNextEventQuest.
            // Update drives the timer.
            m_RevealNextEventQuestDelayTimer = new Timer(REVEAL_NEXT_EVENT_QUEST_DELAY_TIME);
            m_RevealNextEventQuestDelayTimer.m_OnDone = RevealNextEventQuest;
            m_RevealNextEventQuestDelayTimer.Start();
            SingletonComponent<TopHUDController>.Instance.RefreshAndroidBackButton();
        } else {
            m_DioramaPonyFTUXContext.Initialize(
                OnDioramaPonyFTUXDone,
                m_DioramaPonyRevealContext.SelectedDiorama,
                m_DioramaPonyRevealContext.TargetPony,
                m_DioramaPonyRevealContext.CompletedDioramas.Count > 0);
            m_DioramaPonyFTUXContext.StartFlow();
        }

        // Cleanup runs last because the branches above still read TargetPony, SelectedDiorama and
        // CompletedDioramas.
        m_DioramaPonyRevealContext.Cleanup();
    }

    public void OnDioramaPonyFTUXDone() {
        m_DioramaPonyFTUXContext.CanStartFlowOnSnap = true;
        SingletonComponent<TopHUDController>.Instance.RefreshAndroidBackButton();
        // The panel only shows after this visit's first reveal and at avatar rank 2 or higher. Its
        // callback plays the ripple hint.
        if (m_ShowRevealFTUX && Singleton<AvatarProgression>.Instance.CurrentRank.RankNumber >= 2) {
            SingletonComponent<VisualFtuxManager>.Instance.Show(
                VisualFtuxPanel.ePanelType.OTHER,
                "FTUX_PONIES_SCREEN_DIORAMAS",
                VisualFtuxManager.ePanelPosition.BOTTOM,
                null,
                null,
                PlayHint,
                GameEvent.OnDioramaPonyRevealFTUX,
                this,
                VisualFtuxPanel.ePanelNarrator.TWILIGHT);
        }
    }

    void OnApplicationPause(bool isPaused) {
        // Leaving or pausing the app marks the reveal tutorial as seen, so it is never offered on
        // a later visit.
        if (!SaveManager.Instance.HasSeenDioramaPonyRevealFTUX) {
            SaveManager.Instance.HasSeenDioramaPonyRevealFTUX = true;
        }
    }

    void OnApplicationQuit() {
        if (!SaveManager.Instance.HasSeenDioramaPonyRevealFTUX) {
            SaveManager.Instance.HasSeenDioramaPonyRevealFTUX = true;
        }
    }

    protected override void ShowHUDs(Dictionary<string, object> parameters) {
        // If we're going to the mystery box from the diorama screen, we always want to show the hud buttons.
        if (parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP")) {
            // Hide(true) is applied to both HUDs on the mystery box path.
            SingletonComponent<TopHUDController>.Instance.Hide(true);
            SingletonComponent<BottomHUDController>.Instance.Hide(true);
        } else {
            base.ShowHUDs(parameters);
        }
    }

    private void PlayHint() {
        SingletonComponent<HintManager>.Instance.PlayRippleHint(
            DIORAMA_PONY_REVEAL_HINT,
            SingletonComponent<TopHUDController>.Instance.BackButtonPosition,
            0,
            DIORAMA_PONY_REVEAL_RIPPLE_HINT_DELAY);
        SingletonComponent<TopHUDController>.Instance.RefreshAndroidBackButton();
    }

    /// <summary>
    /// Sets up the reward and the reveal diorama for a mystery box, and stores the parameters for
    /// the pop-up action that follows.
    /// </summary>
    private void InitializeMysteryBoxSequence(Dictionary<string, object> parameters) {
        // If we have an upsell applied to the store, reset it.
        if (parameters.ContainsKey("PonyId") &&
            Singleton<UpsellUtilities>.Instance.CurrentUpsellPony == (ePocketPonyId)parameters["PonyId"]) {
            Singleton<UpsellUtilities>.Instance.ResetPonyUpsell();
        }

        m_DioramaPonyRevealContext.LastViewKey = FlowManager.Instance.LastActiveViewKey;

        // A saved purchased pony takes priority over the PonyId parameter. If neither is present,
        // null is passed to SetupMysteryBox.
        ePocketPonyId purchasedPony = null;
        if (SaveManager.Instance.PurchasedPony != string.Empty) {
            purchasedPony = (ePocketPonyId)SaveManager.Instance.PurchasedPony;
        } else if (parameters.ContainsKey("PonyId")) {
            purchasedPony = (ePocketPonyId)parameters["PonyId"];
        }

        SingletonComponent<MysteryBoxRewardManager>.Instance.SetupMysteryBox(purchasedPony);

        // Initialize a diorama for the reveal screen.
        int dioramaIndex = m_DioramaPonyRevealContext.FindDioramaIndex(
            SingletonComponent<MysteryBoxRewardManager>.Instance.MysteryBoxPonyData.PonyId);

        m_SaddlebagPonyItemManager.Initialize(
            Mathf.Max(0, dioramaIndex),
            true,
            true);
        m_DioramaPonyRevealContext.Initialize(OnDioramaPonyRevealDone);

        // Set the params.
        m_MysteryBoxParameters = parameters;
    }

    private void RestartMusic() {
        AudioManager.Instance.PlayUIMusic();

        // this really isn't needed since we switch back into UI music but we need to replace them
        // to reset the UI's playback position.
        if (m_LastMusicPlaying != null) {
            // Set back to the clip cached on load so the UI music restarts its playback position.
            // Nothing happens when no music was playing then.
            AudioManager.Instance.SyncMusicTrackToUIMusic(m_LastMusicPlaying, true);
            AudioManager.Instance.SetMusicAsLooping(true);
        }
    }

    private void ViewOpened() {
        m_DioramaPonyFTUXContext.TryStartFaintFtux();
        // If this is the first visit, play the pony tap hint.
        if (!m_Parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP")) {
            if (!SaveManager.Instance.HasSeenDioramaPonyRevealFTUX) {
                PlayHint();
            } else if (m_Parameters.ContainsKey(OPEN_LEVEL_UP_VIEW) && m_Parameters.ContainsKey(LAST_VIEWED_PONY_ID_KEY)) {
                var levelUpParameters = new Dictionary<string, object>();
                levelUpParameters.Add("PonyToLevel", m_Parameters[LAST_VIEWED_PONY_ID_KEY]);
                levelUpParameters.Add("IsPowerupLevel", true);
                FlowManager.Instance.TriggerAction(
                    "GO_TO_LEVEL_UP_CONFIRMATION",
                    levelUpParameters, 
                    null,
                    UnityEngine.SceneManagement.LoadSceneMode.Additive);
            } else {
                m_ExternalFTUXStatsRedirect.TryStart(GameEvent.FTUX_PowerLevelDioramaStatPage, "FTUX_TAP_FOR_DETAILS");
            }
        }
    }

    private void RevealNextEventQuest() {
        var parameters = new Dictionary<string, object>();
        parameters.Add(BACK_ACTION_KEY, "OPEN_SADDLEBAG_PONIES");
        // The quest is read again when the timer fires, not when the reveal ended.
        parameters.Add("PONY_ID_KEY", Singleton<EventQuestManager>.Instance.ActiveQuest.PonyReward);
        parameters.Add("REVEAL_NEXT_QUEST", true);
        FlowManager.Instance.TriggerAction(
            GO_TO_THEMED_QUESTS_SCREEN,
            parameters,
            null,
            UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
}
