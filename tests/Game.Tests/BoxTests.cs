using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// E8, E9: the ponies screen and the mystery box opening, through the flow on scenes wired as their files (BoxScenes).
/// </summary>
public class BoxTests : GameTest
{
  public BoxTests()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire;
    // As AppLauncher: the top bar and the lock state; the flow starts on a plain view (a PopupView).
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    StoreUtilities.InitializePonyLockState();
    ((System.Collections.Hashtable)ConfigurationManager.Instance.Get("m_Values"))["ActiveDioramaList"] =
      new System.Collections.ArrayList { "MANE_SIX", "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" };
    eSaddlebagDiorama.Refresh();
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  /// <summary>The dioramas on show are static: the next test starts with the default ones.</summary>
  public override void Dispose()
  {
    SceneManager.sceneLoaded -= BoxScenes.Wire;
    ConfigurationManager.Instance.Initialize();
    eSaddlebagDiorama.Refresh();
    base.Dispose();
  }

  static FlowManager Flow { get { return FlowManager.Instance; } }
  static string Top { get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; } }
  static MysteryBoxRewardManager Rewards { get { return MysteryBoxRewardManager.Instance; } }

  static string BoxStep()
  {
    MysterBoxRevealContext box = Object.FindObjectOfType<MysterBoxRevealContext>();
    State state = box == null ? null : box.Get<State>("m_CurrentState");
    return state == null ? null : state.StateId;
  }

  /// <summary>The box of the sequence on screen: slid in, each tap sent to its button (as the Player's send), then burst open.</summary>
  static PocketPonyData OpenBox()
  {
    Assert.True(Wiring.RunUntil(() => Top == "MYSTERY_BOX_SEQUENCE" && BoxStep() == "TAP"));
    PocketPonyData pony = Object.FindObjectOfType<MysterBoxRevealContext>().PonyData;
    Assert.False(StoreUtilities.IsPonyUnlocked(pony.PonyId));
    GameObject.Find("BoxTap").SendMessage("OnButtonFire");
    Assert.True(Wiring.RunUntil(() => BoxStep() == "TENSION_TAP", 5));
    GameObject.Find("BoxTensionTap").SendMessage("OnButtonFire");
    Assert.True(Wiring.RunUntil(() => BoxStep() == "EXPLODE", 5));
    Assert.True(StoreUtilities.IsPonyUnlocked(pony.PonyId));
    return pony;
  }

  [Fact] // E9: two boxes earned: each opened by its taps reveals and unlocks its pony; the first reloads the sequence for the second, which closes to the ponies screen's reveal
  public void Earned_boxes_open_one_after_another_then_reveal_their_ponies()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.RARITY);
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 2, eMysteryBoxType.COMMON);
    FlowConstants.TriggerMysteryBoxSequence();

    PocketPonyData first = OpenBox();
    Assert.Equal(1, MysteryBoxCurrencyManager.NumBoxes);
    Assert.True(Wiring.RunUntil(() => Rewards.HasReward(first.PonyId)));
    PocketPonyData second = OpenBox();
    Assert.NotEqual(first.PonyId, second.PonyId);
    Assert.Equal(0, MysteryBoxCurrencyManager.NumBoxes);
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_PONIES" && Rewards.HasReward(second.PonyId)));
    Assert.Equal(second.PonyId, Rewards.LastRewardToReveal);
    Assert.True(Wiring.RunUntil(() => Rewards.PonyRewards.Count == 0, 900)); // both revealed on their dioramas
  }
}
