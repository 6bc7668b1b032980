/*
 * Runs the challenge preparation screen. The player drags ponies into up to three slots, then
 * slides to a boost panel and launches the challenge. OnViewLoaded resolves the challenge
 * definition from the view parameters or from the static SaveState, then sets up the pony
 * scroller, the slot observers, the requirement panels and the tutorial prompts. An inactivity
 * timer drives the hints: a pony drag hint on the first panel, and on the boost panel a boost drag
 * hint that alternates with a ripple on the next button. Back-button handlers are swapped as the
 * panel changes. SaveState carries the challenge and a pony to scroll to across reloads, and is
 * destroyed when leaving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.Extensions;
using PocketPonies.Challenge;
using PocketPonies.Overworld;
using PocketPonies.Overworld.Requirement;
using PocketPonies.Utilities;

namespace PocketPonies.ChallengePrep
{
	/// <summary>
	/// Lifecycle overrides are driven by the SavedView base and the flow manager; Start only drives
	/// them itself when the scene runs without a FlowManager.
	/// </summary>
	public class ChallengePrepView : SavedView
	{
		/// <summary>
		/// Source label passed to BoostCurrencyManager.SpendFunds for every boost spent on launch.
		/// </summary>
		private const string CHALLENGE_PREP = "CHALLENGE_PREP";
		/// <summary>
		/// View key compared against LastActiveViewKey in GainFocus to detect a return from the
		/// info popup.
		/// </summary>
		private const string CHALLENGE_PREP_INFO = "CHALLENGE_PREP_INFO_POPUP";

		/// <summary>
		/// Both hint IDs are used to start and stop hints through HintManager, so StopHints can
		/// cancel either one.
		/// </summary>
		private const string DRAG_HINT_ID = "ChallengePrepDragHintID";
		private const string RIPPLE_HINT_ID = "ChallengePrepRippleHintID";

		/// <summary>
		/// Seconds of inactivity before the drag hint; OnViewLoaded replaces it with the configured
		/// value when DRAG_HINT_CONFIG_KEY is set.
		/// </summary>
		private const float DEFAULT_DRAG_HINT_TIME = 5f;
		private const string DRAG_HINT_CONFIG_KEY = "ChallengePrep_DragHintTime";

		/// <summary>
		/// Seconds of inactivity before the ripple hint on the next button; overridden from
		/// RIPPLE_HINT_CONFIG_KEY.
		/// </summary>
		private const float DEFAULT_RIPPLE_HINT_TIME = 15f;
		private const string RIPPLE_HINT_CONFIG_KEY = "ChallengePrep_RippleHintTime";

		// FTUX
		private const float SECOND_PONY_FTUX_DRAG_HINT_TIME = 0f;
		private const int SECOND_PONY_FTUX_PONY_REQUIREMENT = 2;

		/// <summary>
		/// Seconds StartClosingSequence waits before closing when the boost screen is skipped and
		/// the view goes straight to the challenge.
		/// </summary>
		private const float FIRST_FTUX_DELAY_TO_CHALLENGE = 1f;

		/// <summary>
		/// Config key naming the intro mission; SetIgnoreBoostScreen falls back to
		/// DEFAULT_MISSION_ID when the key is missing.
		/// </summary>
		private const string CONFIG_KEY_FTUX_MISSION_ID = "FtuxMissionId_CP_Boosts";
		private const string DEFAULT_MISSION_ID = "DIAMOND_TIARA_MISSION2";

		/// <summary>
		/// View keys after which StartFocusGainingSequence rebuilds the pony items, since the shown
		/// pony data may have changed there.
		/// </summary>
		private static readonly List<string> FLOW_PONY_ITEM_REFRESH = new List<string>()
		{
			"LEVEL_UP_CONFIRMATION",
		};

		public static readonly List<float> UNEQUIP_WAIT_TIMES = new List<float>()
		{
			0f,
			0.25f,
			0.4f,
		};

		/// <summary>
		/// On open with no tutorial and no redirect, the scroller snaps to index 15. CheckForFTUX
		/// then animates it back to AUTO_SCROLL_INDEX at SCROLL_VELOCITY.
		/// </summary>
		private const int AUTO_SCROLL_SNAP_TO_INDEX = 15;
		private const int AUTO_SCROLL_INDEX = 1;
		private const float SCROLL_VELOCITY = 2000f;
		private const float SCROLLER_REFRESH_COOLDOWN = 2f;

		/// <summary>
		/// Upper bound of the hint loop over pony slots. The pony upsell also requires this many
		/// equippable slots.
		/// </summary>
		public const int NUMBER_OF_SLOTS = 3;

		#region Variables

		/// <summary>
		/// Serialized value is only used by the standalone Start path; GetDataFromParameters
		/// replaces it from parameters or the save state.
		/// </summary>
		[SerializeField]
		private ChallengeDefinition m_ChallengeDefinition;
		/// <summary>
		/// Fetched from this GameObject in OnViewLoaded, so any member that reads it is valid only
		/// after loading.
		/// </summary>
		private ChallengePrepPonies m_ItemControllers;

		[Header("Layout")]
		[SerializeField]
		private UIButton m_NextButton;

		[SerializeField]
		private LocationBasedAssetSwapper m_AssetSwapper;

		[SerializeField]
		private ChallengePrepTransition m_Transitionner;

		[SerializeField]
		private ChallengePrepUpsellTransition m_UpsellTransitionner;

		[SerializeField]
		private PonySortButton m_SortButton;

		[Header("Slot Observers")]
		[SerializeField]
		private BoostSlotObserver m_BoostSlotObserver;

		[SerializeField]
		private PocketPoniesSlotObserver m_PoniesSlotObserver;

		[SerializeField]
		private List<MissionPanelRequirementBase> m_Requirements = new List<MissionPanelRequirementBase>();

		[SerializeField]
		private List<ScrollTouchController> m_ScrollTouchControllers = new List<ScrollTouchController>();

		[SerializeField]
		private GameObject m_PocketPoniesSpawnedObjects;

		/// <summary>
		/// True while the pony panel is shown; SwitchPonyBoostTouches flips it, and PlayHint and
		/// ToggleTouches branch on it.
		/// </summary>
		private bool m_IsInPonySelectionScreen = true;
		/// <summary>
		/// Its StartTime is switched between the drag and ripple delays. It is ticked in Update and
		/// calls PlayHint when done.
		/// </summary>
		private Timer m_InactivityTimer = new Timer(0f, false);

		private float m_DragHintTime = DEFAULT_DRAG_HINT_TIME;
		private float m_RippleHintTime = DEFAULT_RIPPLE_HINT_TIME;

		/// <summary>
		/// Alternates the boost-panel hint between a drag hint and the ripple hint; PlayHint clears
		/// it and PlayRipplePlayHint sets it again.
		/// </summary>
		private bool m_IsShowingBoostDragHint = true;

		private FTUX.BoostSelectionPrompt m_BoostSelection;
		private FTUX.PonySelectionIntroduction m_FTUX_PonySelection;
		private FTUX.SpecialInfoPrompt m_FTUX_InfoBoxPopup;
		private FTUX.ColouredSlotPrompt m_FTUX_ColouredSlotPrompt;

		/// <summary>
		/// Faint tutorial plan and the scroll-data index of the fainted pony it points at; both are
		/// set in CheckForFTUX and consumed in OnNotify.
		/// </summary>
		private bool m_WillDoFaintFtux;
		private int m_FaintedFtuxIndex;

		[Header("Discord")]
		[SerializeField]
		private SinglePonyContext m_SinglePonyContext;

		[Header("Audio")]
		[SerializeField]
		private AudioClip m_ShowBoostsSFX;
		[SerializeField]
		private AudioClip m_Music;
		[SerializeField]
		private AudioClip m_PlayJingle;

		#region Upselling
		[Header("Upselling")]
		[SerializeField]
		private ChallengePrepBoostUpsell m_BoostUpsell;
		[SerializeField]
		private UpsellPonyChallengePrepPopup m_PonyUpsell;
		/// <summary>
		/// Limits the pony slot upsell to once per loaded view; m_PonyUpsellShowing makes
		/// OnPanelAnimationComplete ignore the panel transition played for the upsell.
		/// </summary>
		private bool m_HasSeenPonyUpsell;
		private bool m_PonyUpsellShowing;
		#endregion Upselling

		/// <summary>
		/// Gate checked by PlayHint; the timer still runs when false, but no hint is shown.
		/// </summary>
		public bool PlayHints { get; set; }

		/// <summary>
		/// m_IsFTUX hides HUD buttons and blocks leaving; m_IgnoreBoostScreen makes
		/// MovePanelToBoosts launch the challenge directly.
		/// </summary>
		private bool m_IsFTUX;
		private bool m_IgnoreBoostScreen;

		public List<HashSet<ePocketPonyId>> AvailablePoniesPerSlot { get { return m_ItemControllers.AvailablePoniesPerSlot; } }
		public List<PonyShelfVisualsController>[] AvailableDisplayPonies { get { return m_ItemControllers.AvailableDisplayPonies; } }
		public int SelectedPonyCount { get { return m_ItemControllers.SelectedPonyCount; } }
		public ChallengePrepPonies ItemControllers { get { return m_ItemControllers; } }
		public bool IsFTUX { get { return m_IsFTUX; } }

		/// <summary>
		/// Static so it outlives this view instance; written by CreateSaveState and GainFocus, read
		/// by GetDataFromParameters and OnViewLoaded.
		/// </summary>
		static SaveState m_SaveState;
		public static SaveState SaveState { get { return m_SaveState; } }

		#endregion Variables

		#region MonoBehaviours

		/// <summary>
		/// Returns at once when a FlowManager exists. Otherwise it initializes localization, data,
		/// config and progression singletons, loads a debug challenge, and runs OnViewLoaded and
		/// OpenView with empty parameters.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			if (FlowManager.IsInstanceNull == false)
				return;

			LocalizationManager.Instance.InitWithSavedLanguage();
			if (DataServerClient.IsInstanceNull)
				DataServerClient.Instance.Initialize("MyLittlePonyPocketPonies1.5.1", LocalizationManager.Instance.Language);
			if (ConfigurationManager.IsInstanceNull)
				ConfigurationManager.Instance.Initialize();

			SingletonComponent<SceneTransitionManager>.Instance.name = SingletonComponent<SceneTransitionManager>.Instance.name;
			eSaddlebagDiorama.Initialize();
			StoreUtilities.InitializePonyLockState();

			Singleton<MissionDataManager>.PrewarmInstance();
			Singleton<AvatarProgression>.PrewarmInstance();
			m_ChallengeDefinition.InitializeAsDebug();

			// Mission data must be loaded before OnViewLoaded reads SlotRequirements.
			m_ChallengeDefinition.CurrentMissionData.Load();

			OnViewLoaded(new Dictionary<string, object>());
			OpenView(new Dictionary<string, object>());
		}

		/// <summary>
		/// The inactivity timer only advances while the game is unpaused, so hints never fire
		/// during a pause.
		/// </summary>
		private void Update()
		{
			if (PauseManager.Instance.IsPaused)
				return;

			if (m_InactivityTimer != null)
				m_InactivityTimer.Update();
		}

		#endregion MonoBehaviours

		#region Overrides

		/// <summary>
		/// GetDataFromParameters must run before everything below, because each later step reads
		/// m_ChallengeDefinition, its location, mission and slot requirements.
		/// </summary>
		public override void OnViewLoaded(Dictionary<string, object> parameters)
		{
			StoreUtilities.ReloadLockStates();
			m_Transitionner.Initialize();

			base.OnViewLoaded(parameters);

			PlayHints = true;
			m_NextButton.ButtonFiredResponse += GoToChallenge;
			m_Transitionner.RegisterToPanelAnimation(OnPanelAnimationComplete);

			// The pony order is rebuilt before the item controllers are initialized, which the
			// scroller later reads through OrderedPonies.
			Singleton<PocketPonyProgressionManager>.Instance.UpdatePonyOrderList(RainbowMode.IsEnabled(RainbowMode.eLocation.CHALLENGE_PREP));

			GetDataFromParameters(m_Parameters);

			// Track ftux status
			ChallengeEntityData entityData = Singleton<LocationManager>.Instance.GetChallengeEntity(m_ChallengeDefinition.LocationId,
				(string)m_ChallengeDefinition.NPCId, m_ChallengeDefinition.MissionId);
			// If no entity matches, m_IsFTUX keeps its previous value, false on a fresh instance.
			if (entityData != null)
				m_IsFTUX = entityData.Lifetime == EntityData.eEntityLifetime.FTUX;

			m_AssetSwapper.Initialize(m_ChallengeDefinition.LocationId);

			m_ItemControllers = gameObject.GetComponent<ChallengePrepPonies>();
			m_ItemControllers.Initialize(m_ChallengeDefinition.CurrentMissionData.SlotRequirements);

			m_PoniesSlotObserver.Initialize(RestartInactivityTimer);
			Discord.Challenge.ChallengeDefinition discordDef = m_ChallengeDefinition as Discord.Challenge.ChallengeDefinition;

			// The ONE_PONY modifier passes 1 with the OTHER_LOCK reason to LockSlots; otherwise
			// the mission's slot requirement count is passed.
			if (discordDef != null && discordDef.ChallengeModifier == eChallengeModifier.ONE_PONY)
				m_PoniesSlotObserver.LockSlots(1, ChallengePrepItemSlot.eLockState.OTHER_LOCK);
			else
				m_PoniesSlotObserver.LockSlots(m_ChallengeDefinition.CurrentMissionData.SlotRequirements.Count);
				
			for (int i = 0; i < m_Requirements.Count; i++)
			{
				m_Requirements[i].Initialize(m_ChallengeDefinition.CurrentMissionData);
			}

			m_BoostSlotObserver.Initialize(RestartInactivityTimer);

			m_IsInPonySelectionScreen = true;

			m_InactivityTimer.m_OnDone = PlayHint;

			m_DragHintTime = ConfigurationManager.Instance.GetFloatValue(DRAG_HINT_CONFIG_KEY, DEFAULT_DRAG_HINT_TIME);
			m_RippleHintTime = ConfigurationManager.Instance.GetFloatValue(RIPPLE_HINT_CONFIG_KEY, DEFAULT_RIPPLE_HINT_TIME);

			// The faint tutorial is planned only while it is not completed and at least one pony
			// is fainted; CheckForFTUX may still cancel it.
			m_WillDoFaintFtux = !SaveManager.Instance.HasCompletedFaintFtux &&
				Singleton<PocketPonyProgressionManager>.Instance.GetFaintedPonies().Count > 0;

			m_BoostUpsell.Initialize();

			m_BoostSelection = GetComponentInChildren<FTUX.BoostSelectionPrompt>();
			m_FTUX_PonySelection = new FTUX.PonySelectionIntroduction(this);
			m_FTUX_InfoBoxPopup = new FTUX.SpecialInfoPrompt(this);
			m_FTUX_ColouredSlotPrompt = new FTUX.ColouredSlotPrompt(this, m_ChallengeDefinition.MissionId);

			// The initial snap happens only when no tutorial will start. A pending redirect snaps
			// three items before the redirected pony, clamped at zero: index 10 snaps to 7, index
			// 2 to 0. It is cleared so it applies once, and m_DidSnapOnRedirect stops CheckForFTUX
			// from scrolling away.
			if (!m_FTUX_PonySelection.WillStart && !m_FTUX_InfoBoxPopup.WillStart &&
				!m_FTUX_ColouredSlotPrompt.WillStart && !m_WillDoFaintFtux)
			{
				if (m_SaveState != null && m_SaveState.RedirectPony != ePocketPonyId.NONE)
				{
					int redirectIndex = m_ItemControllers.PonyScrollItemController.ScrollData.GetIndex(ePocketPonyId.StrippedPonyId(m_SaveState.RedirectPony));
					m_ItemControllers.PonyScrollItemController.SnapToItem(Mathf.Max(0, redirectIndex - 3));
					m_SaveState.RedirectPony = ePocketPonyId.NONE;
					m_DidSnapOnRedirect = true;
				}
				else
				{
					m_ItemControllers.PonyScrollItemController.SnapToItem(AUTO_SCROLL_SNAP_TO_INDEX);
				}
			}

			m_SortButton.Initialize(m_ItemControllers);

			if (m_SinglePonyContext != null)
				m_SinglePonyContext.Initialize(m_ChallengeDefinition);
            
			// Clears the challenge view's own saved state whenever the prep screen loads.
			ChallengeBaseView.RemoveSave();
		}

		/// <summary>
		/// The back handler is cleared first. In FTUX the HUD buttons are hidden and no back
		/// handler is registered, so the player cannot leave. The base opening sequence runs only
		/// once SceneTransitionManager has shown the screen.
		/// </summary>
		protected override void StartOpeningSequence()
		{
			FlowManager.Instance.OnBackButtonPressed = null;

			SingletonComponent<TopHUDController>.Instance.Show(true, TopHUDBackButton.eState.Back);
			if (m_IsFTUX)
				SingletonComponent<TopHUDController>.Instance.ToggleButtons(false);
			else
			{
				SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse += GoBackToOverworldView;
				FlowManager.Instance.OnBackButtonPressed = GoBackToOverworldView;
			}

			AudioManager.Instance.PlayMusic(m_Music, true);
			AudioManager.Instance.SetMusicAsLooping(true);

			SingletonComponent<SceneTransitionManager>.Instance.ShowScreen(base.StartOpeningSequence);
		}

		#region Opened/Closed
		/// <summary>
		/// Registering as an observer routes scroll touches and scroll-finished events to OnNotify;
		/// ClosingSequence unregisters it.
		/// </summary>
		protected override void OnViewOpened()
		{
			base.OnViewOpened();

			m_ItemControllers.PonyScrollItemController.RegisterObserver(this);

			// The first hint is armed with the drag hint delay; tutorials started by CheckForFTUX
			// may toggle hints afterwards.
			m_InactivityTimer.Start(m_DragHintTime);

			// Check ftux
			CheckForFTUX();

			// A fresh SaveState is created on every open, replacing any previous one.
			CreateSaveState();
		}

		/// <summary>
		/// When focus moves to the info popup while a tutorial prompt is running, the prompt
		/// receives base.OnFocusLost as a callback to call itself; otherwise the base runs
		/// immediately.
		/// </summary>
		protected override void OnFocusLost()
		{
			RestartInactivityTimer();

			m_InactivityTimer.Stop();
            
			if (FlowManager.Instance.LastUsedActionKey.CompareTo("GO_TO_CHALLENGE_PREP_POPUP") == 0)
			{
				if (m_FTUX_InfoBoxPopup.IsStarted)
					m_FTUX_InfoBoxPopup.OnPromptTriggered(base.OnFocusLost);
				else if (m_BoostSelection.IsStarted)
					m_BoostSelection.OnBoostInfoTriggered(base.OnFocusLost);
				else
					base.OnFocusLost();
			}
			else
				base.OnFocusLost();
		}

		/// <summary>
		/// A purchase callback passed in is held until OnFocusGain triggers it. For the mystery box
		/// route, the pony is stored as RedirectPony so the next load scrolls near it, and only
		/// PonyId is forwarded to the sequence.
		/// </summary>
		public override void GainFocus(Dictionary<string, object> parameters)
		{
			m_BoostUpsell.Refresh(parameters);
			if (parameters.ContainsKey("PURCHASE_CALLBACK"))
			{
				m_PurchaseCallback = (CallbackWrapper)parameters["PURCHASE_CALLBACK"];
			}

			base.GainFocus(parameters);
			if (parameters.ContainsKey("OPEN_MYSTERY_BOX_POP_UP")
				&& parameters.ContainsKey("PonyId"))
			{
				m_SaveState.RedirectPony = (ePocketPonyId)parameters["PonyId"].ToString();
				Dictionary<string, object> parameter = new Dictionary<string, object>();
				parameter.Add("PonyId", parameters["PonyId"]);
				FlowConstants.TriggerMysteryBoxSequence(parameter);
			}
			else
			{
				// Coming back from the info popup ends the info and boost tutorial prompts and
				// restores the overworld back handler.
				if (FlowManager.Instance.LastActiveViewKey.CompareTo(CHALLENGE_PREP_INFO) == 0)
				{
					m_FTUX_InfoBoxPopup.TryStop();
					m_BoostSelection.OnBoostInfoClosed();
					FlowManager.Instance.OnBackButtonPressed = GoBackToOverworldView;
				}

				m_PoniesSlotObserver.RefreshLockStates();
				RestartInactivityTimer();
			}

			// The revive telemetry is sent only when the revive popup was last active and reported
			// a PonyId.
			if (FlowManager.Instance.LastActiveViewKey == "REVIVE_CONFIRMATION_POPUP")
			{
				if (parameters.ContainsKey("PonyId"))
				{
					Telemetry.Challenge_Prep_Pony_Revived(m_ChallengeDefinition.MissionId);
				}
			}
		}

		protected override void StartFocusGainingSequence()
		{
			AudioManager.Instance.PlayMusic(m_Music, true);
			AudioManager.Instance.SetMusicAsLooping(true);

			if (FLOW_PONY_ITEM_REFRESH.Contains(FlowManager.Instance.LastActiveViewKey))
			{
				m_ItemControllers.RefreshPonies();
			}

			base.StartFocusGainingSequence();
		}

		/// <summary>
		/// A pending purchase callback is triggered with false exactly once, then cleared before
		/// pony and HUD refreshes; without one the HUD is reshown, buttons hidden again in FTUX.
		/// </summary>
		protected override void OnFocusGain()
		{
			base.OnFocusGain();
			if (m_PurchaseCallback != null)
			{
				m_PurchaseCallback.Trigger(false);
				m_PurchaseCallback = null;
				m_ItemControllers.OnPurchaseRefresh();
				SingletonComponent<TopHUDController>.Instance.RefreshDepth();
			}
			else
			{
				SingletonComponent<TopHUDController>.Instance.Show(true, TopHUDBackButton.eState.Back);
				if (m_IsFTUX)
					SingletonComponent<TopHUDController>.Instance.ToggleButtons(false);
			}
		}

		/// <summary>
		/// Both back handlers are removed, because either may be registered depending on which
		/// panel is shown.
		/// </summary>
		public override void CloseView(Dictionary<string, object> parameters)
		{
			m_InactivityTimer.Stop();
			SingletonComponent<HintManager>.Instance.StopAllHints();

			SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse -= GoBackToOverworldView;
			SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse -= MovePanelBackToPonies;
			FlowManager.Instance.OnBackButtonPressed = null;

			LogTelemetryEvents();

			// The saddlebag redirect check may rewrite the parameters before the base close
			// receives them.
			FlowConstants.CheckForSaddlebagRedirect(ref parameters, false, true);
			base.CloseView(parameters);
		}

		/// <summary>
		/// When the boost screen is skipped, closing is delayed by FIRST_FTUX_DELAY_TO_CHALLENGE
		/// seconds so the pony step is seen before the challenge.
		/// </summary>
		protected override void StartClosingSequence()
		{
			if (m_IgnoreBoostScreen)
				DelayCall.BySeconds(FIRST_FTUX_DELAY_TO_CHALLENGE, ClosingSequence);
			else
				ClosingSequence();
		}

		/// <summary>
		/// The circle transition is skipped when leaving for the saddlebag ponies or store; in that
		/// case the base closing runs directly.
		/// </summary>
		private void ClosingSequence()
		{
			m_ItemControllers.PonyScrollItemController.UnregisterObserver(this);

			if (string.Compare(FlowManager.Instance.LastUsedActionKey, "OPEN_SADDLEBAG_PONIES") != 0 &&
				string.Compare(FlowManager.Instance.LastUsedActionKey, "OPEN_SADDLEBAG_STORE") != 0)
			{
				SingletonComponent<SceneTransitionManager>.Instance.CircleTransitionHideScreen(base.StartClosingSequence);
			}
			else
				base.StartClosingSequence();
		}

		protected override void OnViewClosed()
		{
			m_FTUX_PonySelection.TryStop();
			m_BoostSelection.TryStop();
			base.OnViewClosed();
		}
		#endregion Opened/Closed

		#endregion

		/// <summary>
		/// Destroys any previous SaveState before creating the new instance, which holds only the
		/// current challenge.
		/// </summary>
		public void CreateSaveState()
		{
			RemoveSave();
            
			m_SaveState = ScriptableObject.CreateInstance<SaveState>();
			m_SaveState.Challenge = m_ChallengeDefinition;
		}

		/// <summary>
		/// Static so other views and GoToChallenge or GoBackToOverworldView can discard the saved
		/// state.
		/// </summary>
		public static void RemoveSave()
		{
			ScriptableObject.Destroy(m_SaveState);
			m_SaveState = null;
		}

		/// <summary>
		/// Changes the delay for following drag hints and restarts the timer with it immediately.
		/// </summary>
		public void ChangeDragHintTime(float hintTime)
		{
			m_DragHintTime = hintTime;
			m_InactivityTimer.StartTime = m_DragHintTime;
			RestartInactivityTimer();
		}

		/// <summary>
		/// m_IsPonySelectionDone blocks repeats until OnPanelAnimationComplete resets it back on
		/// the pony panel. The upsell shows once when all three slots are equippable, at least one
		/// selected pony is NONE, and a slot upsell exists; otherwise the panel moves to boosts.
		/// </summary>
		public void OnFinishedPonySelection()
		{
			if (m_IsPonySelectionDone)
				return;

			m_IsPonySelectionDone = true;
			if (!m_HasSeenPonyUpsell && m_PoniesSlotObserver.NumberOfEquippableSlots == NUMBER_OF_SLOTS &&
				m_ItemControllers.SelectedPonies.Contains((string)ePocketPonyId.NONE) &&
				UpsellUtilities.Instance.HasPonySlotUpsell(m_ChallengeDefinition.MissionId, m_PoniesSlotObserver))
			{
				SaveManager.Instance.HasSeenInitialSlotUpsell = true;
				m_HasSeenPonyUpsell = true;
				m_PonyUpsell.gameObject.SetActive(true);
				m_PonyUpsell.Initialize(string.Empty, UpsellUtilities.Instance.CanShowSlotUpsell, m_ChallengeDefinition);
				m_PonyUpsell.LaterButton.ButtonFiredResponse += FinishUpsell;

				// The panel transition plays while m_PonyUpsellShowing makes
				// OnPanelAnimationComplete ignore its end; the later button calls FinishUpsell to
				// continue.
				m_UpsellTransitionner.Initialize(m_PonyUpsell.PlayIntroAnimation);
				m_Transitionner.Play(true, true);

				m_SortButton.Hide();

				AudioManager.Instance.PlaySFX(m_ShowBoostsSFX);

				m_PonyUpsellShowing = true;
			}
			else
				MovePanelToBoosts();
		}

		/// <summary>
		/// In these helpers true means hidden. When enabling, each panel's opposite items are
		/// hidden: pony touches on the boost panel, boost touches on the pony panel. When
		/// disabling, both are hidden.
		/// </summary>
		public void ToggleTouches(bool isEnabled)
		{
			for (int i = 0; i < m_ScrollTouchControllers.Count; i++)
				m_ScrollTouchControllers[i].gameObject.SetActive(isEnabled);

			if (isEnabled)
			{
				SetAllPocketPoniesTouches(!m_IsInPonySelectionScreen);
				SetAllBoostTouches(m_IsInPonySelectionScreen);
			}
			else
			{
				SetAllPocketPoniesTouches(true);
				SetAllBoostTouches(true);
			}
		}

		/// <summary>
		/// Also starts or stops the inactivity timer, so disabling hints halts the countdown as
		/// well.
		/// </summary>
		public void ToggleHints(bool isEnabled)
		{
			PlayHints = isEnabled;
			if (isEnabled)
			{
				m_InactivityTimer.Start();
			}
			else
			{
				m_InactivityTimer.Stop();
			}
		}

		/// <summary>
		/// A definition in the parameters wins, with the save state as fallback. With null
		/// parameters the current definition is kept; a value of another type becomes null through
		/// the as cast.
		/// </summary>
		private void GetDataFromParameters(Dictionary<string, object> parameters)
		{
			if (parameters != null)
			{
				if (parameters.ContainsKey("ChallengeDefinition"))
				{
					m_ChallengeDefinition = parameters["ChallengeDefinition"] as ChallengeDefinition;
				}
				else if (m_SaveState != null)
				{
					m_ChallengeDefinition = m_SaveState.Challenge;
				}
			}
		}

		/// <summary>
		/// Each TryStart runs because |= on bool always evaluates its right side; any one that
		/// starts blocks the faint tutorial and the automatic scroll.
		/// </summary>
		private void CheckForFTUX()
		{
			bool shouldWait = false;
			shouldWait |= m_FTUX_PonySelection.TryStart();
			shouldWait |= m_FTUX_InfoBoxPopup.TryStart();
			shouldWait |= m_FTUX_ColouredSlotPrompt.TryStart(m_ItemControllers.AvailableDisplayPonies, m_PoniesSlotObserver);
			// Another tutorial going first holds the faint tutorial back until the next visit.
			m_WillDoFaintFtux &= !shouldWait;
			if (shouldWait == false)
			{
				// Finds the first pony in display order that is fainted, then that pony's index in
				// the scroll data by stripped id. With order A, B, C and only C fainted, A and B
				// are skipped and C's index is used.
				if (m_WillDoFaintFtux && m_ItemControllers.PonyScrollItemController.ScrollData != null)
				{
					// Revive effects stay paused while scrolling to the fainted pony; they resume
					// here if no index was found.
					ReviveEffectController.IsPaused = true;

					m_FaintedFtuxIndex = -1;
					List<ePocketPonyId> ponyOrder = m_ItemControllers.OrderedPonies;
					List<PocketPonyProgression> faintedPonyProg = Singleton<PocketPonyProgressionManager>.Instance.GetFaintedPonies();
					for (int i = 0; i < ponyOrder.Count; i++)
					{
						for (int j = 0; j < faintedPonyProg.Count; j++)
						{
							if (faintedPonyProg[j].PonyId == ponyOrder[i])
							{
								for (int k = 0; k < m_ItemControllers.PonyScrollItemController.ScrollData.ComponentList.Count; k++)
								{
									if (m_ItemControllers.PonyScrollItemController.ScrollData.ComponentList[k].ItemId == ePocketPonyId.StrippedPonyId(ponyOrder[i]))
									{
										m_FaintedFtuxIndex = k;
										break;
									}
								}

								if (m_FaintedFtuxIndex >= 0)
									break;
							}
						}

						if (m_FaintedFtuxIndex >= 0)
							break;
					}

					if (m_FaintedFtuxIndex >= 0)
						m_ItemControllers.PonyScrollItemController.ScrollTo(SCROLL_VELOCITY, m_FaintedFtuxIndex);
					else
					{
						ReviveEffectController.IsPaused = false;
						m_WillDoFaintFtux = false;
					}
				}

				// Without a faint tutorial or a redirect snap, the view animates from the snapped
				// index to AUTO_SCROLL_INDEX.
				if (!m_WillDoFaintFtux && !m_DidSnapOnRedirect)
					m_ItemControllers.PonyScrollItemController.ScrollTo(SCROLL_VELOCITY, AUTO_SCROLL_INDEX);
			}
		}

		/// <summary>
		/// Either launches the challenge directly or slides to boosts. Touches stay off until
		/// OnPanelAnimationComplete re-enables them, and the back handler is swapped so back
		/// returns to the ponies.
		/// </summary>
		public void MovePanelToBoosts()
		{
			SetIgnoreBoostScreen();

			if (m_IgnoreBoostScreen)
				GoToChallenge();
			else
			{
				AudioManager.Instance.PlaySFX(m_ShowBoostsSFX);

				SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
				SwitchPonyBoostTouches(true);

				SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse -= GoBackToOverworldView;
				SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse += MovePanelBackToPonies;
				FlowManager.Instance.OnBackButtonPressed = null;
				FlowManager.Instance.OnBackButtonPressed = MovePanelBackToPonies;

				if (!m_PonyUpsellShowing)
					m_SortButton.Hide();

				m_Transitionner.Play(true, false);
			}
		}

		/// <summary>
		/// The boost screen is skipped in FTUX, or until the intro mission is the current one or
		/// completed. An id that names no mission only logs a warning and counts as beyond the
		/// intro.
		/// </summary>
		private void SetIgnoreBoostScreen()
		{
			string ftuxMissionId = ConfigurationManager.Instance.GetStringValue(CONFIG_KEY_FTUX_MISSION_ID, DEFAULT_MISSION_ID);
			bool isBeyondIntroMission = true;
			if (Singleton<MissionDataManager>.Instance.GetMissionData(ftuxMissionId) != null)
			{
				isBeyondIntroMission = m_ChallengeDefinition.MissionId.CompareTo(ftuxMissionId) == 0 ||
					Singleton<MissionProgressionManager>.Instance.GetMissionProgression(ftuxMissionId).IsCompleted;
			}
			else
				Debug.LogWarning(ftuxMissionId + " is not a valid mission id!");

			m_IgnoreBoostScreen = m_IsFTUX || !isBeyondIntroMission;
		}

		/// <summary>
		/// ContextMenu makes this callable from the inspector. Touches stay off while boosts are
		/// removed from their slots; the slide back starts only after DestroyAllBoostsInSlot calls
		/// back.
		/// </summary>
		[ContextMenu("BACK")]
		private void MovePanelBackToPonies()
		{
			m_BoostUpsell.Hide();
			SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
			
			SwitchPonyBoostTouches(false);
			
			SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse += GoBackToOverworldView;
			SingletonComponent<TopHUDController>.Instance.BackButtonFiredResponse -= MovePanelBackToPonies;
			FlowManager.Instance.OnBackButtonPressed = null;
			FlowManager.Instance.OnBackButtonPressed = GoBackToOverworldView;

			m_BoostSlotObserver.DestroyAllBoostsInSlot(StartTransitionToPonies);
		}

		private bool m_DidSnapOnRedirect;
		private bool m_IsPonySelectionDone;

		/// <summary>
		/// The pony items are refreshed as the panel slides back, so pony availability reflects the
		/// boost panel's changes.
		/// </summary>
		private void StartTransitionToPonies()
		{
			m_Transitionner.Play(false, false);
			m_ItemControllers.Refresh();
		}

		/// <summary>
		/// True means the boost panel is shown. The hint timer is reset to the drag delay on each
		/// switch.
		/// </summary>
		private void SwitchPonyBoostTouches(bool isHidden)
		{
			SetAllPocketPoniesTouches(isHidden);
			SetAllBoostTouches(!isHidden);
			m_IsInPonySelectionScreen = !isHidden;
			m_InactivityTimer.StartTime = m_DragHintTime;
			RestartInactivityTimer();
		}

		/// <summary>
		/// Hides or shows pony touchables both in the item controllers and in every pony placed in
		/// slots.
		/// </summary>
		private void SetAllPocketPoniesTouches(bool isHidden)
		{
			m_ItemControllers.DisablePonyTouches(isHidden);
			PocketPonyCPTouchableComponent[] allTouchPonies = m_PoniesSlotObserver.transform.GetComponentsInChildren<PocketPonyCPTouchableComponent>();
			for (int i = 0; i < allTouchPonies.Length; i++)
				allTouchPonies[i].IsHidden = isHidden;
		}

		/// <summary>
		/// Boost touchables are searched under the pony slot observer, since placed boosts sit
		/// under the slotted ponies.
		/// </summary>
		private void SetAllBoostTouches(bool isHidden)
		{
			m_ItemControllers.DisableBoostTouches(isHidden);
			BoostCPTouchableComponent[] allTouchBoosts = m_PoniesSlotObserver.transform.GetComponentsInChildren<BoostCPTouchableComponent>();
			for (int i = 0; i < allTouchBoosts.Length; i++)
				allTouchBoosts[i].IsHidden = isHidden;
		}

		/// <summary>
		/// Ignored while the upsell is shown. Arriving at boosts sets up the boost slots and shows
		/// the upsell unless the boost tutorial starts. Arriving back at ponies clears slotted
		/// ponies and re-allows OnFinishedPonySelection. Touches are re-enabled either way.
		/// </summary>
		private void OnPanelAnimationComplete(bool isShowingBoosts)
		{
			if (m_PonyUpsellShowing)
				return;

			if (isShowingBoosts)
			{
				m_BoostSlotObserver.InitializeBoostSlots();

				if (!m_BoostSelection.TryStart(this))
					m_BoostUpsell.Show();

				SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
			}
			else
			{
				m_PoniesSlotObserver.DestroyAllPonies();
				m_SortButton.Show();
				m_IsPonySelectionDone = false;
				SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
			}
		}

		private CallbackWrapper m_PurchaseCallback;

		/// <summary>
		/// Copies the selections into the definition and marks each slot's original pony as
		/// equipped. Boosts are not spent while the boost tutorial runs. The Discord NPC uses its
		/// own flow action.
		/// </summary>
		private void GoToChallenge()
		{
			RemoveSave();
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			m_ChallengeDefinition.SelectedPonies = m_ItemControllers.SelectedPonies;
			m_ChallengeDefinition.SelectedBoosts = m_ItemControllers.SelectedBoosts;
			for (int i = 0; i < m_ChallengeDefinition.PonySlots.Count; i++)
			{
				if (m_ChallengeDefinition.PonySlots[i].OriginalPony != (string)ePocketPonyId.NONE)
				{
					PocketPonyProgression ponyProgression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression((ePocketPonyId)m_ChallengeDefinition.PonySlots[i].OriginalPony);
					ponyProgression.SetAsEquipped();
				}
			}
			parameters.Add("ChallengeDefinition", m_ChallengeDefinition);

			if (!m_BoostSelection.IsStarted)
				SpendBoosts(m_ItemControllers.SelectedBoosts);

			if (!m_IgnoreBoostScreen)
				AudioManager.Instance.PlayMusic(m_PlayJingle, false, 1f, true, 0);

			if (m_ChallengeDefinition.NPCId == Overworld.eOverworldNPCId.DISCORD)
				FlowManager.Instance.TriggerAction("GO_TO_DISCORD_CHALLENGE", parameters);
			else
				FlowManager.Instance.TriggerAction(FlowConstants.GO_TO_CHALLENGE, parameters);
		}

		/// <summary>
		/// Spends one unit per selected entry, so a boost type listed twice is spent twice.
		/// </summary>
		private void SpendBoosts(List<string> selectedBoosts)
		{
			foreach (string boostType in selectedBoosts)
			{
				// Spend a boost
				BoostCurrencyManager.SpendFunds(CHALLENGE_PREP, 1, 1, (eBoostType)boostType);
			}
		}

		/// <summary>
		/// The save state is dropped so a later load does not reuse this challenge.
		/// </summary>
		private void GoBackToOverworldView()
		{
			RemoveSave();
			FlowManager.Instance.TriggerAction("GO_TO_OVERWORLD");
		}

		#region Hint Management

		/// <summary>
		/// Every restart first cancels visible hints, so a hint never overlaps a new countdown.
		/// </summary>
		private void RestartInactivityTimer()
		{
			StopHints();
			m_InactivityTimer.Start();
		}

		private void StopHints()
		{
			SingletonComponent<HintManager>.Instance.StopHint(DRAG_HINT_ID);
			SingletonComponent<HintManager>.Instance.StopHint(RIPPLE_HINT_ID);
			m_InactivityTimer.Stop();
		}

		/// <summary>
		/// On the pony panel, the first empty, equippable, unlocked slot with a visible available
		/// pony gets a drag hint, and the timer restarts when it ends. If no slot qualifies, the
		/// timer is not restarted. On the boost panel the drag and ripple hints alternate, and a
		/// drag hint that cannot play falls through to the ripple.
		/// </summary>
		private void PlayHint()
		{
			if (PlayHints)
			{
				// Pony Finding Hint Update
				if (m_IsInPonySelectionScreen == true)
				{
					if (m_PoniesSlotObserver.AllSlotsFilled == false)
					{
						// Get available ponies
						Vector3 ponyPosition = Vector3.zero;
						for (int i = 0; i < NUMBER_OF_SLOTS; i++)
						{
							ChallengePrepItemSlot slot = m_PoniesSlotObserver.GetSlot(i);

							if (slot != null && slot.ItemInSlot == null && slot.IsEquippable == true && slot.IsLocked == false &&
								i < AvailablePoniesPerSlot.Count && GetGetPonyPosition(AvailablePoniesPerSlot[i], ref ponyPosition))
							{
								SingletonComponent<HintManager>.Instance.PlayDragHint(DRAG_HINT_ID, ponyPosition, slot.ItemTransform.position, 0, 1.0f, () => { m_InactivityTimer.Start(); }, "GUI");
								return;
							}
						}
					}
				}
				else
				{
					if (m_IsShowingBoostDragHint)
					{
						m_IsShowingBoostDragHint = false;

						// Try to play drag hint from a random available boost
						PocketPonyCPTouchableComponent randomSlot = RandomPonyTouchableWithoutBoost();
						if (randomSlot != null)
						{
							BoostCPTouchableComponent randomBoost = RandomBoostTouchable();
							if (randomBoost != null)
							{
								m_InactivityTimer.StartTime = m_DragHintTime;
								SingletonComponent<HintManager>.Instance.PlayDragHint(DRAG_HINT_ID, randomBoost.transform.position, randomSlot.transform.position, 1, 1, () => { m_InactivityTimer.Start(); }, "GUI");
								return;
							}
						}
					}
					PlayRipplePlayHint();
				}
			}
		}

		/// <summary>
		/// Resets the alternation and lengthens the next countdown to the ripple delay.
		/// </summary>
		private void PlayRipplePlayHint()
		{
			m_IsShowingBoostDragHint = true;
			m_InactivityTimer.StartTime = m_RippleHintTime;
			SingletonComponent<HintManager>.Instance.PlayRippleHint(RIPPLE_HINT_ID, m_NextButton.transform.position, 1, 5f, () => { m_InactivityTimer.Start(); }, "GUI", 0, float.MinValue);
		}

		/// <summary>
		/// Returns the position of the first visible display pony, in hierarchy order, whose id is
		/// in the set; hintPosition is left unchanged when none matches.
		/// </summary>
		private bool GetGetPonyPosition(HashSet<ePocketPonyId> ponyIds, ref Vector3 hintPosition)
		{
			DisplayPonyPrep[] childPonies = m_ItemControllers.PonyScrollItemController.ItemContainersParent.GetComponentsInChildren<DisplayPonyPrep>();
			for (int i = 0; i < childPonies.Length; i++)
			{
				if (ponyIds.Contains(childPonies[i].PonyId) && childPonies[i].IsPonyVisualVisible)
				{
					hintPosition = childPonies[i].PonyVisualPosition;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns null when every selected pony has a boost. Random.Range with ints excludes the
		/// upper bound, so the pick stays within the list.
		/// </summary>
		private PocketPonyCPTouchableComponent RandomPonyTouchableWithoutBoost()
		{
			List<int> ponySlotWithoutBoosts = m_ItemControllers.GetPonySlotsWithoutBoosts();

			if (ponySlotWithoutBoosts.Count == 0)
				return null;

			return m_PoniesSlotObserver.GetPonyAtSlot((ePocketPonyId)m_ItemControllers.SelectedPonies[ponySlotWithoutBoosts[UnityEngine.Random.Range(0, ponySlotWithoutBoosts.Count)]]);
		}

		private BoostCPTouchableComponent RandomBoostTouchable()
		{
			List<BoostCPTouchableComponent> availableBoosts = m_ItemControllers.AvailableBoosts;

			if (availableBoosts.Count == 0)
				return null;

			return availableBoosts[UnityEngine.Random.Range(0, availableBoosts.Count)];
		}
		#endregion

		/// <summary>
		/// Logs telemetry only when leaving through GO_TO_CHALLENGE, skipping NONE entries among
		/// the ponies and boosts.
		/// </summary>
		private void LogTelemetryEvents()
		{
			if (string.Compare(FlowManager.Instance.LastUsedActionKey, FlowConstants.GO_TO_CHALLENGE) == 0)
			{
				foreach (string pony in m_ChallengeDefinition.SelectedPonies)
				{
					if (!pony.Equals((string)ePocketPonyId.NONE))
						Telemetry.Challenge_Pony_Equipped(pony.EnumToAssetName());
				}

				foreach (string boost in m_ChallengeDefinition.SelectedBoosts)
				{
					if (!boost.Equals((string)eBoostType.NONE))
						Telemetry.Challenge_Boost_Equipped(boost.EnumToAssetName());
				}
			}
		}

		/// <summary>
		/// Unsubscribes first so the later button fires once. m_PonyUpsellShowing is cleared after
		/// MovePanelToBoosts, so that call still skips re-hiding the sort button.
		/// </summary>
		private void FinishUpsell()
		{
			m_PonyUpsell.LaterButton.ButtonFiredResponse -= FinishUpsell;
			m_PonyUpsell.ResetBarLayer();
			m_UpsellTransitionner.FinishUpsell(() => { m_PonyUpsell.gameObject.SetActive(false); });
			m_PonyUpsell.HideArrow();
			MovePanelToBoosts();
			m_PonyUpsellShowing = false;
		}

		#region FTUX
		/// <summary>
		/// Also called by the faint tutorial on failure, restoring the touches that CheckForFTUX's
		/// flow left disabled.
		/// </summary>
		private void OnFaintedFtuxFail()
		{
			SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
			m_WillDoFaintFtux = false;
		}

		#endregion FTUX

		#region Observer Pattern
		/// <summary>
		/// Touch begin on the pony scroller stops hints and touch end restarts the timer. On scroll
		/// finish with the faint tutorial pending, the fainted pony's visual and the fail callback
		/// are sent through a game event, and the method returns without restarting the timer.
		/// </summary>
		public override void OnNotify(ISubject subject, object args)
		{
			base.OnNotify(subject, args);
			if (subject as ScrollItemController == m_ItemControllers.PonyScrollItemController)
			{
				var scrollTouchToggle = args as ScrollTouchController;
				if (scrollTouchToggle != null)
				{
					if (scrollTouchToggle.TouchState == ScrollTouchController.TouchStates.TouchBegin)
					{
						StopHints();
					}
					else if (scrollTouchToggle.TouchState == ScrollTouchController.TouchStates.TouchEnd)
					{
						RestartInactivityTimer();
					}
				}
				else if (args is BaseItemController.eNotifyState)
				{
					var notifyState = (BaseItemController.eNotifyState)args;
					if (notifyState == BaseItemController.eNotifyState.SCROLL_FINISHED)
					{
						if (m_WillDoFaintFtux)
						{
							// The flag is cleared before firing, so later scroll-finished
							// notifications do not fire the event again; an out-of-range index
							// takes the failure path.
							if (m_ItemControllers.PonyScrollItemController.ScrollData.ComponentList.Count > m_FaintedFtuxIndex)
							{
								CPScrollDataItemPony pony = (CPScrollDataItemPony)m_ItemControllers.PonyScrollItemController.ScrollData.ComponentList[m_FaintedFtuxIndex];
								if (pony != null)
								{
									Action failCallback = OnFaintedFtuxFail;
									m_WillDoFaintFtux = false;
									
									GameEvents.Fire(GameEvent.OnFaintedPonyOnScreen, this, new object[] { pony.PonyVisuals.Visual, failCallback });
									return;
								}
							}
							
							OnFaintedFtuxFail();
						}

						RestartInactivityTimer();

						// The Discord single-pony context starts after each finished scroll,
						// except when the faint tutorial took over.
						if (m_SinglePonyContext != null)
							m_SinglePonyContext.StartContext();
					}
				}
			}
		}
		#endregion
	}
}
