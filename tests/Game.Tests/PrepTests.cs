using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.ChallengePrep;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.GUIControl;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// CP1-CP13: the challenge prep opened through the flow with the game's challenge definitions, on the scene wired as
/// its file would be (PrepScene): ponies and boosts dragged onto the slots, then the challenge.
/// </summary>
public class PrepTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public PrepTests()
  {
    ChallengeBaseView.RemoveSave();
    ChallengePrepView.RemoveSave();
    SceneManager.sceneLoaded += Wire;
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= Wire;
    base.Dispose();
  }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    if (scene.name == "ChallengePrepView") PrepScene.Build(scene.GetRootGameObjects()[0].GetComponent<ChallengePrepView>());
    if (scene.name == "ChallengeBaseView") ChallengeScene.Build(scene.GetRootGameObjects()[0].GetComponent<ChallengeBaseView>());
    if (scene.name == "ChallengePrepInfoView") Wiring.Fill(scene.GetRootGameObjects()[0].GetComponent<ChallengePrepInfoView>());
    if (scene.name == "LevelUpConfirmationView") PlayerDataScenes.Wire(scene, mode);
  }

  /// <summary>The prep of the mission (MISSION_1 by Twilight in the first hallway, or a Discord one), opened through the flow.</summary>
  static ChallengePrepView Open(ChallengeDefinition challenge = null)
  {
    challenge = challenge ?? ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>());
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE_PREP", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    // The view is opened (its challenge kept) once the loading screen has gone.
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengePrepView && ChallengePrepView.SaveState != null));
    return (ChallengePrepView)Flow.CurrentView;
  }

  /// <summary>Rainbow Dash's mission in the first hallway, MISSION_3: a level 3 slot on the left, a HEAL one in the middle.</summary>
  static ChallengeDefinition Mission3()
  {
    return ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.RAINBOW_DASH,
      MissionDataManager.Instance.GetMissionData("MISSION_3"), new List<string>(), new List<string>());
  }

  static PocketPoniesSlotObserver PonySlots(ChallengePrepView view) { return (PocketPoniesSlotObserver)view.Get("m_PoniesSlotObserver"); }

  static Vector2 OnScreen(Vector3 world) { return CameraManager.Instance.MainCamera.WorldToScreenPoint(world); }

  /// <summary>A finger takes the item and lets it go at the place.</summary>
  static void Drag(BaseCPTouchableComponent item, Vector3 to)
  {
    Assert.True(item.OnTouchBegan(new TouchEvent { position = OnScreen(item.transform.position) }));
    item.OnTouchMoved(new TouchEvent { position = OnScreen(to) });
    item.OnTouchEnded(new TouchEvent { position = OnScreen(to) });
  }

  static DisplayPonyPrep ShelfPony(ChallengePrepView view, ePocketPonyId ponyId)
  {
    return view.ItemControllers.PonyScrollItemController.ItemContainersParent.GetComponentsInChildren<DisplayPonyPrep>().First(pony => pony.PonyId == ponyId);
  }

  static BoostCPTouchableComponent ShelfBoost(ChallengePrepView view, string boost)
  {
    return ((ChallengePrepSelectedBoosts)view.ItemControllers.Get("m_ChallengePrepSelectedBoosts")).BoostsTouchableComponents.First(item => item.ItemId == boost);
  }

  static int Count(ChallengePrepView view, string boost) { return ((CPSaddlebagBoost)ShelfBoost(view, boost).Get("m_SaddlebagBoost")).CurrentBoostAmount; }

  /// <summary>Three ponies dragged onto the slots (left, middle, right), until the boost panel is up.</summary>
  static void FillTeam(ChallengePrepView view, params ePocketPonyId[] ponies)
  {
    for (int i = 0; i < ponies.Length; i++) Drag(ShelfPony(view, ponies[i]).TouchableComponent, Slot(i));
    Assert.True(Wiring.RunUntil(() => view.GetComponentsInChildren<ChallengePrepBoostSlot>().All(slot => slot.IsEquippable), 60));
  }

  static readonly ePocketPonyId[] TEAM = { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO };

  static void Unlock(params ePocketPonyId[] ponies) { foreach (ePocketPonyId pony in ponies) StoreUtilities.UnlockPony(pony); }

  /// <summary>Three boosts of the kind.</summary>
  static void GiveBoosts(eBoostType boost)
  {
    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, 3, BoostCurrencyManager.CURRENCY_DICTIONARY[boost]);
  }

  /// <summary>The place of the slot (0 left, 1 middle, 2 right).</summary>
  static Vector3 Slot(int index) { return new Vector3((index - 1) * PrepScene.SLOT_X, PrepScene.SLOT_Y, 0); }

  [Fact] // CP1: the prep opens with a slot for each of the mission's requirements, on the location's backdrop, its challenge
  // kept for a return; the unlocked ponies come first on the shelf
  public void Prep_opens_with_the_missions_slots()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>());
    ChallengePrepView view = Open(challenge);
    Transform backdrop = ((Component)view.Get("m_AssetSwapper")).transform;
    Assert.Equal(3, PonySlots(view).NumberOfEquippableSlots);
    Assert.Same(challenge, ChallengePrepView.SaveState.Challenge);
    Assert.Equal(ePocketPonyId.SCOOTALOO, view.ItemControllers.OrderedPonies[0]);
    Assert.True(backdrop.Find("HALLWAY_1").gameObject.activeSelf);
    Assert.False(backdrop.Find("MAP").gameObject.activeSelf);
  }

  [Fact] // CP1, CP5, CP6: a one-pony Discord challenge opens one slot (the middle one, the others under the other lock), tells
  // its rule once the shelf settles; before the boosts' intro mission is done its pony goes straight to the Discord challenge
  public void One_pony_Discord_challenge_takes_its_single_pony_to_the_Discord_challenge()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    ChallengePrepView view = Open(PocketPonies.Discord.Challenge.ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1,
      MissionDataManager.Instance.GetMissionData("DISCORD_2"), new List<string>(), new List<string>()));
    PocketPoniesSlotObserver slots = PonySlots(view);
    Assert.Equal(1, slots.NumberOfEquippableSlots);
    Assert.Equal(ChallengePrepItemSlot.eLockState.OTHER_LOCK, slots.GetSlot(1).LockState);
    Assert.False(slots.GetSlot(0).IsLocked);
    GameObject rule = (GameObject)view.Get("m_SinglePonyContext").Get("m_Panel");
    Assert.True(Wiring.RunUntil(() => rule.activeSelf));

    Drag(ShelfPony(view, ePocketPonyId.SCOOTALOO).TouchableComponent, Slot(1));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView, 600));
    Assert.Equal("GO_TO_DISCORD_CHALLENGE", Flow.LastUsedActionKey);
    Assert.Equal(new[] { "SCOOTALOO", "NONE", "NONE" }, ((ChallengeDefinition)Flow.CurrentView.Get("m_ChallengeDefinition")).SelectedPonies);
  }

  [Fact] // CP2: a slot takes the unlocked ponies of its element and of its lowest level; those fitting some slot lead the shelf,
  // and a pony dropped on a slot it does not fit goes back
  public void Slots_take_only_the_ponies_meeting_their_requirements()
  {
    foreach (ePocketPonyId pony in new[] { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO }) StoreUtilities.UnlockPony(pony);
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.PINKIE_PIE).SetLevel(3, 0);
    ChallengePrepView view = Open(Mission3());
    Assert.Equal(new[] { "FLUTTERSHY" }, view.AvailablePoniesPerSlot[0].Select(pony => (string)pony));
    Assert.Equal(new[] { "PINKIE_PIE" }, view.AvailablePoniesPerSlot[1].Select(pony => (string)pony));
    Assert.Equal(3, view.AvailablePoniesPerSlot[2].Count);
    Assert.Equal(new[] { "FLUTTERSHY", "PINKIE_PIE", "SCOOTALOO" }, view.ItemControllers.OrderedPonies.Take(3).Select(pony => (string)pony));

    Drag(ShelfPony(view, ePocketPonyId.SCOOTALOO).TouchableComponent, Slot(1));
    Assert.Equal(new[] { "NONE", "NONE", "NONE" }, view.ItemControllers.SelectedPonies);
    Assert.False(ShelfPony(view, ePocketPonyId.SCOOTALOO).TouchableComponent.IsSelected);
    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(1));
    Drag(ShelfPony(view, ePocketPonyId.PINKIE_PIE).TouchableComponent, Slot(0));
    Assert.Equal(new[] { "FLUTTERSHY", "PINKIE_PIE", "NONE" }, view.ItemControllers.SelectedPonies);
  }

  [Fact] // CP3: slots 0/1/2 (left, middle, right) are stored at 1/0/2; a pony moved onto a taken slot swaps places, one dropped
  // off the slots is back on the shelf and can be taken again; past the three slots nothing is stored
  public void Team_slots_are_stored_middle_left_right_and_swap_or_return_their_ponies()
  {
    Assert.Equal(new[] { 1, 0, 2, -1 }, new[] { 0, 1, 2, 3 }.Select(ChallengePrepSelectedPonies.MapToSelected));
    Assert.Equal(new[] { 1, 0, 2, -1 }, new[] { 0, 1, 2, -1 }.Select(ChallengePrepSelectedPonies.ReverseMapIndex));
    foreach (ePocketPonyId pony in new[] { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO }) StoreUtilities.UnlockPony(pony);
    ChallengePrepView view = Open();
    ChallengePrepSelectedPonies selection = (ChallengePrepSelectedPonies)view.ItemControllers.Get("m_ChallengePrepSelectedPonies");
    selection.AddPony(ePocketPonyId.SCOOTALOO, 3, false);
    Assert.Equal(0, view.SelectedPonyCount);

    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(0));
    Drag(ShelfPony(view, ePocketPonyId.PINKIE_PIE).TouchableComponent, Slot(2));
    Drag(PonySlots(view).GetPonyAtSlot(ePocketPonyId.PINKIE_PIE), Slot(0));
    Assert.Equal(new[] { "NONE", "PINKIE_PIE", "FLUTTERSHY" }, view.ItemControllers.SelectedPonies);
    Assert.Equal(ePocketPonyId.FLUTTERSHY, selection.GetPonyAtSlot(2));
    Assert.Equal(0, selection.IndexOf(ePocketPonyId.PINKIE_PIE));

    Drag(PonySlots(view).GetPonyAtSlot(ePocketPonyId.PINKIE_PIE), new Vector3(0, 300, 0));
    Assert.Equal(new[] { "NONE", "NONE", "FLUTTERSHY" }, view.ItemControllers.SelectedPonies);
    Assert.Null(PonySlots(view).GetPonyAtSlot(ePocketPonyId.PINKIE_PIE));
    Drag(ShelfPony(view, ePocketPonyId.PINKIE_PIE).TouchableComponent, Slot(1));
    Assert.Equal(2, view.SelectedPonyCount);
  }

  [Fact] // CP3-CP6: ponies dragged onto the slots (stored middle, left, right), the boost panel once they are full, a boost
  // onto a pony, then Next starts the challenge with them: ponies marked equipped, one boost spent per boosted pony
  public void Ponies_and_boosts_chosen_on_the_slots_go_into_the_challenge()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    GiveBoosts(eBoostType.HP);
    ChallengePrepView view = Open();
    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(0));
    Drag(ShelfPony(view, ePocketPonyId.PINKIE_PIE).TouchableComponent, Slot(1));
    Assert.Equal(new[] { "PINKIE_PIE", "FLUTTERSHY", "NONE" }, view.ItemControllers.SelectedPonies);
    Drag(ShelfPony(view, ePocketPonyId.SCOOTALOO).TouchableComponent, Slot(2));
    ChallengePrepBoostSlot[] boostSlots = view.GetComponentsInChildren<ChallengePrepBoostSlot>();
    Assert.True(Wiring.RunUntil(() => boostSlots.All(slot => slot.IsEquippable), 60));
    Drag(ShelfBoost(view, "HP"), Slot(1));
    Assert.Equal(new[] { "HP", "NONE", "NONE" }, view.ItemControllers.SelectedBoosts);

    ((UIButton)view.Get("m_NextButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView, 600));
    Assert.Equal("GO_TO_CHALLENGE", Flow.LastUsedActionKey);
    ChallengeDefinition challenge = (ChallengeDefinition)Flow.CurrentView.Get("m_ChallengeDefinition");
    Assert.Equal(new[] { "PINKIE_PIE", "FLUTTERSHY", "SCOOTALOO" }, challenge.PonySlots.Select(slot => slot.OriginalPony));
    Assert.Equal(new[] { "HP", "NONE", "NONE" }, challenge.SelectedBoosts);
    Assert.Equal(new[] { "PINKIE_PIE", "FLUTTERSHY", "SCOOTALOO" }, Object.FindObjectOfType<PocketPonies.Challenge.GameBoard>().PonyControllers.Select(pony => (string)pony.PonyId));
    Assert.True(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).LastEquipped > 0);
    Assert.Equal(2, BoostCurrencyManager.GetFundsAmount(eBoostType.HP));
    Assert.Equal(0, BoostCurrencyManager.GetFundsAmount(eBoostType.POWER));
  }

  [Fact] // CP1, C4: each mission the location data lists for its characters opens its prep with its slots, and the team put on
  // them plays its challenge's board
  public void Every_mission_listed_for_the_characters_is_prepared_and_played()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.PINKIE_PIE).SetLevel(3, 0);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true; // each prep then has its boost panel
    foreach (PocketPonies.Overworld.ChallengeEntityData entity in LocationManager.Instance.GetLocation(eLocationId.HALLWAY_1).AllChallengeEntityDatas
      .Where(entity => entity.Lifetime == PocketPonies.Overworld.EntityData.eEntityLifetime.ALL))
      foreach (MissionData mission in entity.MissionDatas)
      {
        ChallengePrepView view = Open(ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, entity.NPCId, mission, new List<string>(), new List<string>()));
        Assert.Equal(3, PonySlots(view).NumberOfEquippableSlots);
        FillTeam(view, ePocketPonyId.PINKIE_PIE, ePocketPonyId.FLUTTERSHY, ePocketPonyId.SCOOTALOO); // MISSION_3: level 3 left, HEAL middle
        ((UIButton)view.Get("m_NextButton")).OnButtonFire();
        Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Object.FindObjectOfType<TurnContext>() is TurnContext turns
          && turns.Get("m_CurrentState") is PocketPonies.Challenge.GamePieces.States.PlayerTurnState && turns.ActiveGamePieces.Count > 0, 600), mission.MissionId);
      }
  }

  [Fact] // CP4: a shelf boost counts its funds less those on the slots; one dropped off the slots or replaced goes back to its
  // count, and an empty one makes no clone (the empty boost event instead)
  public void Boost_counts_follow_the_boosts_on_the_slots()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    GiveBoosts(eBoostType.HP);
    GiveBoosts(eBoostType.POWER);
    ChallengePrepView view = Open();
    FillTeam(view, TEAM);
    Drag(ShelfBoost(view, "HP"), Slot(0));
    Drag(ShelfBoost(view, "HP"), Slot(1));
    Assert.Equal(1, Count(view, "HP"));
    Drag(ShelfBoost(view, "POWER"), Slot(1));
    Assert.Equal(new[] { "POWER", "HP", "NONE" }, view.ItemControllers.SelectedBoosts);
    Assert.Equal(2, Count(view, "HP"));
    Assert.Equal(2, ((CPSaddlebagBoost)ShelfBoost(view, "HP").Get("m_SaddlebagBoost")).GetAmount());
    Drag(view.GetComponentsInChildren<ChallengePrepBoostSlot>()[0].ItemInSlot, new Vector3(0, 300, 0));
    Assert.Equal(3, Count(view, "HP"));

    int emptyTaps = 0;
    GameEvents.Register(GameEvent.OnEmptyBoostTapped, (GameEvents.Handler)((sender, args) => emptyTaps++));
    BoostCPTouchableComponent projectile = ShelfBoost(view, "PROJECTILE");
    Assert.False(projectile.OnTouchBegan(new TouchEvent { position = OnScreen(projectile.transform.position) }));
    Assert.Equal(1, emptyTaps);
  }

  [Fact] // CP4, CP6: while the boost tutorial is to come, the shelf gives one free health boost only; it is not spent and the
  // tutorial is done once the prep closes
  public void Boost_tutorial_gives_one_free_health_boost_not_spent()
  {
    Unlock(TEAM);
    ChallengePrepView view = Open();
    Assert.Equal(new[] { 1, 0, 0 }, PrepScene.BOOSTS.Select(boost => Count(view, boost)));
    FillTeam(view, TEAM);
    Assert.True(view.GetComponentInChildren<PocketPonies.ChallengePrep.FTUX.BoostSelectionPrompt>().IsStarted);
    Drag(ShelfBoost(view, "HP"), Slot(2));
    ((UIButton)view.Get("m_NextButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView, 600));
    Assert.Equal(new[] { "PINKIE_PIE", "FLUTTERSHY", "SCOOTALOO" }, ((ChallengeDefinition)Flow.CurrentView.Get("m_ChallengeDefinition")).SelectedPonies);
    Assert.Equal(new[] { "NONE", "NONE", "HP" }, ((ChallengeDefinition)Flow.CurrentView.Get("m_ChallengeDefinition")).SelectedBoosts);
    Assert.Equal(0, BoostCurrencyManager.GetFundsAmount(eBoostType.HP));
    Assert.False(SaveManager.Instance.ChallengePrepBoostFTUX);
  }

  [Fact] // CP5, CP7: back on the boost panel takes the boosts off (back to their counts) and empties the team on the way back to
  // the ponies; back there leaves for the overworld
  public void Back_from_the_boosts_empties_the_slots_then_back_goes_to_the_overworld()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    GiveBoosts(eBoostType.HP);
    ChallengePrepView view = Open();
    FillTeam(view, TEAM);
    Drag(ShelfBoost(view, "HP"), Slot(1));
    FlowManager.Instance.OnBackButtonPressed();
    Assert.True(Wiring.RunUntil(() => view.SelectedPonyCount == 0, 90));
    Assert.Equal(new[] { "NONE", "NONE", "NONE" }, view.ItemControllers.SelectedBoosts);
    Assert.Equal(3, Count(view, "HP"));
    Assert.Empty(view.GetComponentsInChildren<BaseCPTouchableComponent>().Where(item => item.Original != item));
    Assert.False(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent.IsSelected);

    FlowManager.Instance.OnBackButtonPressed();
    Assert.Equal("GO_TO_OVERWORLD", Flow.LastUsedActionKey);
    Assert.Null(ChallengePrepView.SaveState);
  }

  [Theory] // CP5, CP7: the device back does what the prep sets: nothing in the tutorial challenge's prep (Rarity's), which stays
  // on top; on the boost panel it brings the panel back to the ponies, the slots emptied
  [InlineData("RARITY")]
  [InlineData("TWILIGHT_SPARKLE")]
  public void Device_back_stays_in_the_tutorial_prep_and_brings_the_boost_panel_back_to_the_ponies(string npc)
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    ChallengePrepView view = Open(ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, npc,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>()));
    if (!view.IsFTUX) FillTeam(view, TEAM);
    Input.Press(KeyCode.Escape);
    Frames(1);
    Assert.Equal("GO_TO_CHALLENGE_PREP", Flow.LastUsedActionKey);
    Assert.True(Wiring.RunUntil(() => view.SelectedPonyCount == 0, 90));
    Assert.Same(view, Flow.CurrentView);
  }

  [Fact] // CP5, CP7: back from the boost panel by a finger on the top bar's Back, the ponies take a finger again: one dragged
  // by a finger from the shelf lands on a slot
  public void After_back_from_the_boosts_a_pony_dragged_by_a_finger_lands_on_a_slot()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    ChallengePrepView view = Open();
    FillTeam(view, TEAM);
    Wiring.Tap((UIButton)TopHUDController.Instance.Get("m_BackButton"));
    Assert.True(Wiring.RunUntil(() => view.SelectedPonyCount == 0, 90));
    Wiring.Drag(OnScreen(ShelfPony(view, ePocketPonyId.FLUTTERSHY).transform.position), OnScreen(Slot(0)));
    Assert.Equal(new[] { "NONE", "FLUTTERSHY", "NONE" }, view.ItemControllers.SelectedPonies);
  }

  [Fact] // CP8: idle on the pony panel, a drag hint shows a pony on screen that fits going onto the first open slot, stopped by a
  // touch on the shelf; idle on the boost panel, a boost goes onto a pony without one, then the next idle time ripples Next
  public void Idle_hints_show_the_next_move()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(TEAM);
    GiveBoosts(eBoostType.HP);
    DragHint drag = LoadedHint<DragHint>();
    RippleHint ripple = LoadedHint<RippleHint>();
    ChallengePrepView view = Open();
    Assert.True(Wiring.RunUntil(() => drag.IsPlayingHint, 300));
    Assert.Equal(PonySlots(view).GetSlot(0).ItemTransform.position, drag.Get("m_EndPosition"));
    Assert.Contains(drag.Get("m_StartPosition"), TEAM.Select(pony => (object)ShelfPony(view, pony).PonyVisualPosition));
    ScrollTouchController shelf = ((List<ScrollTouchController>)view.Get("m_ScrollTouchControllers"))[0];
    TouchEvent touch = new TouchEvent { position = OnScreen(shelf.transform.position) };
    Assert.True(shelf.OnTouchBegan(touch));
    Assert.False(drag.IsPlayingHint);
    shelf.OnTouchEnded(touch);

    FillTeam(view, TEAM);
    Assert.True(Wiring.RunUntil(() => drag.IsPlayingHint, 200));
    Assert.Equal(ShelfBoost(view, "HP").transform.position, drag.Get("m_StartPosition"));
    Assert.True(Wiring.RunUntil(() => ripple.IsPlayingHint, 400));
    Assert.Equal(((Component)view.Get("m_NextButton")).transform.position, ripple.transform.position);
  }

  [Fact] // CP8: on MISSION_3's prep, with FLUTTERSHY and PINKIE_PIE on screen, FLUTTERSHY dropped on the middle slot, taken off
  // it and dropped again hides on the shelf, so the idle drag hint shows PINKIE_PIE going to the right slot
  public void Drag_hint_shows_another_pony_once_one_is_dropped_again()
  {
    SaveManager.Instance.Save("ColouredSlotFTUX", true); // the coloured slot tutorial's own hint would come first
    Unlock(TEAM);
    DragHint drag = LoadedHint<DragHint>();
    ChallengePrepView view = Open(Mission3());
    Assert.True(Wiring.RunUntil(() => !(bool)view.ItemControllers.PonyScrollItemController.Get("m_IsScrolling")));
    ScrollTouchController shelf = ((List<ScrollTouchController>)view.Get("m_ScrollTouchControllers"))[0];
    TouchEvent touch = new TouchEvent { position = OnScreen(shelf.transform.position) };
    Assert.True(shelf.OnTouchBegan(touch));
    shelf.OnTouchMoved(new TouchEvent { position = touch.position - new Vector2(300, 0) });
    shelf.OnTouchEnded(new TouchEvent { position = touch.position - new Vector2(300, 0) });
    Assert.True(Wiring.RunUntil(() => !(bool)view.ItemControllers.PonyScrollItemController.Get("m_IsScrolling")));

    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(1));
    Drag(PonySlots(view).GetPonyAtSlot(ePocketPonyId.FLUTTERSHY), new Vector3(0, 300, 0));
    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(1));
    Assert.True(Wiring.RunUntil(() => drag.IsPlayingHint));
    Assert.Equal(PonySlots(view).GetSlot(2).ItemTransform.position, drag.Get("m_EndPosition"));
    Assert.Equal(ShelfPony(view, ePocketPonyId.PINKIE_PIE).PonyVisualPosition, drag.Get("m_StartPosition"));
  }

  [Fact] // CP12, C14: with a fainted pony, a mission whose slot asks an element: the coloured slot tutorial goes first and the faint
  // tutorial waits, a drag of the shelf meanwhile scrolling with no error; the next visit starts the faint tutorial on the pony
  public void A_tutorial_going_first_holds_the_faint_tutorial_back_to_the_next_visit()
  {
    Unlock(TEAM);
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).SetFatigue();
    List<object[]> fainted = new List<object[]>();
    GameEvents.Register(GameEvent.OnFaintedPonyOnScreen, (GameEvents.Handler)((sender, args) => fainted.Add(args)));
    ChallengeDefinition mission = Mission3();
    ChallengePrepView view = Open(mission);
    Assert.True(Wiring.RunUntil(() => SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.IsPlaying, 60));
    Assert.True(SaveManager.Instance.Load("ColouredSlotFTUX", false));

    List<string> errors = new List<string>();
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
    Application.logMessageReceived += onLog;
    ScrollTouchController shelf = ((List<ScrollTouchController>)view.Get("m_ScrollTouchControllers"))[0];
    TouchEvent touch = new TouchEvent { position = OnScreen(shelf.transform.position) };
    Assert.True(shelf.OnTouchBegan(touch));
    shelf.OnTouchMoved(new TouchEvent { position = touch.position - new Vector2(400, 0) });
    shelf.OnTouchEnded(new TouchEvent { position = touch.position - new Vector2(400, 0) });
    Assert.True(Wiring.RunUntil(() => !(bool)view.ItemControllers.PonyScrollItemController.Get("m_IsScrolling"), 120));
    Application.logMessageReceived -= onLog;
    Assert.Empty(errors);
    Assert.Empty(fainted);

    // The overworld's wiring builds the prep too: it takes over from the class's own.
    SceneManager.sceneLoaded -= Wire;
    SceneManager.sceneLoaded += OverworldScenes.Wire;
    FlowManager.Instance.OnBackButtonPressed();
    Assert.True(Wiring.RunUntil(() => view == null && !Flow.IsBusy && Flow.CurrentView is OverworldView));
    Frames(10); // the overworld opens
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy));
    Open(mission);
    Assert.True(Wiring.RunUntil(() => fainted.Count == 1, 300));
    Assert.Equal(ePocketPonyId.SCOOTALOO, ((PocketPony)fainted[0][0]).PonyId);
    SceneManager.sceneLoaded -= OverworldScenes.Wire;
  }

  [Fact] // CP13: a first visit to a mission whose slot asks an element, the special info tutorial still to come: its line plays,
  // then the coloured slot tutorial's two lines, queued behind it
  public void Coloured_slot_lines_queue_behind_the_special_info_line()
  {
    SaveManager.Instance.Hallway1FTUX = false;
    Unlock(TEAM);
    string[] expected = { "FTUX_SPECIAL_INFO_BUTTON", "FTUX_SLOT_COLOR1", "FTUX_SLOT_COLOR2" };
    AssetBundle bundle = new AssetBundle("voiceovers", expected.Select(line => (Object)AudioClip.Create(line, 100, 1, 100, false)).ToArray());
    try
    {
      AudioSource voice = SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.GetComponent<AudioSource>();
      List<string> lines = new List<string>();
      Open(Mission3());
      Wiring.RunUntil(() =>
      {
        if (voice.isPlaying && (lines.Count == 0 || lines[lines.Count - 1] != voice.clip.name)) lines.Add(voice.clip.name);
        return false;
      }, 300);
      Assert.Equal(expected, lines);
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact] // CP9, P12: a pony whose XP reached its next level buys it with bits from its level-up button on the shelf; the
  // confirmation levels it up, and back on the prep its shelf entry shows the new level
  public void Level_bought_with_bits_on_the_shelf_shows_there_once_the_confirmation_closes()
  {
    Unlock(ePocketPonyId.FLUTTERSHY);
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.FLUTTERSHY).SetLevel(1, 100);
    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, 80, typeof(BitCurrency));
    ChallengePrepView view = Open();
    DisplayPonyPrep pony = ShelfPony(view, ePocketPonyId.FLUTTERSHY);
    BoundedText level = (BoundedText)pony.Get("m_XPBar").Get("m_LevelText");
    Assert.Equal("1", level.GetComponent<TextMesh>().text);

    BitLevelUpButton levelUp = (BitLevelUpButton)pony.Get("m_LevelUpButton");
    Assert.True(levelUp.gameObject.activeSelf);
    levelUp.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is LevelUpConfirmationView));
    Assert.Equal(30, BitCurrencyManager.GetFundsAmount());
    Assert.Equal("1", level.GetComponent<TextMesh>().text);
    Assert.True(Flow.TriggerAction("CLOSE"));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView == view));
    Assert.Equal("2", level.GetComponent<TextMesh>().text);
  }

  [Fact] // CP10, CP9: a pony's special button opens the info popup on its special (the special info tutorial's ripple on it
  // ends once back; the popup's own ripple, after its narrator's line, plays until it closes), a boost's on the boost; back
  // from a popup with a purchase, the purchase callback runs once; back with a mystery box to open, the prep keeps its pony
  // and goes to the box
  public void Special_buttons_open_the_info_popup_and_the_prep_takes_the_focus_back()
  {
    SaveManager.Instance.Hallway1FTUX = false;
    Unlock(TEAM);
    RippleHint ripple = LoadedHint<RippleHint>();
    ChallengePrepView view = Open();
    Assert.True(Wiring.RunUntil(() => ripple.IsPlayingHint, 30));
    DisplayPonyPrep pony = view.ItemControllers.GetUnlockedVisiblePonies()[0];
    Assert.Equal(pony.SpecialButton.transform.position, ripple.transform.position);
    pony.SpecialButton.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengePrepInfoView));
    Assert.False(ripple.IsPlayingHint);
    Frames(30 * 30); // the narrator's line on the popup (its voice-over) ends: a ripple on it, played until the popup closes
    Assert.True(ripple.IsPlayingHint);
    Assert.Equal("InfoBoxRippleHint", ripple.HintID);
    LocalizedText description = (LocalizedText)Flow.CurrentView.Get("m_PonyInfo").Get("m_SpecialDesc");
    Assert.Equal("SPECIAL_DESC_" + pony.PonyId + "\n\nMOST_EFFECTIVE_" + PocketPonyDataManager.Instance.GetPonyData(pony.PonyId).Element, description.CurrentText);
    int purchases = 0;
    CallbackWrapper purchase = new CallbackWrapper();
    purchase.Callback += () => purchases++;
    Assert.True(Flow.TriggerAction("CLOSE", new Dictionary<string, object> { { "PURCHASE_CALLBACK", purchase } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView == view));
    Assert.False(ripple.IsPlayingHint);
    Assert.False(SaveManager.Instance.ChallengePrepSpecialInfoFTUX);
    Assert.Equal(1, purchases);

    ((UIButton)((CPSaddlebagBoost)ShelfBoost(view, "POWER").Get("m_SaddlebagBoost")).SpecialButton).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengePrepInfoView));
    Assert.Equal("BOOST_DESC_POWER", Flow.CurrentView.Get("m_BoostInfo").Get("m_SpecialDesc").Get("m_Key"));

    // Back with a pony bought from a mystery box: the prep remembers it for its return and leaves for the box sequence,
    // whose saddlebag comes back to the prep.
    Assert.True(Flow.TriggerAction("CLOSE", new Dictionary<string, object> { { "OPEN_MYSTERY_BOX_POP_UP", null }, { "PonyId", "GABBY" } }));
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "OPEN_SADDLEBAG_PONIES" && !Flow.IsBusy));
    Assert.Equal(ePocketPonyId.GABBY, ChallengePrepView.SaveState.RedirectPony);
    Assert.Equal(FlowConstants.GO_TO_CHALLENGE_PREP, Flow.SavedBackAction);
  }

  [Fact] // CP12: the shelf lays a pony entry per pony between shelves (half shelves at the ends); a pony's display comes from
  // the pool when its entry shows and goes back when it hides; a pony that fits no slot shows as unavailable; the sort
  // button turns the shelf to the rainbow ponies
  public void Pony_shelf_lays_out_the_ponies_between_shelves()
  {
    Unlock(ePocketPonyId.FLUTTERSHY);
    ChallengePrepView view = Open(Mission3());
    List<ScrollDataItem> items = view.ItemControllers.PonyScrollItemController.ScrollData.ComponentList;
    int ponies = PocketPonyProgressionManager.Instance.SortedPonyCount;
    Assert.Equal(2 * ponies + 1, items.Count);
    Assert.True(items.Where((item, i) => i % 2 == 0).All(item => item.ItemId == "SHELF"));
    Assert.True(float.IsFinite(items[2].transform.localScale.x));
    Assert.Equal(items[0].transform.localScale.x * 2, items[2].transform.localScale.x, 3);
    Assert.Equal(ePocketPonyId.FLUTTERSHY, ((CPScrollDataItemPony)items[1]).PonyVisuals.PonyId);
    Assert.True(((CPScrollDataItemPony)items[1]).PonyVisuals.IsAvailable);
    Assert.False(((CPScrollDataItemPony)items[3]).PonyVisuals.IsAvailable);

    PonyShelfVisualsController second = ((CPScrollDataItemPony)items[3]).PonyVisuals;
    DisplayPonyPrep display = second.Visual;
    second.gameObject.SetActive(false);
    Assert.Null(second.Visual);
    Assert.Same(display, ((PonyShelfBuilder)view.ItemControllers.Get("m_PonyShelfBuilder")).PonyPool.Get());
    second.gameObject.SetActive(true);

    // The sort button turns the shelf to the rainbow ponies, each in its classic form's place; a rainbow pony fits any element.
    Unlock(ePocketPonyId.RBW_PINKIE_PIE);
    ((UIButton)view.Get("m_SortButton").Get("m_Button")).OnButtonFire();
    Assert.True(RainbowMode.IsEnabled(RainbowMode.eLocation.CHALLENGE_PREP));
    Assert.Equal(ePocketPonyId.RBW_PINKIE_PIE, ((CPScrollDataItemPony)items[1]).PonyVisuals.PonyId);
    Assert.Contains(ePocketPonyId.RBW_PINKIE_PIE, view.AvailablePoniesPerSlot[0]);
  }

  [Fact] // CP5, CP7: the tutorial challenge's prep (an FTUX entity) has no way back, shows its drag hint without waiting, and once
  // its team is full goes straight to the challenge, a second later
  public void Tutorial_prep_has_no_back_and_goes_straight_to_the_challenge()
  {
    Unlock(TEAM);
    DragHint drag = LoadedHint<DragHint>();
    ChallengePrepView view = Open(ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.RARITY,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>()));
    Assert.True(view.IsFTUX);
    Assert.True(Wiring.RunUntil(() => drag.IsPlayingHint, 5));
    FlowManager.Instance.OnBackButtonPressed();
    Assert.Equal("GO_TO_CHALLENGE_PREP", Flow.LastUsedActionKey);

    for (int i = 0; i < TEAM.Length; i++) Drag(ShelfPony(view, TEAM[i]).TouchableComponent, Slot(i));
    Assert.Equal("GO_TO_CHALLENGE", Flow.LastUsedActionKey);
    Frames(25);
    Assert.Same(view, Flow.CurrentView);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView, 600));
  }

  [Fact] // CP5: a pony on offer and a slot left empty that none of the player's ponies can fill: the team is done, the offer
  // comes up (once), and Later moves on to the boosts over the filled slots
  public void A_slot_left_empty_brings_the_pony_offer_then_the_boosts()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    Unlock(ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE);
    SaveManager.Instance.SavePonyUpsell("SCOOTALOO", "NONE", 0, default(System.DateTime), 0, UpsellUtilities.eLocation.None);
    UpsellUtilities.Instance.ReloadUpsell();
    ChallengePrepView view = Open();
    UpsellPonyChallengePrepPopup offer = (UpsellPonyChallengePrepPopup)view.Get("m_PonyUpsell");
    Drag(ShelfPony(view, ePocketPonyId.FLUTTERSHY).TouchableComponent, Slot(0));
    Assert.False(offer.gameObject.activeSelf);
    Drag(ShelfPony(view, ePocketPonyId.PINKIE_PIE).TouchableComponent, Slot(1));
    Assert.True(offer.gameObject.activeSelf);
    Assert.True(SaveManager.Instance.HasSeenInitialSlotUpsell);
    Assert.True(Wiring.RunUntil(() => ((GameObject)offer.Get("m_Arrow")).activeSelf, 30));

    offer.LaterButton.OnButtonFire();
    ChallengePrepBoostSlot[] boostSlots = view.GetComponentsInChildren<ChallengePrepBoostSlot>();
    Assert.True(Wiring.RunUntil(() => !offer.gameObject.activeSelf && boostSlots[0].IsEquippable, 60));
    Assert.Equal(new[] { true, true, false }, boostSlots.Select(slot => slot.IsEquippable));
  }
}
