/*
 * Drives the character dialog screen as a flow context. Initialize reads the location and NPC ids
 * from the flow parameters and finds the first challenge entity at that location for that NPC that
 * has missions. It then uses that entity to set up the characters, the mission scroller panels,
 * the name label and the grinding FTUX. When the inactivity timer fires, PlayInactivityHint puts a
 * ripple hint on the open bubble's next button or on the last available mission's play button.
 * Update ticks that timer and moves the hint to the play button while no bubble is open. Scroll
 * completion is forwarded to the current CharacterDialogState, and EndFlow chooses the next flow
 * action from save flags and payoff state.
 */
using TelraTia.CyteTec;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Overworld;

namespace PocketPonies.CharacterDialog
{
  public class CharacterDialogContext : FlowContext
  {
    //Constants
    public const string HINT_ID = "DialogueHint";
    /// <summary>
    /// Filled in Initialize with the gameboard name that eLocationId.LocationGameboard maps from
    /// the current location, giving the sprite name passed to m_Board.SwitchSprite.
    /// </summary>
    private const string GAMEBOARD_FORMAT = "GameBoard_{0}";
    private const string PLAYER_EXPRESSIONS_PATH_FORMAT = "SpriteAtlases/Scenes/DialogScreen/PlayerExpressions/{0}/{0}Data";
    private const float DEFAULT_DIALOGUE_INACTIVITY_TIME = 15f;
    /// <summary>
    /// Speed for the scroll that OnMissionStartTriggered starts when a mission is triggered from a
    /// panel that is not the selected one.
    /// </summary>
    private const float REVEAL_SCROLL_SPEED = 1200f;
    private const string NPC_PATH_FORMAT = "Animations/DialogExpressions/{0}Expressions/Prefab/{0}Expressions";
    private const string PLAYER_PATH_FORMAT = "Prefabs/Scenes/CharacterDialog/AvatarAnimations/{0}_DialogueAnimation";
    /// <summary>
    /// EndFlow compares this with the loaded dialog object's name to route to the final payoff
    /// while the master payoff has not been seen.
    /// </summary>
    private const string FINAL_PAYOFF_DIALOG_NAME = "TWILIGHT_SPARKLE_Stage1_End";

    //Static ReadOnly
    public static readonly Hashtable ANIMATION_PROPERTIES = new Hashtable()
    {
        { PelviMex.eAnimationParameters.WRAP_MODE, WrapMode.Loop },
    };

    //SerializedFields

    [TypeSafeEnum(typeof(CharacterDialog.eCharacterDialogStateId))]
    [SerializeField]
    [Header("Start State")]
    private string m_StartStateId;

    //Bubbles
    [Header("Bubbles")]
    [SerializeField]
    private DialogBubbleController m_BubbleController;
    [SerializeField]
    private DialogObjectLoader m_DialogLoader;

    //NPC
    [Header("NPC")]
    [SerializeField]
    private DialogCharacter m_DialogNPC;

    //Scroller
    [Header("Scroller")]
    [SerializeField]
    private UIPanel m_ScrollerPanel;
    [SerializeField]
    private MissionPanelScrollData m_MissionScrollData;
    [SerializeField]
    private ScrollItemController m_MissionItemController;

    //Assets
    [Header("Assets")]
    [SerializeField]
    private DialogCharacter m_DialogPlayer;
    [SerializeField]
    private AlriLix m_Board;

    //UI
    [Header("UI")]
    [SerializeField]
    private QuestItemUI m_QuestUI;
    [SerializeField]
    private QuestItemPayoff m_QuestItemPayoff;

    //FTUX
    [Header("FTUX")]
    [SerializeField]
    private GrindingFTUXController m_GrindingFTUXController;
    [SerializeField]
    private GameBoardReveal m_BoardReveal;

    //NPC Name
    [Header("NPC Name")]
    [SerializeField]
    private CharacterDialogNPCName m_NPCName;

    //Private Vars
    private eLocationId m_LocationId = eLocationId.NONE;
    private PocketPonies.Overworld.eOverworldNPCId m_NPCId = PocketPonies.Overworld.eOverworldNPCId.NONE;
    /// <summary>
    /// Stays null unless Initialize receives an NPCId and finds a matching entity with at least one
    /// mission; later setup and EndFlow read it.
    /// </summary>
    private PocketPonies.Overworld.ChallengeEntityData m_ChallengeEntityData; //NPC
    private PelviMex m_Player;
    /// <summary>
    /// Last target of the hint; null means there is nothing to place, so Update and
    /// PlayInactivityHint skip the HintManager call.
    /// </summary>
    private Vector3? m_HintPosition = null;

    /// <summary>
    /// True from when PlayInactivityHint starts a ripple hint until that hint's completion callback
    /// clears it; Update only repositions the hint during this window.
    /// </summary>
    private bool m_CanUpdateHintPosition = false;
    private bool m_HasPayoff = false;
    /// <summary>
    /// Only EnableInactivityHint writes this, and RestartInactivityHint checks it before starting
    /// the timer.
    /// </summary>
    private bool m_InactivityHintEnabled;

    /// <summary>
    /// PlayInactivityHint becomes its done callback in Initialize, and only when an NPCId parameter
    /// is present.
    /// </summary>
    private Timer m_InactivityTimer = new Timer(0, false);

    public bool IsFromDebug { get; set; }

    public DialogBubbleController BubbleController { get { return m_BubbleController; } }
    public DialogObjectLoader DialogLoader { get { return m_DialogLoader; } }

    public DialogCharacter DialogNPC { get { return m_DialogNPC; } }

    public DialogCharacter DialogPlayer { get { return m_DialogPlayer; } }

    public UIPanel ScrollerPanel { get { return m_ScrollerPanel; } }

    public MissionPanelScrollData MissionScrollData { get { return m_MissionScrollData; } }

    public ScrollItemController MissionItemController { get { return m_MissionItemController; } }

    public AlriLix Board { get { return m_Board; } }

    public QuestItemUI QuestUI { get { return m_QuestUI; } }

    public QuestItemPayoff QuestItemPayoff { get { return m_QuestItemPayoff; } }

    public GrindingFTUXController GrindingFTUXController { get { return m_GrindingFTUXController; } }

    public GameBoardReveal BoardReveal { get { return m_BoardReveal; } }

    public eLocationId LocationId { get { return m_LocationId; } }

    public PocketPonies.Overworld.eOverworldNPCId NPCId { get { return m_NPCId; } }

    public PocketPonies.Overworld.ChallengeEntityData ChallengeEntityData { get { return m_ChallengeEntityData; } }

    public Timer InactivityTimer { get { return m_InactivityTimer; } }

    /// <summary>
    /// Null when the current state is not a CharacterDialogState, which OnScrollerFinished checks
    /// before forwarding.
    /// </summary>
    private CharacterDialogState CharacterDialogState { get { return m_CurrentState as CharacterDialogState; } }

    protected override string StartStateId { get { return m_StartStateId; } }

    public bool HasPayoff { get { return m_HasPayoff; } }

    protected override void Update()
    {
      base.Update();

      if (m_InactivityTimer != null)
      {
        m_InactivityTimer.Update();
      }

      if (m_CanUpdateHintPosition)
      {
        int lastAvailableMission = m_MissionScrollData.GetLastAvailableMission();

        // While a bubble is open, or no mission is available (a negative index), the hint keeps its
        // last position.
        if (lastAvailableMission >= 0 && m_BubbleController.GetCurrentDialogueBubble() == null)
        {
          m_HintPosition = m_MissionScrollData.MissionItems[lastAvailableMission].Panel.PlayButtonPosition;
        }

        if (m_HintPosition.HasValue)
        {
          // Sends the position every frame while the window is open, even when it has not changed.
          SingletonComponent<HintManager>.Instance.UpdateHintPosition(HINT_ID, m_HintPosition.Value, true);
        }
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      // Matches the Register in Initialize; OnMissionStartTriggered also unregisters once a
      // challenge is launched, so this covers leaving the screen without starting one.
      GameEvents.Unregister(GameEvent.OnMissionStartTriggered, this);
    }

    public override void Initialize(Dictionary<string, object> parameters)
    {
      base.Initialize(parameters);

      // Cached once here; EndFlow reads this cached value rather than asking the payoff wrapper
      // again.
      m_HasPayoff = Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.HasPayoff;

      if (parameters.ContainsKey("LocationId"))
      {
        m_LocationId = (eLocationId)parameters["LocationId"].ToString();
      }

      if (parameters.ContainsKey("NPCId"))
      {
        // Uses m_LocationId, so LocationId is read first; without a LocationId parameter the
        // lookup runs with NONE.
        m_NPCId = (PocketPonies.Overworld.eOverworldNPCId)parameters["NPCId"].ToString();
        PocketPonies.Overworld.LocationData locationData = Singleton<LocationManager>.Instance.GetLocation(m_LocationId);

        if (locationData != null)
        {
          PocketPonies.Overworld.ChallengeEntityData challengeEntityData = null;

          // Takes the first entity in list order whose NPC matches and has at least one mission;
          // entries for the same NPC with no missions are passed over.
          for (int i = 0; i < locationData.AllChallengeEntityDatas.Count; i++)
          {
            challengeEntityData = locationData.AllChallengeEntityDatas[i];
            if (challengeEntityData.NPCId == m_NPCId && challengeEntityData.MissionDatas.Count > 0)
            {
              m_ChallengeEntityData = challengeEntityData;
              break;
            }
          }
        }

        m_InactivityTimer.m_OnDone = new Timer.OnDone(PlayInactivityHint);
      }

      // Defaults to the start dialog only when no payoff is pending; the FTUX check below can
      // still switch it to the end dialog.
      m_DialogLoader.IsStart = !Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.HasPayoff;

      m_DialogNPC.Initialize(m_NPCId, NPC_PATH_FORMAT);

      m_QuestUI.Initialize();

      m_MissionScrollData.InstantiatePanels(m_ChallengeEntityData);

      m_DialogPlayer.Initialize(Singleton<AvatarProgression>.Instance.PlayerId, PLAYER_PATH_FORMAT);

      // The location id must be a key of LocationGameboard; the board then starts fully
      // transparent.
      m_Board.SwitchSprite(string.Format(GAMEBOARD_FORMAT, eLocationId.LocationGameboard[m_LocationId]));
      m_Board.Alpha = 0f;
      // Forces the end dialog once the diorama pony reveal FTUX has been seen, provided the last
      // NPC dialog FTUX is unseen or the hallway FTUX flag is set.
      if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX || SaveManager.Instance.Hallway1FTUX)
      {
        if (SaveManager.Instance.HasSeenDioramaPonyRevealFTUX)
        {
          m_DialogLoader.IsStart = false;
        }
      }

      GameEvents.Register(GameEvent.OnMissionStartTriggered, this);

      // Runs after InstantiatePanels so the mission items it walks already exist.
      ResetScrollController();
      // Registering as an observer is what lets OnNotify receive the scroller's SCROLL_FINISHED
      // notice.
      m_MissionItemController.RegisterObserver(this);

      // NPC's name
      m_NPCName.Initialize(m_ChallengeEntityData);

      // FTUX Controllers
      m_GrindingFTUXController.SetCurrentNPCsMissions(m_ChallengeEntityData.MissionIds);
    }

    public override void LoseFocus(Dictionary<string, object> parameters)
    {
      base.LoseFocus(parameters);

      // Stops any hint and the timer, and keeps GainFocus from restarting them until the hint is
      // re-enabled.
      EnableInactivityHint(false);
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
      base.GainFocus(parameters);

      RestartInactivityHint();
    }

    /// <summary>
    /// If no scroll is running right after ScrollTo, the finish handler runs at once; otherwise it
    /// arrives later through OnNotify when the scroller reports SCROLL_FINISHED.
    /// </summary>
    public void TryScrollToPanel(float scrollSpeed, string itemId)
    {
      m_MissionItemController.ScrollTo(scrollSpeed, itemId, true, false);

      if (!m_MissionItemController.IsScrolling)
      {
        OnScrollerFinished();
      }
    }

    private void OnScrollerFinished()
    {
      if (CharacterDialogState != null)
      {
        CharacterDialogState.OnScrollerFinished();
      }
    }

    /// <summary>
    /// The hint target is chosen in order: the open bubble's next button, then the last available
    /// mission's play button, and otherwise no hint is played.
    /// </summary>
    public void PlayInactivityHint()
    {
      m_HintPosition = null;
      DialogBubble activeBubble = m_BubbleController.GetCurrentDialogueBubble();

      if (activeBubble != null)
      {
        m_HintPosition = activeBubble.BubbleContent.NextButtonPosition;
      }
      else if (m_MissionScrollData != null)
      {
        int lastAvailableMission = m_MissionScrollData.GetLastAvailableMission();

        if (lastAvailableMission >= 0)
        {
          m_HintPosition = m_MissionScrollData.MissionItems[lastAvailableMission].Panel.PlayButtonPosition;
        }
      }

      if (m_HintPosition.HasValue)
      {
        // The completion callback closes the update window so Update stops moving the hint once it
        // ends.
        SingletonComponent<HintManager>.Instance.PlayRippleHint(HINT_ID, m_HintPosition.Value, 0, 5f, () =>
        {
          m_CanUpdateHintPosition = false;
        }, "GUI", 0, float.MinValue);
        m_CanUpdateHintPosition = true;
      }
    }

    public void RestartInactivityHint()
    {
      if (m_InactivityHintEnabled)
      {
        // Restarting the timer and stopping the visible hint means the hint returns only after the
        // timer runs out again.
        m_InactivityTimer.Start();
        SingletonComponent<HintManager>.Instance.StopHint(HINT_ID);
      }
    }

    /// <summary>
    /// Reveals all panels and scales them up, resets the scroll controller, then scales them back
    /// down and hides them, undoing the two steps in reverse order.
    /// </summary>
    public void ResetScrollController()
    {
      m_MissionScrollData.ToggleRevealPanels(m_ChallengeEntityData, true);

      for (int i = 0; i < m_MissionScrollData.MissionItems.Count; i++)
      {
        m_MissionScrollData.MissionItems[i].Panel.SetScale(true);
      }

      m_MissionItemController.ResetScrollController();

      for (int i = 0; i < m_MissionScrollData.MissionItems.Count; i++)
      {
        m_MissionScrollData.MissionItems[i].Panel.SetScale(false);
      }

      m_MissionScrollData.ToggleRevealPanels(m_ChallengeEntityData, false);
    }

    public void EndFlow()
    {
      SingletonComponent<HintManager>.Instance.StopHint(HINT_ID);

      // Branches are tried in order and only the first match acts.
      if (SaveManager.Instance.Hallway1FTUX)
      {
        // Case: Player has not seen the last NPC dialog yet
        if (!SaveManager.Instance.HasSeenLastNpcDialogFTUX)
        {
          // Only the first returned entity is checked, cast to ChallengeEntityData and compared
          // with the TWILIGHT_SPARKLE NPC id.
          List<PocketPonies.Overworld.EntityData> nextAvailableEntityDatas = PocketPonies.Overworld.OverworldPathfindingUtilities.GetNextUnlockedEntityDatas((string)m_LocationId);

          // case: Next available NPC is Twilight.
          if (((PocketPonies.Overworld.ChallengeEntityData)nextAvailableEntityDatas[0]).NPCId == (string)PocketPonies.Overworld.eOverworldNPCId.TWILIGHT_SPARKLE)
          {
            // Restarts the flow with the start dialog; if the next NPC is another one, this branch
            // triggers no action at all.
            m_DialogLoader.IsStart = true;

            StartFlow();
          }
        }
        else
        {
          // The hallway flag is cleared before leaving, so a later EndFlow does not take this
          // branch again.
          SaveManager.Instance.Hallway1FTUX = false;
          FlowManager.Instance.TriggerAction("GO_TO_OVERWORLD", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
      }
      else if (m_DialogLoader.DialogObject != null && m_DialogLoader.DialogObject.name == FINAL_PAYOFF_DIALOG_NAME && !SaveManager.Instance.HasSeenMasterPayoff)
      {
        FlowManager.Instance.TriggerAction("GO_TO_FINAL_PAYOFF", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
      }
      else if (m_ChallengeEntityData.MissionDatas[0] != null && m_ChallengeEntityData.MissionDatas[0].IsMaster && m_HasPayoff && string.Compare(Singleton<PocketPonies.Challenge.Payoff.PayoffWrapper>.Instance.LasPlayedMissionId, m_ChallengeEntityData.MissionDatas[0].MissionId) == 0
          && Singleton<MissionProgressionManager>.Instance.GetMissionProgression(m_ChallengeEntityData.MissionDatas[0].MissionId).IsNewlyCompleted)
      {
        // Taken when the NPC's first mission is a master mission, a payoff was pending at
        // Initialize, the last played mission id matches it exactly (Compare returns 0), and that
        // mission is newly completed.
        FlowManager.Instance.TriggerAction("GO_TO_MAP", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
      }
      else
      {
        FlowManager.Instance.TriggerAction("GO_TO_OVERWORLD", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
      }
    }

    public void OnBackButtonFired()
    {
      // The back button goes through the slide-out state instead of ending the flow directly.
      SetCurrentState(eCharacterDialogStateId.PANEL_SLIDE_OUT_STATE);
    }

    /// <summary>
    /// Always stops the current hint and the timer, whatever isActive is; enabling only lets a
    /// later RestartInactivityHint start the timer.
    /// </summary>
    public void EnableInactivityHint(bool isActive)
    {
      SingletonComponent<HintManager>.Instance.StopHint(HINT_ID);
      m_InactivityTimer.Stop();
      m_InactivityHintEnabled = isActive;
    }

    /// <summary>
    /// Raised through GameEvents with the mission panel item as sender and its play button position
    /// as args[0].
    /// </summary>
    private void OnMissionStartTriggered(object sender, params object[] args)
    {
      MissionPanelScrollDataItem panelItem = sender as MissionPanelScrollDataItem;

      if (panelItem != null)
      {
        int panelIndex = m_MissionScrollData.GetIndex(panelItem.ItemId);

        // A tap on an unselected panel scrolls to it first; while that scroll runs the method
        // returns, and the event stays registered so a later trigger can start the mission.
        if (panelIndex != m_MissionItemController.SelectedIndex)
        {
          m_MissionItemController.ScrollTo(REVEAL_SCROLL_SPEED, panelIndex, true, false);

          if (m_MissionItemController.IsScrolling)
          {
            return;
          }
        }

        // Unregistering here keeps further triggers from launching a second challenge.
        GameEvents.Unregister(GameEvent.OnMissionStartTriggered, this);

        PocketPonies.Challenge.ChallengeDefinition challengeDef = null;
        // The DISCORD NPC builds its challenge without an NPC id and goes to the wheel game mode;
        // every other NPC goes to challenge prep.
        if (m_NPCId == PocketPonies.Overworld.eOverworldNPCId.DISCORD)
        {
          challengeDef = PocketPonies.Discord.Challenge.ChallengeDefinition.CreateChallenge(m_LocationId, panelItem.MissionData, new List<string>(), new List<string>());
        }
        else
        {
          challengeDef = PocketPonies.Challenge.ChallengeDefinition.CreateChallenge(m_LocationId, m_NPCId, panelItem.MissionData, new List<string>(), new List<string>());
        }

        // args[0] must be a boxed Vector3, or this cast throws.
        Vector3 playButtonPosition = (Vector3)args[0];
        SingletonComponent<HintManager>.Instance.StopHint(HINT_ID);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("ChallengeDefinition", challengeDef);
        parameters.Add("PlayButtonPosition", playButtonPosition);

        if (m_NPCId == PocketPonies.Overworld.eOverworldNPCId.DISCORD)
        {
          FlowManager.Instance.TriggerAction("GO_TO_WHEEL_GAME_MODE", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);

        }
        else
        {
          FlowManager.Instance.TriggerAction(FlowConstants.GO_TO_CHALLENGE_PREP, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
      }
    }

    /// <summary>
    /// Only a ScrollItemController sending SCROLL_FINISHED is forwarded to the current state; other
    /// notifications go to the base class alone.
    /// </summary>
    public override void OnNotify(ISubject subject, object args)
    {
      base.OnNotify(subject, args);

      if (subject is ScrollItemController && args is BaseItemController.eNotifyState)
      {
        BaseItemController.eNotifyState notificationType = (BaseItemController.eNotifyState)args;
        if (args != null && notificationType == BaseItemController.eNotifyState.SCROLL_FINISHED)
        {
          OnScrollerFinished();
        }
      }
    }
  }
}
