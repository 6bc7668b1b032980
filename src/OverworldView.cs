/*
 * Drives one overworld location scene through the view lifecycle of its SavedView base. Loading
 * picks the location and the pony's position, using a door that leads back to the previous
 * location when one applies, and then builds the parameters for the OverworldFlowContext that runs
 * the scene's states. Opening, focus and closing choose a door, circle, wipe or screenshot-fade
 * transition from the last flow action and the last active view. Pending payoffs hold back the
 * overworld flow until the character dialog, rank-up and mystery-box steps are done. An inactivity
 * timer, restarted whenever the pony stops moving, plays a tap hint toward the next entity, and
 * navigation hint icons carry two one-time FTUX circle hints for the Discord event.
 */
using TelraTia;
using TelraTia.Extensions;
using TelraTia.Logging;
using TelraTia.Managers;
using TelraTia.MoreApps;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Discord;
using PocketPonies.Discord.Payoff;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.Overworld;
using PocketPonies.QuestSystem;
using PocketPonies.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OverworldView : SavedView
{
    /// <summary>
    /// Action key that reloads this view; StartOpeningSequence and StartClosingSequence treat it as
    /// a door transition.
    /// </summary>
    public const string FLOW_ACTION_RELOAD = "RELOAD";

    private const string FLOW_ACTION_GO_TO_SADDLEBAG = "GO_TO_SADDLEBAG";
    private const string FLOW_ACTION_GO_TO_RANK_UP_PAYOFF = "GO_TO_RANK_UP_PAYOFF";

    private const float FADE_TIME = 0.15f;
    private const float RELOAD_FADE_TIME = 1f;
    public const float DEFAULT_HINT_INACTIVITY_TIME = 15f;

    public const string INACTIVITY_HINT_TIME_CONFIG_KEY = "Overworld_InactivityHintTime";
    private const string HINT_ID = "OVERWORLD_HINT";

    private const string DISCORD_NAV_FTUX_HINT = "DISCORD_NAV_FTUX_HINT";
    private const string NAV_FTUX_LOC_KEY = "DISCORD_FTUX_OVERWORLD_HINT";
    private const float HINT_RADIUS = 110;

    private const string DISCORD_REPLAY_FTUX_HINT = "DISCORD_REPLAY_FTUX_HINT";
    private const string REPLAY_FTUX_LOC_KEY = "DISCORD_FTUX_TRY_AGAIN";

    /// <summary>
    /// Action keys whose closing uses a circle transition and stops the music, checked in
    /// StartClosingSequence.
    /// </summary>
    private readonly List<string> CIRCLE_TRANSITION_CLOSE_KEYS = new List<string>() { "GO_TO_MAP" };
    /// <summary>
    /// Action keys whose focus loss plays a screen wipe before the base sequence, checked in
    /// StartFocusLosingSequence.
    /// </summary>
    private readonly List<string> SCREEN_WIPE_CLOSE_KEYS = new List<string>() { "GO_TO_PONY_UPSELL", "GO_TO_BANNER_UPSELL" };

    /// <summary>
    /// Layers captured for the SCREENSHOT_START image saved when leaving for a character dialog.
    /// </summary>
    private readonly List<string> CLEAN_SCREENSHOT_LAYERS = new List<string> { "Default", "IgnoreScreenshotLayer" };
    private readonly Vector3 IPHONEX_MORE_APPS_SCALE = new Vector3(0.6f, 0.6f, 1f);

    #region Inspector

    [SerializeField]
    private Location m_Location;

    [SerializeField]
    private PlayableCharacterController m_Player;

    [SerializeField]
    private Transform m_WalkingAlignmentTransform;

    [SerializeField]
    private QuestItemUI m_QuestUI;

    [SerializeField]
    private OverworldCameraController m_CameraController;

    [Header("Hints")]
    [SerializeField]
    private Transform m_HintLeftAnchor;

    [SerializeField]
    private Transform m_HintRightAnchor;

    private HintIcon m_ReplayHint;

    #endregion

    /// <summary>
    /// NPC the pending payoff dialog is with; NONE means there is no dialog to open.
    /// </summary>
    private eOverworldNPCId m_PayoffDialogTarget = eOverworldNPCId.NONE;

    /// <summary>
    /// Its start time is read from configuration in OnViewLoaded, and only when the FTUX state is
    /// not initialized. Update advances it each frame, and when it finishes it calls
    /// PlayInactivityHint.
    /// </summary>
    private Timer m_InactivityTimer = new Timer(0);

    private StoppableCoroutine m_CharacterFadeOutCoroutine;

    /// <summary>
    /// Door the pony enters through after an explicit location change; null when the pony is placed
    /// at its saved position.
    /// </summary>
    private DoorEntityData m_InitialDoorData;

    private NavigationHintIconController m_NavigationHintController;
    public NavigationHintIconController NavigationHintController { get { return m_NavigationHintController; } }

    /// <summary>
    /// Passed to the flow context as IS_FROM_ROOM and recomputed on every InitializeLocation call.
    /// </summary>
    private bool m_IsFromRoom = false;
    /// <summary>
    /// True while payoff steps are still pending; HasPayoff refreshes it and ShowUI and GainFocus
    /// check it.
    /// </summary>
    private bool m_IsInPayoff = false;

    /// <summary>
    /// Seconds the start screenshot takes to fade out over the freshly opened overworld.
    /// </summary>
    private float m_ScreenshotFadeTime = RELOAD_FADE_TIME;

    #region SavedView

    protected override void Start()
    {
        base.Start();
        // Lets the scene run without the usual flow setup: it prewarms the location manager and,
        // when there is no FlowManager, loads the view itself.
        StandaloneScene();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The camera is reset and frozen only when the view that follows is not another overworld
        // and the last action was not GO_TO_MAP, so moving to the map keeps the camera where it
        // is.
        if (!(FlowManager.Instance.CurrentView is OverworldView) && FlowManager.Instance.LastUsedActionKey.CompareTo(FlowConstants.FLOW_ACTION_GO_TO_MAP) != 0)
        {
            m_CameraController.ResetCameraPosition();
            m_CameraController.ShouldUpdate = false;
        }

        // Stops a fade still running so it does not call back into a destroyed view.
        if (m_CharacterFadeOutCoroutine != null)
        {
            m_CharacterFadeOutCoroutine.Stop();
            m_CharacterFadeOutCoroutine = null;
        }

        if (m_Player != null)
        {
            // Removes the handlers that OnViewLoaded adds, so the player no longer calls this
            // view.
            m_Player.OnPonyMoved -= StopInactivityTimer;
            m_Player.OnPonyMoveEnd -= RestartInactivityTimer;
        }
    }

    protected void Update()
    {
        if (m_InactivityTimer != null)
        {
            // The timer only counts time through this per-frame call.
            m_InactivityTimer.Update();
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // The main menu's Play (GO_TO_CHARACTER_CONFIRMATION) lands here with the chosen character:
        // it becomes the player's (saved).
        if (m_Parameters.ContainsKey("CHARACTER_SELECTED_KEY"))
        {
            AvatarProgression.Instance.PlayerId = (string)m_Parameters["CHARACTER_SELECTED_KEY"];
        }

        // Only directly to the map view is considered to be "RELOAD" otherwise we should remove this parameter, so that
        // whenever the user comes back to the map it's not ignored accidentally
        if (FlowManager.Instance.LastUsedActionKey.CompareTo(FLOW_ACTION_RELOAD) != 0 && FlowManager.Instance.LastActiveViewKey.CompareTo(MapView.NAME) != 0)
        {
            // Keeps an explicit location only for a RELOAD or an arrival from the map; otherwise
            // InitializeLocation falls back to the saved location.
            m_Parameters.Remove(FlowConstants.PARAMETER_LOCATION_ID);
        }

        CameraUtilities.ResetCamera();

        // The callback is set before InitializeLocation so any timer start that follows already
        // points at PlayInactivityHint.
        m_InactivityTimer.m_OnDone = new Timer.OnDone(PlayInactivityHint);
        InitializeLocation(m_Parameters);

        if (PayoffWrapper.Instance.HasPayoff)
        {
            // A payoff with no dialog NPC marks its dialog as seen, so HasPayoff goes straight to
            // the rank-up step.
            m_PayoffDialogTarget = PayoffWrapper.Instance.NPCId;
            if (m_PayoffDialogTarget == eOverworldNPCId.NONE)
            {
                PayoffWrapper.Instance.HasSeenDialog = true;
            }
            m_IsInPayoff = PayoffWrapper.Instance.HasPayoff;
        }

        m_NavigationHintController = GetComponentInChildren<NavigationHintIconController>();

        m_Player.Initialize(AvatarProgression.Instance.PlayerId, AvatarProgression.Instance.IsFacingLeft, m_Location, EntityData.eEntityLifetime.ALL);

        m_QuestUI.Initialize();

        if (!SaveManager.Instance.TwilightSparklePostChallengeFTUX)
        {
            m_NavigationHintController.SetIcons(m_Location);
            // The replay follow hint is set for a grinding FTUX count of 2 or more, except 6. It
            // has to run before CreateFlowContextParameters, which passes m_ReplayHint on.
            if (SaveManager.Instance.GrindingFTUXCount != 6 &&
                SaveManager.Instance.GrindingFTUXCount >= 2)
            {
                m_NavigationHintController.SetReplayFollowHint(m_Location, ref m_ReplayHint);
            }
        }

        // Needs InitializeLocation and the hint setup above to have run, because the parameters
        // carry m_IsFromRoom and m_ReplayHint.
        m_OverworldFlowContext.Initialize(CreateFlowContextParameters());

        // If we are NOT in the FTUX we play the states automatically
        if (!m_OverworldFlowContext.IsStateInitialized(eOverworldFlowStateId.FTUX))
        {
            // Outside the FTUX the timer uses the configured time, 15 seconds by default, and
            // starts at once. Moving the pony stops the timer and its hint, and stopping the pony
            // restarts both.
            m_InactivityTimer.StartTime = ConfigurationManager.Instance.GetFloatValue(INACTIVITY_HINT_TIME_CONFIG_KEY, DEFAULT_HINT_INACTIVITY_TIME);
            OnIntroComplete();

            m_Player.OnPonyMoved += StopInactivityTimer;
            m_Player.OnPonyMoveEnd += RestartInactivityTimer;

            if (FlowManager.Instance.LastActiveViewKey == FlowConstants.VIEW_CHARACTER_DIALOG)
            {
                HideUI();
            }
        }

        UpsellUtilities.HasPlayedVoInSaddlebag = false;

        SingletonComponent<HiddenItemManager>.Instance.RefreshOpenHiddenItems((eLocationId)m_Location.LocationData.LocationId); // We need to restore the hidden hint arrows  for the hidden items that are active.

        // Icons stay hidden during the opening animations; GainFocus or the flow later shows or
        // pops them in.
        m_NavigationHintController.HideIcons(); // Hide the hint icons during the animations.
        m_NavigationHintController.FadeAllIcons(0f, 0f, null); // This will ensure all the hints are hidden after load, because now hint icons implement IObjectPool<HintIcon>

        SingletonComponent<TopHUDController>.Instance.ToggleQuestNotification(QuestManager.Instance.HasRedeemableQuests || EventQuestManager.Instance.HasRedeemableQuests);

        // Activate things in this scene
        if (m_Location.LocationInfo.BackgroundController != null)
        {
            m_Location.LocationInfo.BackgroundController.Initialize();
        }

    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        ShowMoreApps();

        // When payoffs are pending, HasPayoff has already sent the player to the dialog or
        // rank-up, and the wrap-up waits until focus returns.
        if (!HasPayoff())
        {
            OnViewOpenedPayoffWrapUp();
        }

        // Activate things in this scene
        if (m_Location.LocationInfo.BackgroundController != null)
        {
            m_Location.LocationInfo.BackgroundController.StartPlaying();
        }
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        ShowMoreApps();

        // If we still have payoffs to handle, we don't resume the overworld flow
        if (m_IsInPayoff)
        {
            if (!HasPayoff())
            {
                OnViewOpenedPayoffWrapUp();
            }
        }
        else
        {
            RestartInactivityTimer();

            m_NavigationHintController.ShowIcons(); // Show the hint icons during the animations.
            m_OverworldFlowContext.GainFocus(parameters);
        }

        TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);
    }

    public override void LoseFocus(Dictionary<string, object> parameters)
    {
        StopInactivityTimer();

        // take the screenshot before everything is turned off
        parameters.Add("ScreenshotTransition", SceneTransitionManager.Instance.TakeScreenshot("Default", true));

        m_NavigationHintController.HideIcons(); // Hide the hint icons during the animations.
        // Stores where the pony stands in this location so it can be placed there on return.
        m_Player.SaveCharacterProgression((eLocationId)m_Location.LocationData.LocationId);
        m_OverworldFlowContext.LoseFocus(parameters);

        base.LoseFocus(parameters);
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
        m_Player.SaveCharacterProgression((eLocationId)m_Location.LocationData.LocationId);

        // Before a character dialog, two screenshots are saved. SCREENSHOT_END covers the full
        // default layer, and SCREENSHOT_START holds only the clean layers, which
        // StartOpeningSequence fades out when the player comes back.
        if (FlowManager.Instance.LastUsedActionKey == FlowConstants.FLOW_ACTION_GO_TO_CHARACTER_DIALOG)
        {
            FlowManager.Instance.SaveScreenshot("SCREENSHOT_END", SceneTransitionManager.Instance.TakeScreenshot("Default", true), SceneTransitionManager.Instance.ReleaseScreenShot);
            FlowManager.Instance.SaveScreenshot("SCREENSHOT_START", SceneTransitionManager.Instance.TakeScreenshot(CLEAN_SCREENSHOT_LAYERS, false), SceneTransitionManager.Instance.ReleaseScreenShot);
        }

        parameters.Add("IS_QUEST_NOTIFICATION_ACTIVE", TopHUDController.Instance.IsQuestNotificationShown);
        FlowManager.Instance.ReturningFromCharacterDialog = false;

        // A RELOAD closes through the door the action names, not the one this view was entered by.
        if (parameters.ContainsKey(FlowConstants.PARAMETER_DOOR_DATA))
        {
            // Copied into m_Parameters so that the RELOAD branch of StartClosingSequence plays the
            // exit through this door.
            m_Parameters[FlowConstants.PARAMETER_DOOR_DATA] = parameters[FlowConstants.PARAMETER_DOOR_DATA];
        }

        m_OverworldFlowContext.CloseView(parameters);
        base.CloseView(parameters);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        StopInactivityTimer();
        SingletonComponent<TopHUDController>.Instance.ToggleQuestNotification(false);

        MoreAppsManager.Instance.OnMoreAppsFinished -= StopPlayer;

        m_Player.Stop();
    }

    protected override void StartOpeningSequence()
    {
        AudioManager.Instance.PlayOverworldMusic((eLocationId)m_Location.LocationData.LocationId);
        m_Location.StartSoundEffects();
        TopHUDController.Instance.Hide(true);

        // A RELOAD or an arrival from the map plays a door transition when InitializeLocation
        // found an entry door. Without one it shows the HUD and plays a plain screen reveal.
        if (FlowManager.Instance.LastUsedActionKey == FLOW_ACTION_RELOAD || (FlowManager.Instance.LastActiveViewKey == MapView.NAME && m_InitialDoorData != null))
        {
            if (m_InitialDoorData != null)
            {
                SceneTransitionManager.Instance.DoorTransitionShowScreen(m_Player, AlignPosition(m_InitialDoorData.TransitionEndTargetPosition), m_InitialDoorData.CircleTransitionOrigin, OnTransitionDone);
            }
            else
            {
                TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);
                SceneTransitionManager.Instance.ShowScreen(OnTransitionDone);
            }
        }
        // After a challenge, the screenshot fades in over the overworld
        else if (FlowManager.Instance.LastActiveViewKey == FlowConstants.VIEW_CHARACTER_DIALOG || FlowManager.Instance.SavedScreenshots.ContainsKey("SCREENSHOT_START"))
        {
            if (FlowManager.Instance.SavedScreenshots.ContainsKey("SCREENSHOT_START"))
            {
                m_StartScreenshotQuad.gameObject.SetActive(true);
                m_StartScreenshotQuad.material.mainTexture = FlowManager.Instance.SavedScreenshots["SCREENSHOT_START"];
            }

            TopHUDController.Instance.Show(true, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);
            // Fades the screenshot quad to fully transparent over m_ScreenshotFadeTime (1 second),
            // then OnFadeInDone continues the opening.
            this.StartStoppableCoroutine(FadeUtilities.FadeRenderer(m_StartScreenshotQuad, 0f, m_ScreenshotFadeTime, OnFadeInDone), true);
        }
        else
        {
            SceneTransitionManager.Instance.ShowScreen(OnTransitionDone);
        }
    }

    protected override void StartFocusGainingSequence()
    {
        // The base focus-gain sequence waits until the screen has been shown again.
        SceneTransitionManager.Instance.ShowScreen(base.StartFocusGainingSequence);
    }

    protected override void StartFocusLosingSequence()
    {
        if (SCREEN_WIPE_CLOSE_KEYS.Contains(FlowManager.Instance.LastUsedActionKey))
        {
            SceneTransitionManager.Instance.ScreenWipeHide(base.StartFocusLosingSequence);
            return;
        }

        base.StartFocusLosingSequence();
    }

    protected override void StartClosingSequence()
    {
        m_Location.EndSoundEffects();

        if (CIRCLE_TRANSITION_CLOSE_KEYS.Contains(FlowManager.Instance.LastUsedActionKey))
        {
            StopMusic();
            // The base closing continues only after the circle transition has covered the screen.
            SceneTransitionManager.Instance.CircleTransitionHideScreen(base.StartClosingSequence);
            return;
        }
        else if (FlowManager.Instance.LastUsedActionKey == FLOW_ACTION_RELOAD)
        {
            // Stays null when no door was passed in through CloseView or loading; it is handed to
            // the door transition as is.
            DoorEntityData data = null;
            if (m_Parameters.ContainsKey(FlowConstants.PARAMETER_DOOR_DATA))
            {
                data = m_Parameters[FlowConstants.PARAMETER_DOOR_DATA] as DoorEntityData;
            }

            SceneTransitionManager.Instance.DoorTransitionHideScreen(m_Player, data, base.StartClosingSequence);
            return;
        }

        base.StartClosingSequence();
    }

    protected override void OnFocusGain()
    {
        m_OverworldFlowContext.OnFocusGain();
        base.OnFocusGain();
    }

    protected override void OnFocusLost()
    {
        m_OverworldFlowContext.OnFocusLost();
        base.OnFocusLost();
    }

    #endregion

    #region Location Management

    [Header("Background Transition")]
    [SerializeField]
    private MeshRenderer m_StartScreenshotQuad;

    public Vector3 AlignPosition(Vector3 position, bool alignYAxis = true, bool alignZAxis = true)
    {
        // Keeps x and replaces y and z with those of the walking alignment transform, so points
        // snap onto the walking plane. Example: (3, 1, 2) with the transform at (0, -0.5, 5) gives
        // (3, -0.5, 5), or (3, 1, 5) when alignYAxis is false.
        return new Vector3(position.x, alignYAxis ? m_WalkingAlignmentTransform.position.y : position.y, alignZAxis ? m_WalkingAlignmentTransform.position.z : position.z);
    }

    public void CancelEntitiesTouches()
    {
        // Cancels touches in progress on every entity in the location and on the hint icons.
        foreach (var entity in m_Location.AllEntities)
        {
            entity.CancelTouches();
        }

        m_NavigationHintController.CancelTouches();
    }

    #endregion

    #region UI Management

    public void ShowUI()
    {
        TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);

        // We don't show the hint icons while in payoff
        if (m_IsInPayoff)
        {
            return;
        }
        m_NavigationHintController.PopInAllIcons();
    }

    public void HideUI()
    {
        TopHUDController.Instance.Hide(true);
    }
    #endregion

    #region Inactivity Timer
    /// <summary>
    /// Also stops a hint already on screen, so a move by the player clears it.
    /// </summary>
    public void StopInactivityTimer()
    {
        m_InactivityTimer.Stop();
        HintManager.Instance.StopHint(HINT_ID);
    }

    public void RestartInactivityTimer()
    {
        // Starts the countdown from the beginning and clears any visible hint, so a hint needs a
        // fresh idle period.
        m_InactivityTimer.Start();
        HintManager.Instance.StopHint(HINT_ID);
    }
    #endregion

    #region Callbacks

    public void OnHallway3FTUXComplete()
    {
        // Reloads the entities for the current location, then fades the challenge NPCs in and
        // redoes the quest UI, icons and timer.
        m_Location.ReloadEntities(m_Location.LocationData.LocationId);
        FadeInNPCOnReload(OnCharactersReloaded);
    }

    public void OnIntroComplete()
    {
        RestartInactivityTimer();
    }

    #endregion

    #region Private

    private void StandaloneScene()
    {
        // Makes sure a LocationManager exists when the scene is opened on its own.
        if (LocationManager.IsInstanceNull)
        {
            LocationManager.PrewarmInstance();
        }

        if (FlowManager.IsInstanceNull)
        {
            OnViewLoaded(null);
        }
    }

    private void InitializeLocation(Dictionary<string, object> parameters)
    {
        // Starts from the saved location; an explicit location parameter replaces it below.
        eLocationId locationId = AvatarProgression.Instance.Location;
        bool isExplicitLocation = false;

        m_IsFromRoom = false;

        if (parameters != null && parameters.ContainsKey(FlowConstants.PARAMETER_LOCATION_ID))
        {
            // Checks the saved, previous location: leaving one of the room locations marks the
            // arrival as coming from a room.
            if (eLocationId.ROOM_LOCATIONS.Contains(locationId))
            {
                m_IsFromRoom = true;
            }

            locationId = (eLocationId)parameters[FlowConstants.PARAMETER_LOCATION_ID].ToString();
            isExplicitLocation = true;
        }

        m_Location.InitLocation(locationId, m_Player);

        // If there are mystery boxes, then the location id and pony position have already been set
        if (MysteryBoxProbabilityManager.Instance.MysteryBoxAttemptCount < 1)
        {
            // Once there has been a mystery box attempt, the saved position is left alone;
            // otherwise it takes the spawn position that InitLocation gave the player.
            AvatarProgression.Instance.Position = m_Player.transform.position;
        }

        if (isExplicitLocation)
        {
            // Align the character with the door he transitions to
            // and take the door's target transition position
            foreach (var entity in m_Location.LocationData.AllEntitiesDatas)
            {
                DoorEntityData door = entity as DoorEntityData;
                if (door != null && door.NextLocationId == (string)AvatarProgression.Instance.Location)
                {
                    m_Player.transform.position = AlignPosition(door.TransitionStartTargetPosition, false);

                    AvatarProgression.Instance.Position = AlignPosition(door.TransitionEndTargetPosition);
                    AvatarProgression.Instance.IsFacingLeft = door.IsFacingLeft;
                    m_InitialDoorData = door;
                    // Moving between two hub locations also counts as coming from a room.
                    m_IsFromRoom |= eLocationId.HUB_LOCATIONS.Contains(locationId) && eLocationId.HUB_LOCATIONS.Contains((eLocationId)door.NextLocationId);
                    break;
                }
            }

            // The saved location changes only after the door search, which compares doors with the
            // previous location.
            AvatarProgression.Instance.Location = locationId;
        }
        else
        {
            // Without an explicit location the pony goes back to its saved position.
            m_Player.transform.position = AvatarProgression.Instance.Position;
        }
    }

    private bool HasPayoff()
    {
        // If we still have payoffs to handle, we abort
        if (m_IsInPayoff)
        {
            // Re-reads the payoff state each call, so after the dialog or rank-up screens close
            // the next call may find nothing pending.
            m_IsInPayoff = PayoffWrapper.Instance.HasPayoff;

            if (m_IsInPayoff)
            {
                // The dialog comes first and the rank-up screen second; each call opens at most
                // one of them. The flag stays true until the wrapper reports no payoff left.
                if (!PayoffWrapper.Instance.HasSeenDialog && m_PayoffDialogTarget != eOverworldNPCId.NONE)
                {
                    FlowConstants.GoToCharacterDialog((eLocationId)m_Location.LocationData.LocationId, m_PayoffDialogTarget);
                }
                else if (!PayoffWrapper.Instance.HasSeenAvatarProgression)
                {
                    FlowManager.Instance.TriggerAction(FLOW_ACTION_GO_TO_RANK_UP_PAYOFF, null, null, LoadSceneMode.Additive);
                }
            }
        }

        return m_IsInPayoff;
    }

    private void OnViewOpenedPayoffWrapUp()
    {
        // trigger mystery box reveals if any, otherwise continue with the rest of the overworld flow
        // Don't play Mystery Box ui if there are no Pony Boxes to give or no Pony Unlocked
        if (MysteryBoxCurrencyManager.NumBoxes > 0 && StoreUtilities.GetUnlockedPonies().Count > 0)
        {
            FlowConstants.TriggerMysteryBoxSequence(null);
        }
        else
        {
            m_OverworldFlowContext.StartFlow(OnOverworldFlowDone);
        }
    }

    private void OnFadeInDone()
    {
        m_StartScreenshotQuad.gameObject.SetActive(false);
        FlowManager.Instance.ReleaseAllScreenShots();

        // The UI appears after all door reveals finish, unless this location is still in its FTUX.
        TriggerDoorReveal(delegate { if (!SaveManager.Instance.IsLocationInFTUX((eLocationId)m_Location.LocationData.LocationId)) ShowUI(); });
    }

    private void OnTransitionDone()
    {
        // If we're not in the Hallway1FTUX, or the grinding FTUX
        if (!SaveManager.Instance.Hallway1FTUX && !m_OverworldFlowContext.IsStateInitialized(eOverworldFlowStateId.GRINDING_FTUX))
        {
            TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);
        }

        TriggerDoorReveal();
    }

    private void OnOverworldFlowDone()
    {
        if (!m_OverworldFlowContext.IsStateInitialized(eOverworldFlowStateId.UPSELL) || !m_OverworldFlowContext.IsStateInitialized(eOverworldFlowStateId.GRINDING_FTUX) || !m_OverworldFlowContext.IsStateInitialized(eOverworldFlowStateId.FINAL_MASTER_REVEAL))
        {
            // If we're in the middle of the Discord event and have yet to see the Discord FTUX popup we should redirect to the map
            if (DiscordEventProgression.Instance.IsEventStarted && !SaveManager.Instance.Hallway1FTUX && !SaveManager.Instance.HasSeenDiscordFtuxPopup)
            {
                FlowManager.Instance.TriggerAction(FlowConstants.FLOW_ACTION_GO_TO_MAP, null, null, LoadSceneMode.Additive);
            }
            else
            {
                m_NavigationHintController.PopInAllIcons(HandlePostNavIconPopIn);
            }
        }

        if (m_OverworldFlowContext.IsFromPayoff)
        {
            // The rate-this-app popup is offered only when the flow came from a payoff.
            RateThisAppManager.Instance.TriggerPopup();
        }

        InitializeDiscordEntity();
    }

    /// <summary>
    /// Check all entities for a door that we can reveal
    /// </summary>
    private void TriggerDoorReveal(Action onDone)
    {
        // Kept so that the parameterless overload can run it once no door has a reveal left.
        m_OnDoorRevealDone = onDone;
        TriggerDoorReveal();
    }

    private Action m_OnDoorRevealDone;
    private void TriggerDoorReveal()
    {
        // Each door that starts a reveal passes this method as its callback, so the scan runs
        // again after every reveal until no door starts one. Only then do the stored callback and
        // the base opening sequence run.
        foreach (var entity in m_Location.AllEntities)
        {
            var door = entity.GetComponent<DoorEntity>();
            if (door != null)
            {
                if (door.PlayDoorReveal(TriggerDoorReveal))
                {
                    // This door will trigger the sequence and eventually call back here
                    return;
                }
            }
        }

        if (m_OnDoorRevealDone != null)
        {
            m_OnDoorRevealDone();
        }

        // If no doors reveal to play, we play the opening
        base.StartOpeningSequence();
    }

    private void PlayInactivityHint()
    {
        Vector3 location = m_HintRightAnchor.position;
        // The hint appears on the left anchor when the next entity lies in a negative direction
        // from the pony, otherwise on the right.
        if (m_Location.GetNextEntityDirection(m_Player.transform.position) < 0)
        {
            location = m_HintLeftAnchor.position;
        }

        HintManager.Instance.PlayTapHoldHint(HINT_ID, location, 0, 1f, null, layer: "GUI");
    }

    private void OnCharactersReloaded()
    {
        m_QuestUI.Initialize();
        m_NavigationHintController.SetIcons(m_Location);
        OnIntroComplete();
    }

    private void FadeInNPCOnReload(Action onFadeComplete)
    {
        List<Renderer> renderers = new List<Renderer>();
        // Collects the renderers of every challenge entity so they all fade in together.
        for (int i = 0; i < m_Location.AllChallengeEntities.Count; i++)
        {
            renderers.AddRange(m_Location.AllChallengeEntities[i].GetComponentsInChildren<Renderer>());
        }

        // Stops any earlier fade so only one fade drives these renderers.
        if (m_CharacterFadeOutCoroutine != null)
        {
            m_CharacterFadeOutCoroutine.Stop();
            m_CharacterFadeOutCoroutine = null;
        }

        // the coroutine will stop itself when finished
        m_CharacterFadeOutCoroutine = this.StartStoppableCoroutine(FadeUtilities.FadeInRenderer(renderers, RELOAD_FADE_TIME, onFadeComplete), true);
    }

    private void StopMusic()
    {
        AudioManager.Instance.StopMusic();
        AudioManager.Instance.StopUIMusic();
    }

    /// <summary>
    /// Called on both open and focus gain. StopPlayer is removed before it is added, so
    /// OnMoreAppsFinished holds it at most once and OnViewClosed removes it.
    /// </summary>
    private void ShowMoreApps()
    {
        if (!SaveManager.Instance.Hallway1FTUX)
        {
            // Skipped during the first hallway FTUX.
            MoreAppsManager.Instance.ShowMoreAppsButton("InGame", "Prefabs/MoreApps/MoreAppsButtonInGame", transform);

            MoreAppsButton button = GetComponentInChildren<MoreAppsButton>();
            MoreAppsManager.Instance.OnMoreAppsFinished -= StopPlayer;
            MoreAppsManager.Instance.OnMoreAppsFinished += StopPlayer;
            
            if (button != null)
            {
                // Screens at or below this aspect ratio use the smaller IPHONEX_MORE_APPS_SCALE.
                if (CameraManager.Instance.MainCamera.aspect <= 0.46182266f)
                {
                    button.transform.localScale = IPHONEX_MORE_APPS_SCALE;
                }

                MoreAppsButtonUIPanel panel = button.GetComponentInParent<MoreAppsButtonUIPanel>();

                // Lines the button up horizontally with the HUD back button, moved by the panel's
                // hidden-position offset. The code expects a MoreAppsButtonUIPanel above the
                // button.
                Vector3 buttonPos = button.transform.position;
                buttonPos.x = TopHUDController.Instance.BackButtonPosition.x;
                buttonPos.x += panel.m_HiddenPositionDiff.x;

                button.transform.position = buttonPos;
            }
        }
    }

    #endregion

    #region Overworld Flow

    [Header("Flow Context")]
    [SerializeField]
    private OverworldFlowContext m_OverworldFlowContext;

    private Dictionary<string, object> CreateFlowContextParameters()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The flow context receives the Location object under the location key, not a location id.
        parameters.Add(FlowConstants.PARAMETER_LOCATION_ID, m_Location);
        parameters.Add(FlowConstants.PARAMETER_PLAYER_CONTROLLER, m_Player);
        // Passed on only when the view was opened with it, so the flow can tell a payoff has just
        // finished.
        if (m_Parameters.ContainsKey(FlowConstants.PARAMETER_HAS_PAYOFF))  // This is for the payoff to know whether we've just finished one
        {
            parameters.Add(FlowConstants.PARAMETER_HAS_PAYOFF, m_Parameters[FlowConstants.PARAMETER_HAS_PAYOFF]);
        }

        parameters.Add("REPLAY_HINT", m_ReplayHint);
        parameters.Add("IS_FROM_ROOM", m_IsFromRoom);
        return parameters;
    }

    private void StopPlayer()
    {
        m_Player.Stop();
    }

    private void InitializeDiscordEntity()
    {
        DiscordEntity discordEntity = null;
        // Gives the first DiscordEntity among the challenge entities the first navigation hint
        // icon. With no such entity, or no icons, nothing is assigned.
        foreach (ChallengeEntity chEntity in m_Location.AllChallengeEntities)
        {
            discordEntity = chEntity as DiscordEntity;

            if (discordEntity != null)
            {
                //This gets the first Navigation hint icon
                foreach (HintIcon hintIcon in m_NavigationHintController.AllNavigationHints)
                {
                    discordEntity.DiscordHintIcon = hintIcon;
                    break;
                }
                break;
            }
        }
    }
    #endregion

    #region Tut 3B: Discord Event Tut

    //gets called once the navigation icons have popped in
    private void HandlePostNavIconPopIn()
    {
        // The nav FTUX takes priority, and the replay FTUX is tried only when it does not play, so
        // at most one circle hint starts per pop-in.
        if (!ShowDiscordNavFTUX())
        {
            ShowDiscordReplayFTUX();
        }
    }

    //Shows Ftux if on payoff definition and not highest reward definition and havent seen ftux
    private bool ShowDiscordReplayFTUX()
    {
        // The stored payoff definition must be a DiscordPayoffDefinition, or the cast throws.
        if (m_Parameters.ContainsKey(FlowConstants.PARAMETER_PAYOFF_DEFINITION))
        {
            DiscordPayoffDefinition payoffDefinition = (DiscordPayoffDefinition)m_Parameters[FlowConstants.PARAMETER_PAYOFF_DEFINITION];
            if (!payoffDefinition.HighestRewardEarned && !SaveManager.Instance.HasSeenDiscordReplayFTUX && DiscordEventProgression.Instance.IsEventStarted)
            {
                // The seen flag and the panel come from PlayReplayFTUXCircleHint once the first
                // circle closes; OnReplayFTUXCircleOut stops the hint when it is done.
                HintManager.Instance.PlayCircleHint(DISCORD_REPLAY_FTUX_HINT, GetDiscordHintLocation(), HINT_RADIUS, onHintDone: OnReplayFTUXCircleOut, layer: "Default", onFirstCircleClosed: PlayReplayFTUXCircleHint);
                return true;
            }
        }
        return false;
    }

    //Shows nav FTUX if havent seen it and discord event has started
    private bool ShowDiscordNavFTUX()
    {
        // Requires the event to be running, the post-grind FTUX already seen and the first hallway
        // FTUX finished.
        if (!SaveManager.Instance.HasSeenDiscordNavIcon && DiscordEventProgression.Instance.IsEventStarted && SaveManager.Instance.HasSeenPostGrindFTUX && !SaveManager.Instance.Hallway1FTUX)
        {
            HintManager.Instance.PlayCircleHint(DISCORD_NAV_FTUX_HINT, GetDiscordHintLocation(), HINT_RADIUS, onHintDone: OnNavFTUXCircleOut, layer: "Default", onFirstCircleClosed: PlayNavFTUXCircleHint);
            return true;
        }
        return false;
    }

    //Stops circle highlight when the circle is closed
    private void OnNavFTUXCircleOut()
    {
        // Used both when the hint ends and as the panel's callback, so either one stops the
        // circle.
        HintManager.Instance.StopHint(DISCORD_NAV_FTUX_HINT);
    }

    private void OnReplayFTUXCircleOut()
    {
        HintManager.Instance.StopHint(DISCORD_REPLAY_FTUX_HINT);
    }

    //plays VO and shows ftux panel when hint starts
    private void PlayNavFTUXCircleHint()
    {
        // The flag is set as soon as the panel shows, so the nav FTUX is not offered again even if
        // the panel is cut short.
        SaveManager.Instance.HasSeenDiscordNavIcon = true;
        SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, NAV_FTUX_LOC_KEY, VisualFtuxManager.ePanelPosition.BOTTOM, null, null, OnNavFTUXCircleOut, GameEvent.OnDiscordNAVFTUXVOFinished, this, VisualFtuxPanel.ePanelNarrator.DISCORD);
    }

    //plays VO and shows ftux panel when hint starts
    private void PlayReplayFTUXCircleHint()
    {
        // The flag is set as soon as the panel shows, so the replay FTUX plays once.
        SaveManager.Instance.HasSeenDiscordReplayFTUX = true;
        SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, REPLAY_FTUX_LOC_KEY, VisualFtuxManager.ePanelPosition.BOTTOM, null, null, OnReplayFTUXCircleOut, GameEvent.OnDiscordReplayFTUXVOFinished, this, VisualFtuxPanel.ePanelNarrator.DISCORD);
    }

    //gets the position of the discord nav icon
    private Vector3 GetDiscordHintLocation()
    {
        // Without a matching icon the hint is placed at the zero vector.
        Vector3 position = new Vector3();
        foreach (HintIcon hintIcon in m_NavigationHintController.AllNavigationHints)
        {
            // An icon matches when its target is a challenge with the DISCORD NPC id or its entity
            // is a DiscordEntity. The loop does not stop, so the last match wins.
            ChallengeEntityData challEnt = hintIcon.TargetEntityData as ChallengeEntityData;

            DiscordEntity discordEntity = hintIcon.Entity as DiscordEntity;
            //Checks if challEnt is a challenge entity, then checks npcid is "DISCORD" or if it is a discord entity
            if ((challEnt != null && challEnt.NPCId == "DISCORD") || discordEntity != null)
            {
                //Gets the position of the hint icon that fits above
                position = hintIcon.HintIconPosition;
            }
        }
        return position;
    }
    #endregion
}
