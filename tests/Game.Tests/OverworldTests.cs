using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.Payoff;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.CharacterDialog;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using TelraTia.Voiceovers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>F13-F15: the overworld, the character dialog and the FTUX helpers, on scenes wired as their files would be.</summary>
public class OverworldTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public OverworldTests()
  {
    SceneManager.sceneLoaded += OverworldScenes.Wire;
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    SaveManager.Instance.Hallway1FTUX = false;
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= OverworldScenes.Wire;
    if (!Singleton<AvatarProgression>.IsInstanceNull) AvatarProgression.Instance.Clear();
    base.Dispose();
  }

  static bool Settled(System.Func<bool> condition, int frames = 300) { return Wiring.RunUntil(() => !Flow.IsBusy && condition(), frames); }

  /// <summary>The view on top once shown (the flow takes no action while it loads, nor while the loading screen goes).</summary>
  static T Top<T>() where T : View
  {
    Assert.True(Settled(() => Flow.CurrentView is T));
    Frames(10);
    Assert.True(Settled(() => Flow.CurrentView is T));
    return (T)Flow.CurrentView;
  }

  /// <summary>The first hallway's tutorial dialogs already played.</summary>
  static void PastTutorialDialogs() { SaveManager.Instance.TwilightSparkleChallengeDialogFTUX = SaveManager.Instance.TwilightSparklePostChallengeFTUX = false; }

  static T Open<T>(string action, Dictionary<string, object> parameters = null) where T : View
  {
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled(() => true));
    Assert.True(Flow.TriggerAction(action, parameters));
    return Top<T>();
  }

  static CharacterDialogView OpenDialog() { return Open<CharacterDialogView>("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", "TWILIGHT_SPARKLE" } }); }

  static Location Location(OverworldView view) { return (Location)view.Get("m_Location"); }

  static void Tap(Component owner, string button = "m_Button") { ((UIButton)owner.Get(button)).OnButtonFire(); }

  /// <summary>The lines of the dialog, each one's next button pressed once it can fire.</summary>
  static List<string> ReadLines(CharacterDialogContext dialog)
  {
    List<string> lines = new List<string>();
    for (DialogBubble bubble; (bubble = dialog.BubbleController.GetCurrentDialogueBubble()) != null;)
    {
      lines.Add(bubble.LocalizationKey);
      Assert.True(Wiring.RunUntil(() => bubble.BubbleContent.CanFireNextButton, 60));
      Tap(bubble.BubbleContent, "m_NextButton");
    }
    return lines;
  }

  [Fact] // F13: the overworld places the location's characters in order and the player at its start, the next
  // mission's character followed by an icon (none for a character whose missions the player's ponies cannot do); idle for
  // 15 s, a hint shows the way to it; a tap on a character walks the player there and opens its dialog
  public void The_overworld_places_the_location_and_a_tap_on_a_character_opens_its_dialog()
  {
    PastTutorialDialogs();
    OverworldView view = Open<OverworldView>("GO_TO_OVERWORLD");
    Location location = Location(view);
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "RAINBOW_DASH" }, location.AllChallengeEntities.Select(entity => (string)entity.Data.NPCId));
    Assert.Equal(new[] { 0f, 600f }, location.AllChallengeEntities.Select(entity => entity.transform.localPosition.x));
    Assert.Equal(new Vector3(-600, 0, 0), AvatarProgression.Instance.Position);
    HintIcon icon = Assert.Single(view.NavigationHintController.OffscreenNavigationHints);
    Assert.Same(location.AllChallengeEntities[0], icon.Entity);
    Assert.Equal(new EntityBase[] { icon.Entity, location.AllEntities.OfType<DoorEntity>().Single() }, // the open door's own icon, none on Rainbow Dash
      view.NavigationHintController.AllNavigationHints.Select(hint => hint.Entity));
    ((Transform)view.Get("m_HintRightAnchor")).position = new Vector3(300, 0, 0);
    Frames(15 * 30 + 5);
    TelraTia.GUIControl.TapHoldHint idle = Object.FindObjectOfType<TelraTia.GUIControl.TapHoldHint>();
    Assert.True(idle.IsPlayingHint);
    Assert.Equal(300, idle.transform.position.x);

    Tap(location.AllChallengeEntities[0]);
    Frames(1);
    Assert.True(location.Player.transform.position.x > -600);
    CharacterDialogView dialog = Top<CharacterDialogView>();
    Assert.Equal("TWILIGHT_SPARKLE", dialog.GetComponentInChildren<CharacterDialogContext>().NPCId);
    Assert.Equal(Vector3.zero, AvatarProgression.Instance.Position);
  }

  [Fact] // F13: the hallway's door (from the location's data) walks the player to it on a tap and reloads the overworld through it:
  // the pony comes out at the door and walks on to where the door leaves it
  public void A_tap_on_the_door_reloads_the_overworld_through_it()
  {
    PastTutorialDialogs();
    OverworldView view = Open<OverworldView>("GO_TO_OVERWORLD");
    DoorEntity door = Location(view).AllEntities.OfType<DoorEntity>().Single();
    DoorEntityData data = door.Data;
    Assert.Equal("HALLWAY_1", data.NextLocationId);
    Tap(door);
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "RELOAD"));
    OverworldView reloaded = Top<OverworldView>();
    Assert.NotSame(view, reloaded);
    Assert.Same(data, reloaded.Get("m_InitialDoorData"));
    Assert.True(Wiring.RunUntil(() => Location(reloaded).Player.transform.position == data.TransitionEndTargetPosition));
    Assert.Equal(data.TransitionEndTargetPosition, AvatarProgression.Instance.Position);
  }

  [Fact] // F13, F14, E9: a new player's first hallway: the pony walks to Twilight Sparkle on its own; her welcome reveals the board
  // on its board line, then (no missions shown) opens the first mystery box, the ranking draw; its pony brings the player back to
  // her last tutorial dialog, which ends the tutorial; her next dialog offers MISSION_1, played with that pony
  public void A_new_players_first_tutorial_leads_from_Twilights_welcome_to_a_pony_and_the_first_mission()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire;
    SaveManager.Instance.Hallway1FTUX = true;
    CharacterDialogContext dialog = Open<CharacterDialogView>("GO_TO_CHARACTER_CONFIRMATION").GetComponentInChildren<CharacterDialogContext>();
    Assert.Equal(0f, AvatarProgression.Instance.Position.x);
    GameObject board = ((AlriLix)dialog.BoardReveal.Get("m_TimelineSprite")).gameObject;
    Assert.False(board.activeSelf);
    Assert.Equal(new[] { "TWILIGHT_FTUX_STAGE1_START_LINE1", "TWILIGHT_FTUX_STAGE1_START_LINE2", "TWILIGHT_FTUX_STAGE1_START_LINE3" }, ReadLines(dialog));
    Assert.True(board.activeSelf);

    Assert.Equal(ePocketPonyId.FLUTTERSHY, BoxTests.OpenBox().PonyId);
    dialog = Top<CharacterDialogView>().GetComponentInChildren<CharacterDialogContext>();
    Assert.Equal(new[] { "TWILIGHT_STAGE1FTUX_START_LINE1" }, ReadLines(dialog));
    OverworldView view = Top<OverworldView>();
    Assert.False(SaveManager.Instance.Hallway1FTUX);
    Assert.Empty(dialog.MissionScrollData.MissionItems.FindAll(item => item.Panel.gameObject.activeSelf));

    Tap(Location(view).AllChallengeEntities[0]);
    dialog = Top<CharacterDialogView>().GetComponentInChildren<CharacterDialogContext>();
    ReadLines(dialog);
    Assert.True(Wiring.RunUntil(() => dialog.Get("m_CurrentState") is CharacterDialogPanelSlideInState && !dialog.MissionItemController.IsScrolling));
    Assert.False(dialog.MissionScrollData.MissionItems[0].Panel.IsLocked);
    Tap(dialog.MissionScrollData.MissionItems[0].Panel, "m_PlayButton");
    PocketPonies.ChallengePrep.ChallengePrepView prep = Top<PocketPonies.ChallengePrep.ChallengePrepView>();
    Assert.Contains(prep.ItemControllers.PonyScrollItemController.ItemContainersParent.GetComponentsInChildren<PocketPonies.ChallengePrep.DisplayPonyPrep>(),
      pony => pony.PonyId == ePocketPonyId.FLUTTERSHY && pony.IsUnlocked);
    SceneManager.sceneLoaded -= BoxScenes.Wire;
  }

  [Fact] // F13, E9: Twilight's welcome replayed before the first box opened (the player quit) asks the box's ranking draw once
  public void A_welcome_replayed_before_the_first_box_asks_one_ranking_draw()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire;
    SaveManager.Instance.Hallway1FTUX = true;
    ReadLines(Open<CharacterDialogView>("GO_TO_CHARACTER_CONFIRMATION").GetComponentInChildren<CharacterDialogContext>());
    Assert.True(Settled(() => Flow.CurrentView is MysteryBoxSequenceView));
    ReadLines(OpenDialog().GetComponentInChildren<CharacterDialogContext>());
    Assert.Equal(1, MysteryBoxProbabilityManager.Instance.Get("m_RankingRewards"));
    BoxTests.OpenBox();
    Assert.False(MysteryBoxProbabilityManager.Instance.IsNextRewardRanking);
    SceneManager.sceneLoaded -= BoxScenes.Wire;
  }

  [Fact] // F13: the overworld keeps the top bar off the screen through the first hallway's tutorial: a finger where its gem tally
  // shows opens nothing during Twilight's welcome; once the overworld shows the bar again, the same finger opens the store
  public void The_top_bar_hidden_in_the_tutorial_answers_no_finger_until_shown()
  {
    Vector2 tally = Wiring.ScreenPoint(TopHUDController.Instance.transform.Find("GemCounter/Tally"));
    SaveManager.Instance.Hallway1FTUX = true;
    Open<CharacterDialogView>("GO_TO_CHARACTER_CONFIRMATION");
    Wiring.Tap(tally);
    Assert.False(Settled(() => Flow.LastUsedActionKey == "OPEN_SADDLEBAG_STORE", 30));

    SaveManager.Instance.Hallway1FTUX = false;
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    Top<OverworldView>();
    Wiring.Tap(tally);
    Assert.Equal("OPEN_SADDLEBAG_STORE", Flow.LastUsedActionKey);
  }

  [Fact] // F13, F12: the first hallway's tutorial (the bar hidden by the overworld) left by the device back reaches the map with the
  // bar on the screen: a finger on its gem tally opens the store
  public void The_map_shows_the_bar_the_tutorials_overworld_hid()
  {
    Vector2 tally = Wiring.ScreenPoint(TopHUDController.Instance.transform.Find("GemCounter/Tally"));
    SaveManager.Instance.Hallway1FTUX = true;
    Open<OverworldView>("GO_TO_OVERWORLD");
    Input.Press(KeyCode.Escape);
    Top<MapView>();
    Wiring.Tap(tally);
    Assert.Equal("OPEN_SADDLEBAG_STORE", Flow.LastUsedActionKey);
  }

  [Fact] // F15: at the grinding tutorial's last step, the location entered from the map, once the reminder is done a finger on the
  // bar's avatar opens the rank card
  public void The_grinding_tutorials_reminder_shows_the_bar_when_done()
  {
    Vector2 point = Wiring.ScreenPoint((UIButton)TopHUDController.Instance.Get("m_AvatarButton"));
    PastTutorialDialogs();
    SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_FINAL_VO);
    Flow.Launch("XML/Flow", MapView.NAME, false);
    Top<MapView>();
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    Top<OverworldView>();
    Assert.True(Wiring.RunUntil(() => SaveManager.Instance.GrindingFTUXCount == (int)SaveManager.eGrindingFTUXSteps.COMPLETE));
    Wiring.Tap(point);
    Assert.Equal("GO_TO_PROGRESSION_CARD_POPUP", Flow.LastUsedActionKey);
  }

  [Fact] // F13: the location's tutorial characters are there only during its tutorial (no icons then); after it, with no pony to
  // play the next mission's character's missions, the grinding tutorial moves to its locked mission step
  public void Tutorial_characters_and_icons_follow_the_progression()
  {
    OverworldView view = Open<OverworldView>("GO_TO_OVERWORLD");
    Assert.Equal(3, Location(view).AllChallengeEntities.Count);
    Assert.Empty(view.NavigationHintController.AllNavigationHints);

    PastTutorialDialogs();
    Assert.True(Flow.TriggerAction("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", "RAINBOW_DASH" } }));
    Top<CharacterDialogView>();
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    view = Top<OverworldView>();
    Assert.Equal(2, Location(view).AllChallengeEntities.Count);
    Assert.Equal((int)SaveManager.eGrindingFTUXSteps.PLAY_LOCKED_MISSION_CIRCLE_HINT, SaveManager.Instance.GrindingFTUXCount);
  }

  [Fact] // F13: with a payoff pending the overworld goes to the mission's dialog; once that is seen, the rank card comes over the
  // overworld and ends the payoff; mystery boxes then open the saddlebag
  public void A_pending_payoff_goes_to_the_dialog_then_the_rank_card()
  {
    PastTutorialDialogs();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted = true;
    PayoffWrapper.Instance.OnMissionCompleted("MISSION_1", true, new List<PonySlot>(), eOverworldNPCId.TWILIGHT_SPARKLE);
    Open<CharacterDialogView>("GO_TO_OVERWORLD");
    Assert.Equal("GO_TO_CHARACTER_DIALOG", Flow.LastUsedActionKey);

    PayoffWrapper.Instance.HasSeenDialog = true;
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, 1, eMysteryBoxType.COMMON);
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    RankUpPayoffView rank = Top<RankUpPayoffView>();
    Assert.False(PayoffWrapper.Instance.HasPayoff);
    Assert.False(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted);

    Tap(rank, "m_NextButton");
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "OPEN_SADDLEBAG_PONIES"));
  }

  [Fact] // F14: the dialog (the tutorial's challenge dialog, once) shows the character's lines one by one, each voiced, then the
  // mission panels slide in on the next mission (one whose turn has not come is locked); its play button starts the prep
  public void The_dialog_shows_its_lines_then_the_missions_and_a_mission_starts_the_prep()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("FTUX_TWILIGHT_DIALOG_SO_WHAT", 100, 1, 100, false));
    try
    {
      StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
      CharacterDialogContext dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
      AudioSource voice = SingletonComponent<VoiceoverManager>.Instance.GetComponent<AudioSource>();
      Assert.True(Wiring.RunUntil(() => voice.isPlaying, 30));
      Assert.Equal("FTUX_TWILIGHT_DIALOG_SO_WHAT", voice.clip.name);
      Assert.Equal(new[] { "TWILIGHT_INGAMEFTUX_START_LINE1", "TWILIGHT_INGAMEFTUX_START_LINE2" }, ReadLines(dialog));
      Assert.True(SaveManager.Instance.Load("TWILIGHT_SPARKLE_StageIngameFTUX_Start", false));
      Assert.False(SaveManager.Instance.TwilightSparkleChallengeDialogFTUX);

      Assert.True(Wiring.RunUntil(() => dialog.Get("m_CurrentState") is CharacterDialogPanelSlideInState && !dialog.MissionItemController.IsScrolling));
      Assert.Equal(new[] { false, true }, dialog.MissionScrollData.MissionItems.Select(item => item.Panel.IsLocked));
      Assert.Equal("MISSION_1", dialog.MissionItemController.GetSelectedComponent().ItemId);
      Tap(dialog.MissionScrollData.MissionItems[1].Panel, "m_PlayButton");
      Tap(dialog.MissionScrollData.MissionItems[0].Panel, "m_PlayButton");
      Assert.Equal("GO_TO_CHALLENGE_PREP", Flow.LastUsedActionKey);
      ChallengeDefinition challenge = (ChallengeDefinition)Top<PocketPonies.ChallengePrep.ChallengePrepView>().Get("m_ChallengeDefinition");
      Assert.Equal(("MISSION_1", "TWILIGHT_SPARKLE", "HALLWAY_1"), (challenge.MissionId, (string)challenge.NPCId, (string)challenge.LocationId));
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact] // F14: Discord's missions (his event's own panels, centred on the last) go to the wheel game mode with a Discord challenge;
  // a tap on a panel off the centre first scrolls to it
  public void A_Discord_mission_goes_to_the_wheel_game_mode()
  {
    PastTutorialDialogs();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    CharacterDialogContext dialog = Open<CharacterDialogView>("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", "DISCORD" } })
      .GetComponentInChildren<CharacterDialogContext>();
    Assert.True(Wiring.RunUntil(() => dialog.Get("m_CurrentState") is CharacterDialogPanelSlideInState));
    Assert.Equal(new[] { "DISCORD_1", "DISCORD_2" }, dialog.MissionScrollData.MissionItems.Select(item => item.ItemId));
    Assert.Equal("DISCORD_2", dialog.MissionItemController.GetSelectedComponent().ItemId);
    Tap(dialog.MissionScrollData.MissionItems[0].Panel, "m_PlayButton");
    Assert.True(Wiring.RunUntil(() => !dialog.MissionItemController.IsScrolling));
    Assert.Equal("DISCORD_1", dialog.MissionItemController.GetSelectedComponent().ItemId);
    Tap(dialog.MissionScrollData.MissionItems[0].Panel, "m_PlayButton");
    Assert.Equal("GO_TO_WHEEL_GAME_MODE", Flow.LastUsedActionKey);
    Assert.IsType<PocketPonies.Discord.Challenge.ChallengeDefinition>(Top<ChallengeBaseView>().Get("m_ChallengeDefinition"));
  }

  [Fact] // F14: each character the location data names has its expression rig in its dialog, its neutral expression among its clips
  public void Each_characters_dialog_loads_its_expression_rig()
  {
    PastTutorialDialogs();
    foreach (ChallengeEntityData character in LocationManager.Instance.GetLocation(eLocationId.HALLWAY_1).AllChallengeEntityDatas)
    {
      CharacterDialogContext dialog = Open<CharacterDialogView>("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", (string)character.NPCId } })
        .GetComponentInChildren<CharacterDialogContext>();
      Assert.True(dialog.DialogNPC.Animation.HasAnimation(OverworldCharacterDictionary.NPCBaseExpressions[character.NPCId]), character.NPCId);
    }
  }

  [Fact] // F14: idle on the mission panels, a hint shows the play button; back slides them out and the dialog ends in the overworld;
  // a seen dialog does not come again
  public void Back_from_the_missions_ends_the_dialog_and_a_seen_dialog_is_not_shown_again()
  {
    PastTutorialDialogs();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    CharacterDialogContext dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
    Assert.Equal(new[] { "TWILIGHT_STAGE1_START_LINE1" }, ReadLines(dialog));
    Assert.True(Wiring.RunUntil(() => dialog.Get("m_CurrentState") is CharacterDialogPanelSlideInState));
    Assert.True(Wiring.RunUntil(() => !dialog.MissionItemController.IsScrolling));
    TelraTia.GUIControl.RippleHint idle = LoadedHint<TelraTia.GUIControl.RippleHint>();
    Frames(14 * 30);
    Assert.False(idle.IsPlayingHint);
    Assert.True(Wiring.RunUntil(() => idle.IsPlayingHint, 2 * 30));
    Assert.Equal(dialog.MissionScrollData.MissionItems[0].Panel.PlayButtonPosition.x, idle.transform.position.x);
    Flow.OnBackButtonPressed();
    Top<OverworldView>();

    dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
    Assert.Null(dialog.BubbleController.GetCurrentDialogueBubble());
    Assert.IsType<CharacterDialogPanelSlideInState>(dialog.Get("m_CurrentState"));
  }

  [Fact] // F14: the dialog's stage follows the character's completed missions (none to start once all are done); after a payoff the
  // end dialog reaches the payoff's dialog moment and the dialog ends in the overworld, where the rank card follows
  public void Dialog_stages_follow_the_missions_and_a_payoffs_end_dialog_goes_back_to_the_overworld()
  {
    PastTutorialDialogs();
    DialogObjectLoader loader = new GameObject("Loader").AddComponent<DialogObjectLoader>();
    List<MissionData> missions = LocationManager.Instance.GetLocation(eLocationId.HALLWAY_1).AllChallengeEntityDatas[0].MissionDatas;
    Assert.True(loader.LoadDialogObject(missions, eOverworldNPCId.TWILIGHT_SPARKLE));
    Assert.Equal("TWILIGHT_SPARKLE_Stage1_Start", loader.DialogObject.name);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    Assert.True(loader.LoadDialogObject(missions, eOverworldNPCId.TWILIGHT_SPARKLE));
    Assert.Equal("TWILIGHT_SPARKLE_Stage2_Start", loader.DialogObject.name);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_2").IsCompleted = true;
    Assert.False(loader.LoadDialogObject(missions, eOverworldNPCId.TWILIGHT_SPARKLE));

    MissionProgressionManager.Instance.GetMissionProgression("MISSION_2").IsNewlyCompleted = true;
    PayoffWrapper.Instance.OnMissionCompleted("MISSION_2", true, new List<PonySlot>(), eOverworldNPCId.TWILIGHT_SPARKLE);
    CharacterDialogContext dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
    Assert.Equal(new[] { "TWILIGHT_STAGE2_END_LINE1", "TWILIGHT_STAGE2_END_LINE2" }, ReadLines(dialog));
    Assert.True(PayoffWrapper.Instance.HasSeenDialog);
    Top<RankUpPayoffView>();
    Assert.Equal("GO_TO_RANK_UP_PAYOFF", Flow.LastUsedActionKey);
  }

  [Fact] // F14: a payoff's dialog whose mission reward was already handed in shows no item and still goes on to the rank up payoff
  public void A_payoffs_dialog_with_its_quest_item_already_handed_in_still_goes_on()
  {
    PastTutorialDialogs();
    MissionDataManager.Instance.GetMissionData("MISSION_2").Set("m_MissionReward", "APPLE_BASKET");
    AvatarProgression.Instance.CompleteQuest(eQuestItem.APPLE_BASKET);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_2").IsCompleted = true;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_2").IsNewlyCompleted = true;
    PayoffWrapper.Instance.OnMissionCompleted("MISSION_2", true, new List<PonySlot>(), eOverworldNPCId.TWILIGHT_SPARKLE);
    ReadLines(OpenDialog().GetComponentInChildren<CharacterDialogContext>());
    Top<RankUpPayoffView>();
    Assert.Equal("GO_TO_RANK_UP_PAYOFF", Flow.LastUsedActionKey);
  }

  [Fact] // F15: a fainted pony on screen starts the revive tutorial: a circle on its revive button, the narrator's panel (the prep's
  // voice-over handler plays its line; a finger dragged on the map meanwhile moves nothing), then once the line ends a second letting
  // only the button's touches through; a finger on the button ends it and opens the revive popup in tutorial mode, which pauses the
  // game and gives its gems to the top bar under its own panel; once they tally, a circle on its button, whose tap revives the pony,
  // the popup's panel gone
  public void A_fainted_pony_starts_the_revive_tutorial_which_opens_the_revive_popup()
  {
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled(() => true));
    new GameObject("FaintedFtux").AddComponent<FaintedFtuxController>();
    new GameObject("Voiceovers").AddComponent<PocketPonies.ChallengePrep.VoiceOvers.ChallengePrepVOEventHandler>();
    GameObject panel = VisualFtuxManager.Instance.GetComponentInChildren<VisualFtuxPanel>(true).gameObject;
    DisplayPony pony = PlayerDataScenes.CollectionPony();
    pony.ReviveButton.Initialize(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO));
    GemUIButton gems = pony.ReviveButton.GetComponentInChildren<GemUIButton>();
    gems.gameObject.AddComponent<BoxCollider2D>();
    MapTests.Map();

    GameEvents.Fire(GameEvent.OnFaintedPonyOnScreen, this, pony);
    Assert.False(TouchManager.Instance.IsHandlingTouches);
    Assert.True(Wiring.RunUntil(() => panel.activeSelf, 60));
    Assert.True(TouchManager.Instance.IsHandlingTouches);
    Wiring.Drag(900, 300);
    Assert.Equal(0f, CameraManager.Instance.MainCamera.transform.position.x);
    Assert.True(SingletonComponent<VoiceoverManager>.Instance.IsPlaying);
    Assert.True(Wiring.RunUntil(() => ((List<TouchHandler>)TouchManager.Instance.Get("m_AllowableTouches")).Count == 1, 120));
    Assert.False(SingletonComponent<VoiceoverManager>.Instance.IsPlaying);

    Wiring.Tap(gems);
    Assert.Empty((List<TouchHandler>)TouchManager.Instance.Get("m_AllowableTouches"));
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_REVIVE_CONFIRMATION_POPUP", 60));
    ReviveConfirmationPopupView popup = Top<ReviveConfirmationPopupView>();
    Assert.True((bool)popup.Get("m_IsFtux"));
    Assert.True(PauseManager.Instance.IsPaused);
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches
      && HintManager.Instance.GetComponentsInChildren<TelraTia.GUIControl.CircleHint>().Any(hint => hint.IsPlayingHint && hint.HintID == "RevivePopupCircleHint"), 300));
    ((UIButton)popup.Get("m_ActiveButton")).OnButtonFire();
    Assert.True(Settled(() => !(Flow.CurrentView is ReviveConfirmationPopupView)));
    Assert.False(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).IsFatigued);
    Assert.False(PauseManager.Instance.IsPaused);
    Assert.False(panel.activeSelf);
  }

  [Fact] // F15: the grinding tutorial's replay step: the overworld's icon to the last mission done follows the player, and the
  // narrator's panel over it (touches off, no line voiced) moves the tutorial on once the voice-overs are done; the dialog's
  // replay step circles the panel
  public void The_grinding_tutorial_points_at_the_challenge_to_replay()
  {
    PastTutorialDialogs();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_REPLAY_CIRCLE_HINT);
    OverworldView view = Open<OverworldView>("GO_TO_OVERWORLD");
    HintIcon replay = Assert.Single(view.NavigationHintController.OffscreenNavigationHints);
    Assert.Same(Location(view).AllChallengeEntities[0], replay.Entity);
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 5));
    Assert.Equal((int)SaveManager.eGrindingFTUXSteps.PLAY_CHARACTER_DIALOG_CIRCLE_HINT, SaveManager.Instance.GrindingFTUXCount);

    CharacterDialogContext dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
    ReadLines(dialog);
    Assert.True(Wiring.RunUntil(() => !TouchManager.Instance.IsHandlingTouches, 60));
    Assert.True(VisualFtuxManager.Instance.GetComponentInChildren<VisualFtuxPanel>().gameObject.activeSelf);
  }

  [Fact] // F15: the grinding tutorial's locked mission step: the narrator's panel over the dialog's locked panel (touches off) gives
  // the voice-over handler the line's key; once the line ends the panel closes, touches come back and the tutorial moves on
  public void The_grinding_tutorials_locked_panel_step_moves_on_once_its_line_ends()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("FTUX_GRINDING_INGAME", 100, 1, 100, false));
    try
    {
      PastTutorialDialogs();
      MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
      SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_LOCKED_MISSION_CIRCLE_HINT);
      CharacterDialogContext dialog = OpenDialog().GetComponentInChildren<CharacterDialogContext>();
      ReadLines(dialog);
      AudioSource voice = SingletonComponent<VoiceoverManager>.Instance.GetComponent<AudioSource>();
      Assert.True(Wiring.RunUntil(() => !TouchManager.Instance.IsHandlingTouches, 60));
      Assert.True(Wiring.RunUntil(() => voice.isPlaying, 30));
      Assert.Equal("FTUX_GRINDING_INGAME", voice.clip.name);
      GameObject panel = VisualFtuxManager.Instance.GetComponentInChildren<VisualFtuxPanel>().gameObject;
      Assert.True(panel.activeSelf);
      Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 120));
      Assert.False(voice.isPlaying);
      Assert.False(panel.activeSelf);
      Assert.Equal((int)SaveManager.eGrindingFTUXSteps.PLAY_REPLAY_CIRCLE_HINT, SaveManager.Instance.GrindingFTUXCount);
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact] // F15: the map tour (its arrival state) scrolls to each location showing its icon, back again hiding them, reveals the
  // start area, and once its closing line (the map's voice-over handler) ends is saved as seen and the map goes on
  public void The_map_tour_shows_each_location_and_back_then_is_seen()
  {
    new GameObject("Voiceovers").AddComponent<PocketPonies.Map.FTUX.MapFTUXVOEventHandler>();
    VoiceoverManager voiceovers = SingletonComponent<VoiceoverManager>.Instance;
    MeshRenderer map = new GameObject("Map").AddComponent<MeshRenderer>();
    map.bounds = new Bounds(Vector3.zero, new Vector3(11520f, 1920f, 0f));
    MapCameraScrollController camera = map.gameObject.AddComponent<MapCameraScrollController>().Set("m_MapCollider", map).Set("m_AutoScrollSpeed", 20f);
    camera.Initialize();
    PocketPonies.Map.FTUX.MapFTUXController tour = new GameObject("Tour").AddComponent<PocketPonies.Map.FTUX.MapFTUXController>();
    Transform templates = new GameObject("Templates").transform;
    templates.gameObject.SetActive(false);
    HintIcon icon = new GameObject("HintIcon").AddComponent<HintIcon>();
    icon.transform.SetParent(templates);
    Wiring.Fill(icon);
    NavigationHintIconController icons = new GameObject("Icons").AddComponent<NavigationHintIconController>().Set("m_HintIconPrefab", icon);
    Wiring.Fill(icons);
    tour.Set("m_MapScroller", camera).Set("m_NavigationHintController", icons).Set("m_Path", new GameObject("Path").AddComponent<BezierPath>())
      .Set("m_EaseTypes", Enumerable.Repeat(InterpolateValue.EaseType.Linear, 6).ToList());
    List<MainMenuMapLocation> locations = new List<MainMenuMapLocation>();
    for (int i = 0; i < 3; i++)
    {
      MainMenuMapLocation location = new GameObject("Location" + i).AddComponent<MainMenuMapLocation>();
      Wiring.Fill(location, 3);
      location.transform.position = new Vector3(i * 1920, 0, 0);
      locations.Add(location);
    }
    tour.Set("m_MapLocations", locations);
    GameObject states = new GameObject("States");
    MainMenuMapContext context = states.AddComponent<MainMenuMapContext>();
    states.AddComponent<MainMenuMapShowAllLocationFTUXState>().Set("m_FlowStateId", "SHOW_ALL_LOCATION_FTUX_STATE").Set("m_NextFlowStateId", "END_STATE").Set("m_MapFTUXController", tour);
    states.AddComponent<MainMenuMapEndState>().Set("m_FlowStateId", "END_STATE");
    bool mapDone = false;
    context.Set("m_StartStateId", "SHOW_ALL_LOCATION_FTUX_STATE").StartFlow(() => mapDone = true);

    Assert.False(TouchManager.Instance.IsHandlingTouches);
    Assert.True(Wiring.RunUntil(() => locations.All(location => location.NavHint != null), 300));
    Assert.True(Wiring.RunUntil(() => voiceovers.IsPlaying, 600));
    Assert.Equal(new[] { true, false, false }, locations.Select(location => location.NavHint != null));
    Assert.Equal(1, SaveManager.Instance.UnlockedMapLocation);
    Assert.False(SaveManager.Instance.IsMapFTUXComplete);
    Assert.True(Wiring.RunUntil(() => SaveManager.Instance.IsMapFTUXComplete, 120));
    Assert.False(voiceovers.IsPlaying);
    Assert.True(Wiring.RunUntil(() => mapDone, 5));
    Assert.True(TouchManager.Instance.IsHandlingTouches);
  }

  /// <summary>A finger takes the prep's pony from its shelf and lets it go on the team slot (0 left, 1 middle, 2 right).</summary>
  static void DragOntoSlot(PocketPonies.ChallengePrep.ChallengePrepView prep, ePocketPonyId pony, int slot)
  {
    PocketPonies.ChallengePrep.BaseCPTouchableComponent item = prep.ItemControllers.PonyScrollItemController.ItemContainersParent
      .GetComponentsInChildren<PocketPonies.ChallengePrep.DisplayPonyPrep>().First(display => display.PonyId == pony).TouchableComponent;
    System.Func<Vector3, TouchEvent> at = world => new TouchEvent { position = CameraManager.Instance.MainCamera.WorldToScreenPoint(world) };
    Assert.True(item.OnTouchBegan(at(item.transform.position)));
    item.OnTouchMoved(at(new Vector3((slot - 1) * PrepScene.SLOT_X, PrepScene.SLOT_Y, 0)));
    item.OnTouchEnded(at(new Vector3((slot - 1) * PrepScene.SLOT_X, PrepScene.SLOT_Y, 0)));
  }

  [Fact] // Done when: map -> overworld -> character dialog -> challenge prep -> challenge -> payoff -> dialog -> overworld (rank
  // card) -> overworld, each step taken through the flow as the player would
  public void A_mission_from_the_map_through_its_challenge_and_payoff_back_to_the_overworld()
  {
    PocketPonies.Challenge.ChallengeBaseView.RemoveSave();
    PocketPonies.ChallengePrep.ChallengePrepView.RemoveSave();
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    ePocketPonyId[] team = { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO };
    foreach (ePocketPonyId pony in team) StoreUtilities.UnlockPony(pony);

    Flow.Launch("XML/Flow", MapView.NAME, false);
    Top<MapView>();
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    Tap(Location(Top<OverworldView>()).AllChallengeEntities[0]);
    CharacterDialogContext dialog = Top<CharacterDialogView>().GetComponentInChildren<CharacterDialogContext>();
    ReadLines(dialog);
    Assert.True(Wiring.RunUntil(() => dialog.Get("m_CurrentState") is CharacterDialogPanelSlideInState));
    Tap(dialog.MissionScrollData.MissionItems[0].Panel, "m_PlayButton");

    PocketPonies.ChallengePrep.ChallengePrepView prep = Top<PocketPonies.ChallengePrep.ChallengePrepView>();
    // The game's camera, put back at its rest place by the overworld, sees the prep's ponies: the special info tutorial starts.
    Assert.True(((PocketPonies.ChallengePrep.FTUX.SpecialInfoPrompt)prep.Get("m_FTUX_InfoBoxPopup")).IsStarted);
    for (int i = 0; i < team.Length; i++) DragOntoSlot(prep, team[i], i);
    Assert.True(Wiring.RunUntil(() => prep.GetComponentsInChildren<PocketPonies.ChallengePrep.ChallengePrepBoostSlot>().All(slot => slot.IsEquippable), 60));
    Tap(prep, "m_NextButton");
    Top<ChallengeBaseView>();
    Assert.True(Wiring.RunUntil(() => Object.FindObjectOfType<TurnContext>().Get("m_CurrentState") is PocketPonies.Challenge.GamePieces.States.PlayerTurnState));
    Object.FindObjectOfType<GameBoard>().GoToSuccessPayoff();

    PocketPonies.Challenge.Payoff.StateMachine.PayoffContext payoff = Top<PayoffView>().GetComponentInChildren<PocketPonies.Challenge.Payoff.StateMachine.PayoffContext>();
    Assert.True(Wiring.RunUntil(() => payoff.Get("m_CurrentState") is PocketPonies.Challenge.Payoff.StateMachine.PayoffEndState, 120));
    Tap(payoff, "m_NextButton");
    dialog = Top<CharacterDialogView>().GetComponentInChildren<CharacterDialogContext>();
    Assert.Equal(new[] { "TWILIGHT_INGAMEFTUX_END_LINE1" }, ReadLines(dialog));
    RankUpPayoffView rank = Top<RankUpPayoffView>();
    Assert.Equal("GO_TO_RANK_UP_PAYOFF", Flow.LastUsedActionKey);
    Tap(rank, "m_NextButton");
    Top<OverworldView>();
    Assert.False(PayoffWrapper.Instance.HasPayoff);
    Assert.True(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted);
    Assert.Equal(1, AvatarProgression.Instance.NumCompletedLevels);
  }
}
