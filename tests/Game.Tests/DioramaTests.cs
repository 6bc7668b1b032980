using System;
using System.Collections.Generic;
using System.Reflection;
using TelraTia.GUIControl;
using PocketPonies.MysteryBoxes;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// CP15-CP18: the diorama reveal, completion and tutorial contexts and the mystery box pony reveal: each context is
/// run here through its own Initialize and start, on parts laid out as the scene has them (DioramaScenes), under
/// frames.
/// </summary>
public class DioramaTests : GameTest
{
  public DioramaTests() { SceneManager.sceneLoaded += DioramaScenes.Wire; }

  public override void Dispose() { SceneManager.sceneLoaded -= DioramaScenes.Wire; ConfigurationManager.Instance.Initialize(); base.Dispose(); }

  static FlowManager Flow { get { return FlowManager.Instance; } }

  static MysteryBoxRewardManager Rewards { get { return MysteryBoxRewardManager.Instance; } }

  static void Launch() { new GameObject("AppLauncher").AddComponent<AppLauncher>(); Frames(2); }

  static DisplayPonyDiorama PonyOf(PonyScrollDataItem diorama, ePocketPonyId id) { return diorama.Ponies.Find(pony => pony.PonyId == id); }

  /// <summary>Runs the reveal of the rewards given, as the ponies screen does when a box closes.</summary>
  static bool RunReveal(DioramaPonyRevealContext reveal, int maxFrames = 600)
  {
    bool done = false;
    Rewards.InitializeRewardReveals();
    reveal.Initialize(() => done = true);
    reveal.StartContext();
    return Wiring.RunUntil(() => done, maxFrames);
  }

  [Fact] // CP15: the won pony's diorama slides in while its picture flies onto the pony, which then shows as owned
  public void Reveal_slides_the_diorama_in_and_shows_the_won_pony()
  {
    Launch();
    StoreUtilities.UnlockPony(ePocketPonyId.APPLE_BLOOM); // the box's pony
    DioramaPonyRevealReward reward = DioramaScenes.Reward(ePocketPonyId.APPLE_BLOOM, true);
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    DisplayPonyDiorama pony = PonyOf(diorama, ePocketPonyId.APPLE_BLOOM);
    Assert.False(pony.IsUnlocked); // still to be revealed
    DioramaPonyRevealContext reveal = DioramaScenes.Reveal(diorama);

    Assert.True(RunReveal(reveal));
    Assert.Same(diorama, reveal.SelectedDiorama);
    Assert.Same(pony, reveal.TargetPony);
    Assert.Equal(Vector3.zero, diorama.transform.localPosition);
    Assert.Equal(pony.transform.position, reward.transform.position);
    Assert.True(pony.IsUnlocked && pony.PonySprite.gameObject.activeInHierarchy);
    Assert.False(diorama.Crystals[2].gameObject.activeSelf);
    Assert.True(diorama.Crystals[0].gameObject.activeSelf);
    Assert.Equal(0, Rewards.RemainingRewardReveals);
    Assert.Empty(reveal.CompletedDioramaIds);
    DioramaPonyRevealUIState ui = reveal.GetComponentInChildren<DioramaPonyRevealUIState>(); // then the title dropped in, the arrows shown
    Assert.Equal(Vector3.zero, ui.Get<GameObject>("m_Title").transform.localPosition);
    Assert.Equal(1f, ui.Get<AlriLix>("m_LeftArrow").Alpha);
    Assert.Equal("GO_TO_OVERWORLD", TopHUDController.Instance.CurrentBackButtonAction);
  }

  [Fact] // CP15: the title step's back action: a saved one, but never back to a payoff; its offsets are made once however often it is readied
  public void Reveal_title_step_picks_the_back_action()
  {
    Launch();
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    DioramaPonyRevealContext reveal = DioramaScenes.Reveal(diorama);
    DioramaPonyRevealUIState ui = reveal.GetComponentInChildren<DioramaPonyRevealUIState>();
    reveal.Initialize(null);
    reveal.Initialize(null);
    Assert.Equal((-20f, -30f), (ui.Get<Vector3>("m_TitleDownEndPosition").y, ui.Get<Vector3>("m_RightArrowBeginPosition").x));
    foreach ((string saved, string back) in new[] { ("GO_TO_MAP", "GO_TO_MAP"), ("GO_TO_SUCCESS_PAYOFF", "GO_TO_OVERWORLD") })
    {
      Flow.SavedBackAction = saved;
      reveal.SetCurrentState("UI");
      Assert.Equal(back, TopHUDController.Instance.CurrentBackButtonAction);
    }
  }

  [Fact] // CP15: two ponies won on one diorama: the second reveal keeps the diorama in place and ends at once
  public void Second_reveal_on_the_same_diorama_does_not_slide_again()
  {
    Launch();
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    StoreUtilities.UnlockPony(ePocketPonyId.GABBY);
    DioramaScenes.Reward(ePocketPonyId.SCOOTALOO, false);
    DioramaScenes.Reward(ePocketPonyId.GABBY, true);
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    DioramaPonyRevealContext reveal = DioramaScenes.Reveal(diorama);
    List<ePocketPonyId> revealed = new List<ePocketPonyId>();

    Rewards.InitializeRewardReveals();
    reveal.Initialize(() => revealed.Add(ePocketPonyId.NONE));
    reveal.StartContext();
    Assert.True(Wiring.RunUntil(() => PonyOf(diorama, ePocketPonyId.SCOOTALOO).IsUnlocked, 100));
    Assert.False(PonyOf(diorama, ePocketPonyId.GABBY).IsUnlocked);
    Assert.Equal(1, Rewards.RemainingRewardReveals);
    Frames(2);
    Assert.True(PonyOf(diorama, ePocketPonyId.GABBY).IsUnlocked);
    Assert.Same(PonyOf(diorama, ePocketPonyId.GABBY), reveal.TargetPony);
    Assert.Single(revealed);
  }

  [Fact] // CP16: the pony completing its diorama: the completion pays nothing more (the unlock paid it), tallies gems then bits on the top bar, then the double XP reveal
  public void Completing_reveal_tallies_the_reward_paid_once_then_reveals_double_xp()
  {
    Launch();
    foreach (ePocketPonyId id in new[] { ePocketPonyId.SCOOTALOO, ePocketPonyId.SWEETIE_BELLE, ePocketPonyId.APPLE_BLOOM, ePocketPonyId.GABBY })
      StoreUtilities.UnlockPony(id);
    Assert.Equal((8, 160), (GemCurrencyManager.GetFundsAmount(), BitCurrencyManager.GetFundsAmount())); // 4 ponies × 2 gems, × 40 bits
    DioramaScenes.Reward(ePocketPonyId.GABBY, true);
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    DioramaPonyRevealContext reveal = DioramaScenes.Reveal(diorama);
    DioramaCompleteContext complete = reveal.Get<DioramaCompleteContext>("m_DioramaCompleteContext");
    BitUIController bits = TopHUDController.Instance.BitUIController;

    Rewards.InitializeRewardReveals();
    bool done = false;
    reveal.Initialize(() => done = true);
    Assert.Equal(new List<string> { "CUTIE_MARK_CRUSADERS" }, reveal.CompletedDioramaIds);
    reveal.StartContext();
    Assert.True(Wiring.RunUntil(() => complete.Get<State>("m_CurrentState") != null, 100));
    Assert.Equal(new List<ePocketPonyId> { ePocketPonyId.GABBY }, complete.RevealedPonyIds);
    Assert.Equal("0", bits.transform.Find("Display").GetComponent<TextMesh>().text); // the balance less the reward, which tallies in
    Assert.True(Wiring.RunUntil(() => complete.Get<State>("m_CurrentState") is DioramaCompleteDoubleXpState, 600));
    Assert.Equal("160", bits.transform.Find("Display").GetComponent<TextMesh>().text);
    Assert.True(Wiring.RunUntil(() => done, 600));
    Assert.Equal((8, 160), (GemCurrencyManager.GetFundsAmount(), BitCurrencyManager.GetFundsAmount()));
    Assert.All(diorama.Ponies, pony => Assert.True(pony.EarnsDoubleXP && pony.Level == 2 && pony.PonySprite.gameObject.activeInHierarchy));
  }

  [Fact] // CP17: with three ponies of the diorama owned and the chest unseen, the chest is circled; a tap opens the chest popup (tokens black while locked, the tutorial marked seen); focus back ends the step and gives the chest its own tap back
  public void Chest_tutorial_leads_to_the_chest_popup_once()
  {
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD")); // as AppLauncher, on a plain first view
    StoreUtilities.InitializePonyLockState();
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
    var pool = (Dictionary<Type, List<Hint>>)typeof(HintManager).GetField("m_Hints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HintManager.Instance);
    pool[typeof(CircleHint)] = new List<Hint> { new GameObject("Circle").AddComponent<CircleHint>() };
    foreach (ePocketPonyId id in new[] { ePocketPonyId.SCOOTALOO, ePocketPonyId.SWEETIE_BELLE, ePocketPonyId.APPLE_BLOOM })
      StoreUtilities.UnlockPony(id);
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    UIButton chest = diorama.ChestTransform.GetComponent<UIButton>();
    DioramaPonyFTUXContext tutorial = DioramaScenes.Tutorial();
    bool done = false;

    tutorial.Initialize(() => done = true, diorama, PonyOf(diorama, ePocketPonyId.APPLE_BLOOM), false);
    tutorial.StartFlow();
    Frames(60); // the circle closes on the chest
    chest.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is DioramaChestPopupView));
    DioramaChestPopupView popup = (DioramaChestPopupView)Flow.CurrentView;
    var tokens = (System.Collections.IList)popup.Get("m_EvenPonyTokens");
    AlriLix Token(int slot) { return (AlriLix)tokens[slot].Get("PonyAsset"); }
    Assert.Equal(("Bonus_Scootaloo", "Bonus_Gabby"), (Token(2).CurrentSprite, Token(3).CurrentSprite)); // from the middle out: 2, 0, 1, 3
    Assert.Equal(Color.black, Token(3).color);
    Assert.NotEqual(Color.black, Token(2).color);
    Assert.True(SaveManager.Instance.HasSeenDioramaChestFTUX);
    Assert.False(done);

    Flow.TriggerAction("CLOSE");
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !(Flow.CurrentView is DioramaChestPopupView)));
    tutorial.OnContextGainFocus(new Dictionary<string, object>()); // as the ponies screen passes its focus on
    Frames(1);
    Assert.True(done);
    Assert.Null(tutorial.SelectedDiorama);
    chest.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is DioramaChestPopupView));
  }

  [Fact] // CP17: the chest step ends at once with fewer than three of the diorama's ponies owned; after a completing reveal the tutorial is skipped
  public void Chest_tutorial_waits_for_three_ponies()
  {
    StoreUtilities.InitializePonyLockState();
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    StoreUtilities.UnlockPony(ePocketPonyId.SWEETIE_BELLE);
    PonyScrollDataItem diorama = DioramaScenes.Diorama(null, eSaddlebagDiorama.CUTIE_MARK_CRUSADERS);
    DioramaPonyFTUXContext tutorial = DioramaScenes.Tutorial();
    int done = 0;
    tutorial.Initialize(() => done++, diorama, PonyOf(diorama, ePocketPonyId.SCOOTALOO), false);
    tutorial.StartFlow();
    Frames(1);
    Assert.Equal(1, done);
    StoreUtilities.UnlockPony(ePocketPonyId.APPLE_BLOOM);
    tutorial.Initialize(() => done++, diorama, PonyOf(diorama, ePocketPonyId.SCOOTALOO), true);
    tutorial.StartFlow();
    Assert.Equal(2, done);
    Assert.False(SaveManager.Instance.HasSeenDioramaChestFTUX);
  }

  [Fact] // E8, F12: with the map dragged 600 and the ponies tab opened from it, a finger on a diorama's chest where the GUI shows it opens the chest popup
  public void Diorama_chest_answers_a_finger_over_a_dragged_map()
  {
    SceneManager.sceneLoaded += OverworldScenes.Wire;
    SceneManager.sceneLoaded += BoxScenes.Wire;
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    Launch();
    Assert.True(Wiring.RunUntil(() => Flow.CurrentView is MapView && !Flow.IsBusy));
    Wiring.Drag(900, 300);
    Assert.Equal(600f, CameraManager.Instance.MainCamera.transform.position.x, 3);
    Assert.True(Flow.TriggerAction("OPEN_SADDLEBAG_PONIES", new Dictionary<string, object> { { SaddlebagPoniesTabView.PONY_DIORAMA_INDEX_KEY, 1 } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is SaddlebagPoniesTabView));
    ScrollItemController dioramas = Flow.CurrentView.Get<SaddlebagPonyItemManager>("m_SaddlebagPonyItemManager").Get<ScrollItemController>("ast");
    Wiring.Tap(CameraManager.Instance.GUICamera.WorldToScreenPoint(((PonyScrollDataItem)dioramas.GetSelectedComponent()).ChestTransform.position));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is DioramaChestPopupView));
    SceneManager.sceneLoaded -= BoxScenes.Wire;
    SceneManager.sceneLoaded -= OverworldScenes.Wire;
  }

  [Fact] // CP18: a new pony shows with its plate and XP bar, the reveal ending once both are done; a duplicate's ends with its plate (its duplicate step is the sequence's)
  public void Pony_reveal_waits_for_plate_and_xp_bar_unless_duplicate()
  {
    MysteryBoxPonyReveal reveal = DioramaScenes.PonyReveal();
    TimelineAnimationStarter xpBar = reveal.GetComponentInChildren<PonyRevealDisplayRewardState>().Get<TimelineAnimationStarter>("m_XPBarAnimation");
    Frames(1);
    Assert.False(xpBar.gameObject.activeSelf);
    int done = 0;
    reveal.Reveal(ePocketPonyId.RARITY, false, () => done++);
    Assert.True(reveal.Pony.Get<DioramaPonyRevealReward>("m_PonyReward").PonyRenderer.enabled); // the pony shows
    Assert.True(xpBar.gameObject.activeSelf && xpBar.IsPlaying);
    Assert.True(Wiring.RunUntil(() => done == 1));
    Assert.False(xpBar.IsPlaying);

    xpBar.gameObject.SetActive(false);
    reveal.Reveal(ePocketPonyId.RARITY, true, () => done++);
    Assert.True(Wiring.RunUntil(() => done == 2));
    Assert.False(xpBar.gameObject.activeSelf);
  }

  [Fact] // CP18: the reveal pool hands out each of its pictures once until returned; a returned one comes back under the pool
  public void Reveal_pool_hands_out_free_pictures()
  {
    DioramaPonyRevealPool pool = new GameObject("Pool").AddComponent<DioramaPonyRevealPool>();
    DioramaPonyRevealReward first = DioramaScenes.Child<DioramaPonyRevealReward>(null, "First"), second = DioramaScenes.Child<DioramaPonyRevealReward>(null, "Second");
    Wiring.Fill(first);
    pool.Add(first, true);
    pool.Add(second);
    pool.Add(second);
    Assert.Same(second, pool.Get());
    Assert.Null(pool.Get());
    first.transform.position = Vector3.one;
    pool.Return(first);
    Assert.Same(pool.transform, first.transform.parent);
    Assert.Equal(Vector3.zero, first.transform.localPosition);
    Assert.Same(first, pool.Get());
  }

  [Fact] // CP14: the ponies screen's dioramas load a window around the centred one; an arrow scrolls one step, the window moves with it once the scroll settles, and an arrow at an end hides; no drag while scrolling
  public void Diorama_window_follows_the_arrows()
  {
    Launch();
    ((System.Collections.Hashtable)ConfigurationManager.Instance.Get("m_Values"))["ActiveDioramaList"] =
      new System.Collections.ArrayList { "MANE_SIX", "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" };
    eSaddlebagDiorama.Refresh();
    SaddlebagPonyItemManager dioramas = DioramaScenes.Dioramas(new GameObject("PoniesScreen").transform);
    PonyScrollItemController scroller = dioramas.Get<PonyScrollItemController>("ast");
    UIButton left = dioramas.Get<UIButton>("m_LeftArrow"), right = dioramas.Get<UIButton>("m_RightArrow");
    string[] Loaded() { return scroller.ScrollData.ComponentList.ConvertAll(item => item.ItemId).ToArray(); }

    dioramas.Initialize(1, true);
    Assert.Equal(new[] { "MANE_SIX", "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION" }, Loaded());
    Assert.Equal(("CUTIE_MARK_CRUSADERS", 1), (scroller.GetSelectedComponent().ItemId, dioramas.CurrentDioramaIndex));
    right.OnButtonFire();
    Assert.False(scroller.OnTouchStart(new GameObject("Touch").AddComponent<ScrollTouchController>()));
    Assert.True(Wiring.RunUntil(() => dioramas.CurrentDioramaIndex == 2, 30));
    Assert.Equal(new[] { "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" }, Loaded());
    Assert.Equal("ROYALTY_COLLECTION", scroller.GetSelectedComponent().ItemId);
    Assert.Equal((2, 0), (scroller.GetNextIndex(2), scroller.GetPreviousIndex(0))); // no wrapping round the window
    right.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => dioramas.CurrentDioramaIndex == 3, 30));
    Assert.Equal(new[] { "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" }, Loaded());
    Assert.False(right.gameObject.activeSelf);
    left.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => dioramas.CurrentDioramaIndex == 2, 30));
    Assert.Equal(new[] { "CUTIE_MARK_CRUSADERS", "ROYALTY_COLLECTION", "TOO_COOL_FOR_SCHOOL" }, Loaded());
    Assert.True(right.gameObject.activeSelf);
    Assert.Equal("ROYALTY_COLLECTION", scroller.GetSelectedComponent().ItemId);
  }
}
