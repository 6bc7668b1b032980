using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.ChallengePrep;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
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
    SceneManager.sceneLoaded += Wire;
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    eSaddlebagDiorama.Initialize();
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
  }

  /// <summary>The prep of the mission (MISSION_1 by Twilight in the first hallway, or a Discord one), opened through the flow.</summary>
  static ChallengePrepView Open(ChallengeDefinition challenge = null)
  {
    challenge = challenge ?? ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string>(), new List<string>());
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE_PREP", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengePrepView));
    return (ChallengePrepView)Flow.CurrentView;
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

  /// <summary>The place of the slot (0 left, 1 middle, 2 right).</summary>
  static Vector3 Slot(int index) { return new Vector3((index - 1) * PrepScene.SLOT_X, PrepScene.SLOT_Y, 0); }

  [Fact] // CP1: the prep opens with a slot for each of the mission's requirements
  public void Prep_opens_with_the_missions_slots()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    ChallengePrepView view = Open();
    PocketPoniesSlotObserver slots = PonySlots(view);
    Assert.Equal(3, slots.NumberOfEquippableSlots);
  }

  [Fact] // CP3-CP6: ponies dragged onto the slots (stored middle, left, right), the boost panel once they are full, a boost
  // onto a pony, then Next starts the challenge with them: ponies marked equipped, one boost spent per boosted pony
  public void Ponies_and_boosts_chosen_on_the_slots_go_into_the_challenge()
  {
    SaveManager.Instance.ChallengePrepBoostFTUX = false;
    foreach (ePocketPonyId pony in new[] { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO }) StoreUtilities.UnlockPony(pony);
    BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, "BoostPack_HP", eBoostType.HP);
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
}
