using System.Collections.Generic;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;
using TelraTia.GUIControl;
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
    // As AppLauncher: the top bar and the lock state; the flow starts on a plain popup.
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    StoreUtilities.InitializePonyLockState();
    ((System.Collections.Hashtable)ConfigurationManager.Instance.Get("m_Values"))["ActiveDioramaList"] =
      new System.Collections.ArrayList { "MANE_SIX", "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" };
    eSaddlebagDiorama.Refresh();
    Flow.Launch("XML/Flow", "DAILY_BONUS", false);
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

  static bool Go(string action, Dictionary<string, object> parameters = null)
  {
    bool displayed = false;
    return Flow.TriggerAction(action, parameters, () => displayed = true) && Wiring.RunUntil(() => displayed && !Flow.IsBusy);
  }

  static string BoxStep()
  {
    MysterBoxRevealContext box = Object.FindObjectOfType<MysterBoxRevealContext>();
    State state = box == null ? null : box.Get<State>("m_CurrentState");
    return state == null ? null : state.StateId;
  }

  /// <summary>The box of the sequence on screen: slid in, each tap sent to its button (as the Player's send), then burst open.</summary>
  internal static PocketPonyData OpenBox()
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

  [Fact] // E9: three boxes earned: each opened by its taps reveals and unlocks its pony; each reloads the sequence for the next (its
  // wipe shown again), the last closes to the ponies screen's reveal
  public void Earned_boxes_open_one_after_another_then_reveal_their_ponies()
  {
    GameSeed.SetUniqueId("E9a"); // a player whose three draws are new ponies
    StoreUtilities.UnlockPony(ePocketPonyId.RARITY);
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 3, eMysteryBoxType.COMMON);
    FlowConstants.TriggerMysteryBoxSequence();

    List<ePocketPonyId> opened = new List<ePocketPonyId>();
    for (int held = 2; held >= 0; held--)
    {
      PocketPonyData pony = OpenBox();
      Assert.DoesNotContain(pony.PonyId, opened);
      opened.Add(pony.PonyId);
      Assert.Equal(held, MysteryBoxCurrencyManager.NumBoxes);
      Assert.True(Wiring.RunUntil(() => Rewards.PonyRewards.ContainsKey(pony.PonyId)));
    }
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_PONIES" && !Flow.IsBusy));
    Assert.Equal(opened[2], Rewards.LastRewardToReveal);
    Assert.True(Wiring.RunUntil(() => Rewards.PonyRewards.Count == 0, 1200)); // all revealed on their dioramas
  }

  [Fact] // E9, CP16: ponies won GABBY (completing CUTIE_MARK_CRUSADERS), FLUTTERSHY, GABBY are revealed in that order, all three; the
  // completed diorama celebrates once, after the last reveal on it
  public void A_diorama_completed_among_rewards_won_twice_celebrates_once_after_its_last_reveal()
  {
    foreach (ePocketPonyId owned in new[] { ePocketPonyId.FLUTTERSHY, ePocketPonyId.PINKIE_PIE, ePocketPonyId.SCOOTALOO, ePocketPonyId.SWEETIE_BELLE, ePocketPonyId.APPLE_BLOOM, ePocketPonyId.GABBY })
      StoreUtilities.UnlockPony(owned);
    DioramaScenes.Reward(ePocketPonyId.GABBY, false); // the first two boxes' ponies
    DioramaScenes.Reward(ePocketPonyId.FLUTTERSHY, false);
    FlowConstants.TriggerMysteryBoxSequence(new Dictionary<string, object> { { "PonyId", ePocketPonyId.GABBY } });
    Assert.True(Wiring.RunUntil(() => Top == "MYSTERY_BOX_SEQUENCE" && BoxStep() == "TAP"));
    GameObject.Find("BoxTap").SendMessage("OnButtonFire");
    Frames(1);
    GameObject.Find("BoxTensionTap").SendMessage("OnButtonFire");
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_PONIES" && Rewards.RemainingRewardReveals == 3, 600));

    DioramaCompleteContext complete = Object.FindObjectOfType<DioramaCompleteContext>();
    int celebrations = 0;
    bool celebrating = false;
    Assert.True(Wiring.RunUntil(() =>
    {
      if (!celebrating && complete.Get<State>("m_CurrentState") != null) celebrations++;
      celebrating = complete.Get<State>("m_CurrentState") != null;
      return Rewards.PonyRewards.Count == 0;
    }, 1500));
    Assert.Equal(1, celebrations);
  }

  [Fact] // E8, CP15: a pony of the Mane Six past their common ones, given in a box, is revealed onto its own pony of the game's diorama
  public void Given_pony_is_revealed_onto_its_pony_of_the_game_diorama()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    FlowConstants.TriggerMysteryBoxSequence(new Dictionary<string, object> { { "PonyId", ePocketPonyId.RARITY } });
    OpenBox();
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_PONIES" && Rewards.PonyRewards.ContainsKey(ePocketPonyId.RARITY)));
    DioramaPonyRevealContext reveal = ((SaddlebagPoniesTabView)Flow.CurrentView).Get<DioramaPonyRevealContext>("m_DioramaPonyRevealContext");
    Assert.True(Wiring.RunUntil(() => reveal.TargetPony != null && reveal.TargetPony.PonyId == ePocketPonyId.RARITY, 300));
    Assert.Equal("MANE_SIX", reveal.SelectedDiorama.ItemId);
  }

  [Fact] // E8, E11: on the game's own dioramas on show, the ponies screen loads each with a slot for each of its ponies, and each of those ponies can be offered in the pony upsell
  public void Every_diorama_on_show_loads_and_each_of_its_ponies_can_be_offered()
  {
    SceneManager.sceneLoaded += StoreTests.Scenes.Wire;
    ConfigurationManager.Instance.Initialize();
    eSaddlebagDiorama.Refresh();
    Assert.True(Go("OPEN_SADDLEBAG_PONIES", new Dictionary<string, object> { { SaddlebagPoniesTabView.PONY_DIORAMA_INDEX_KEY, 0 } }));
    SaddlebagPonyItemManager dioramas = ((SaddlebagPoniesTabView)Flow.CurrentView).Get<SaddlebagPonyItemManager>("m_SaddlebagPonyItemManager");
    for (int index = 0; index < eSaddlebagDiorama.DioramaOrderList.Count; index++)
    {
      if (index > 0) dioramas.Get<UIButton>("m_RightArrow").OnButtonFire();
      Assert.True(Wiring.RunUntil(() => dioramas.CurrentDioramaIndex == index, 30));
      PonyScrollDataItem diorama = (PonyScrollDataItem)dioramas.Get<ScrollItemController>("ast").GetSelectedComponent();
      Assert.Equal(eSaddlebagDiorama.DioramaOrderList[index], diorama.ItemId);
      Assert.Equal(PocketPonyDataManager.Instance.GetPoniesFromDiorama(diorama.ItemId), diorama.Ponies.ConvertAll(pony => pony.PonyId));
    }
    foreach (ePocketPonyId pony in ePocketPonyId.ALL_AVAILABLE.FindAll(ePocketPonyId.ALL_CLASSIC.Contains))
    {
      SaveManager.Instance.SavePonyUpsell((string)pony, (string)ePocketPonyId.NONE, 0, default(System.DateTime), 0, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp);
      UpsellUtilities.Instance.ReloadUpsell();
      Assert.True(Go("GO_TO_PONY_UPSELL"), pony);
      Assert.True(Go("CLOSE"));
    }
    SceneManager.sceneLoaded -= StoreTests.Scenes.Wire;
  }

  [Fact] // E8: the ponies screen opens on the asked diorama with the pony tap hint; a pony bought there opens its box over it, and the box closes to the pony's reveal on the screen
  public void Ponies_screen_opens_its_dioramas_and_a_pony_bought_there_is_opened_and_revealed()
  {
    SceneManager.sceneLoaded += StoreTests.Scenes.Wire;
    RippleHint ripple = LoadedHint<RippleHint>();
    StoreUtilities.UnlockPony(ePocketPonyId.RARITY);
    Assert.True(Go("OPEN_SADDLEBAG_PONIES", new Dictionary<string, object> { { SaddlebagPoniesTabView.PONY_DIORAMA_INDEX_KEY, 1 } }));
    SaddlebagPoniesTabView tab = (SaddlebagPoniesTabView)Flow.CurrentView;
    ScrollItemController scroller = tab.Get<SaddlebagPonyItemManager>("m_SaddlebagPonyItemManager").Get<ScrollItemController>("ast");
    Assert.Equal(new[] { "MANE_SIX", "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION" }, scroller.ScrollData.ComponentList.ConvertAll(item => item.ItemId).ToArray());
    Assert.Equal("CUTIE_MARK_CRUSADERS", scroller.GetSelectedComponent().ItemId);
    Assert.True(Wiring.RunUntil(() => ripple.IsPlayingHint && ripple.HintID == SaddlebagPoniesTabView.DIORAMA_PONY_REVEAL_HINT));

    GemCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 40);
    Assert.True(Go(BasePurchaseConfirmationPopup.GO_TO_PURCHASE_CONFIRMATION_POPUP, new Dictionary<string, object> {
      { BasePurchaseConfirmationPopup.SELECTED_PONY_ID_KEY, ePocketPonyId.SCOOTALOO }, { BasePurchaseConfirmationPopup.PURCHASE_COST_KEY, "30" },
      { BasePurchaseConfirmationPopup.CURRENCY_TYPE_KEY, typeof(GemCurrency).ToString() } }));
    ((UIButton)Flow.CurrentView.Get("m_PurchaseButton")).OnButtonFire();
    Assert.Equal(ePocketPonyId.SCOOTALOO, OpenBox().PonyId);
    Assert.Equal((0, ""), (MysteryBoxCurrencyManager.NumBoxes, SaveManager.Instance.PurchasedPony));
    Assert.True(Wiring.RunUntil(() => Top == "SADDLEBAG_PONIES" && Rewards.PonyRewards.ContainsKey(ePocketPonyId.SCOOTALOO)));
    Assert.True(Wiring.RunUntil(() => Rewards.PonyRewards.Count == 0, 900));
    Assert.True(((PonyScrollDataItem)scroller.GetSelectedComponent()).Ponies[0].IsUnlocked); // SCOOTALOO shows as owned
    SceneManager.sceneLoaded -= StoreTests.Scenes.Wire;
  }

  [Fact] // E9 rules: a box already on screen does not slide in; idle at its tap a ripple hints at it, the tap (or back) stops it; the first pony owned leads on to Twilight's dialog
  public void First_box_skips_its_slide_in_hints_when_idle_and_leads_to_the_character_dialog()
  {
    RippleHint ripple = LoadedHint<RippleHint>();
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 1, eMysteryBoxType.RARE);
    FlowConstants.TriggerMysteryBoxSequence(new Dictionary<string, object> { { "IsSlidingIn", false } });
    Assert.True(Wiring.RunUntil(() => BoxStep() == "TAP", 60));
    Assert.Equal(0, ((UnityEngine.Playables.PlayableDirector)Object.FindObjectOfType<MysteryBoxSlideInState>().Get("m_Director")).time);
    Frames(155); // 5 s idle
    Assert.True(ripple.IsPlayingHint);
    Assert.Equal("MYSTERY_BOX_INACTIVITY_HINT", ripple.HintID);
    Input.Press(KeyCode.Escape); // the back button: a tap
    Assert.True(Wiring.RunUntil(() => BoxStep() == "TENSION_TAP", 5));
    Assert.False(ripple.IsPlayingHint);
    GameObject.Find("BoxTensionTap").SendMessage("OnButtonFire");
    Assert.True(Wiring.RunUntil(() => BoxStep() == "EXPLODE", 5));
    Assert.Single(StoreUtilities.GetUnlockedPonies());
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_CHARACTER_DIALOG", 300));
    Assert.Equal(eMysteryBoxType.RARE, PocketPonyDataManager.Instance.GetPonyData(StoreUtilities.GetUnlockedPonies()[0]).MysteryBoxRarity);
  }

  [Fact] // E8 rules: the offered pony's diorama shows the pooled picture over it; unloaded, the diorama gives the picture back to the pool
  public void Offered_ponys_picture_goes_back_to_the_pool_when_its_diorama_unloads()
  {
    SaveManager.Instance.SavePonyUpsell((string)ePocketPonyId.SCOOTALOO, (string)ePocketPonyId.NONE, 0, System.DateTime.Now.AddHours(1), 0, UpsellUtilities.eLocation.SuccessPayoff_BitsAndXp);
    UpsellUtilities.Instance.ReloadUpsell();
    SaddlebagPonyItemManager dioramas = DioramaScenes.Dioramas(new GameObject("PoniesScreen").transform);
    DioramaPonyRevealPool pool = dioramas.Get<SaddlebagDioramaController>("m_SaddlebagDioramaController").Get<DioramaPonyRevealPool>("m_DioramaPonyRevealPool");
    DioramaPonyRevealReward picture = DioramaScenes.Child<DioramaPonyRevealReward>(pool.transform, "Picture");
    Wiring.Fill(picture);
    pool.Add(picture);

    dioramas.Initialize(1, true);
    Assert.Equal("Pony0", picture.transform.parent.name); // over SCOOTALOO
    Assert.True(picture.GodRays.activeSelf);
    for (int centre = 2; centre <= 3; centre++)
    {
      dioramas.Get<UIButton>("m_RightArrow").OnButtonFire();
      Assert.True(Wiring.RunUntil(() => dioramas.CurrentDioramaIndex == centre, 30));
    }
    Assert.Same(pool.transform, picture.transform.parent);
    Assert.False(picture.GodRays.activeSelf);
    Assert.Same(picture, pool.Get());
  }

  [Fact] // E9 rules: a quest's pony comes without a box: one already owned shows as a duplicate (no XP bar) and the box held stays, to be opened next
  public void Given_pony_already_owned_is_a_duplicate_and_spends_no_box()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.RARITY);
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 1, eMysteryBoxType.COMMON);
    FlowConstants.TriggerMysteryBoxSequence(new Dictionary<string, object> { { "PonyId", ePocketPonyId.FLUTTERSHY } });
    Assert.True(Wiring.RunUntil(() => Top == "MYSTERY_BOX_SEQUENCE" && BoxStep() == "TAP"));
    GameObject.Find("BoxTap").SendMessage("OnButtonFire");
    Frames(1);
    GameObject.Find("BoxTensionTap").SendMessage("OnButtonFire");
    Assert.True(Wiring.RunUntil(() => BoxStep() == "EXPLODE", 5));
    MysteryBoxPonyReveal reveal = Object.FindObjectOfType<MysteryBoxPonyReveal>();
    Assert.True(reveal.IsDuplicatePony);
    Assert.False(reveal.GetComponentInChildren<TimelineAnimationStarter>(true).gameObject.activeSelf);
    Assert.Equal(1, MysteryBoxCurrencyManager.NumBoxes);
    MysterBoxRevealContext box = Object.FindObjectOfType<MysterBoxRevealContext>();
    Assert.True(Wiring.RunUntil(() => Rewards.PonyRewards.ContainsKey(ePocketPonyId.FLUTTERSHY) && BoxStep() == "TAP"));
    Assert.NotSame(box, Object.FindObjectOfType<MysterBoxRevealContext>()); // the sequence reloaded for the box held
  }
}
