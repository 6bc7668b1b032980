using System.Collections.Generic;
using System.Linq;
using PocketPonies.PonyStatsPage;
using PocketPonies.QuestSystem;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// P8-P12: the quest list, the event quests screen, the quest item popup, the pony stats page and the rank card,
/// opened through the flow on scenes wired as their scene files would be (PlayerDataScenes).
/// </summary>
public class PlayerDataTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public PlayerDataTests()
  {
    SceneManager.sceneLoaded += PlayerDataScenes.Wire;
    // As AppLauncher: the top bar and the popups' overlay; the flow starts on a plain view.
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    Flow.OverlayPrefab = Resources.Load<GameObject>("Prefabs/Flow/Overlay");
    Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= PlayerDataScenes.Wire;
    base.Dispose();
  }

  static T Open<T>(string action, Dictionary<string, object> parameters = null) where T : View
  {
    Assert.True(Flow.TriggerAction(action, parameters));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is T));
    return (T)Flow.CurrentView;
  }

  static int Gems { get { return PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(GemCurrency)); } }

  /// <summary>Three specials in a battle: the quest USE_SPECIALS (5 gems) is earned.</summary>
  static void EarnSpecialsQuest()
  {
    ChallengeStatistics.Instance.StartNewChallenge("MISSION_2", new List<string> { "FLUTTERSHY" }, new List<string> { "NONE" }, 3, false);
    for (int i = 0; i < 3; i++) ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.FLUTTERSHY].OnSpecialEvent();
    QuestWrapper.UpdateQuests<SpecialRequirement>(true);
  }

  [Fact] // P8: an earned quest's collect pays its reward once; its panel goes and the next quest slides in; a finger on the top bar's back button goes back
  public void Quest_list_collect_pays_once_and_the_next_quest_takes_the_place()
  {
    EarnSpecialsQuest();
    QuestsView view = Open<QuestsView>("GO_TO_QUESTS");
    List<QuestPanel> panels = (List<QuestPanel>)view.Get("m_QuestPanels");
    Assert.Equal(new[] { "DEFEAT_PARASPRITES", "USE_SPECIALS", "CLEAR_FIRST_MISSION" }, panels.Select(panel => panel.Quest.Id));
    QuestPanel earned = panels[1];
    Assert.True(earned.CollectButton.gameObject.activeSelf);
    Assert.False(panels[0].CollectButton.gameObject.activeSelf);

    earned.CollectButton.OnButtonFire();
    earned.CollectButton.OnButtonFire();
    Assert.Equal(5, Gems);
    Assert.True(earned.Quest.IsCollected);
    Assert.False(TouchManager.Instance.IsHandlingTouches);

    Assert.True(Wiring.RunUntil(() => earned == null && TouchManager.Instance.IsHandlingTouches, 600));
    Assert.Equal(new[] { "DEFEAT_PARASPRITES", "CLEAR_FIRST_MISSION", "SPECIALS_OF_TWO_PONIES" }, panels.Select(panel => panel.Quest.Id));
    Assert.Equal(5, Gems);
    Assert.True(SaveManager.Instance.HasSeenQuestsCollectFtux);

    Wiring.Tap((UIButton)TopHUDController.Instance.Get("m_BackButton"));
    Assert.Equal("GO_TO_MAP", Flow.LastUsedActionKey);
  }

  [Fact] // P9: while the themed event runs, the event quests screen lists the active event quest's sub-quests; a collect pays once, tallies on the top bar and gives touches back; the first visit voices its line
  public void Event_quests_screen_collects_a_sub_quest_once_and_voices_its_first_visit()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("UPSELL_COLLECTION_2", 100, 1, 100, false));
    try
    {
      TimeUtilities.CurrentTime = new System.DateTime(2018, 12, 24);
      ChallengeStatistics.Instance.StartNewChallenge("MISSION_2", new List<string> { "FLUTTERSHY", "SCOOTALOO" }, new List<string> { "NONE", "NONE" }, 3, false);
      ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.FLUTTERSHY].OnSpecialEvent();
      ChallengeStatistics.Instance.PonyStatistics[ePocketPonyId.SCOOTALOO].OnSpecialEvent();
      QuestWrapper.UpdateQuests<SpecialRequirement>(true);

      Open<EventQuestsScreenView>("GO_TO_THEMED_QUESTS_SCREEN", new Dictionary<string, object> { { EventQuestsScreenView.BACK_ACTION_KEY, "OPEN_SADDLEBAG_PONIES" } });
      Assert.Equal("OPEN_SADDLEBAG_PONIES", TopHUDController.Instance.CurrentBackButtonAction);
      EventQuestsPanel[] panels = Object.FindObjectsOfType<EventQuestsPanel>();
      Assert.Equal(new[] { "WINTER_DEFEAT_PARASPRITES", "WINTER_SPECIALS_OF_PONIES" }, panels.Select(panel => panel.Quest.Id));
      Assert.False(panels[0].CollectButton.gameObject.activeSelf);
      Assert.True(ThemedEventProgression.HasSeenMapButtonFtux);
      AudioSource voice = SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.GetComponent<AudioSource>();
      Assert.True(Wiring.RunUntil(() => voice.isPlaying, 60));
      Assert.Equal("UPSELL_COLLECTION_2", voice.clip.name);

      panels[1].CollectButton.OnButtonFire();
      panels[1].CollectButton.OnButtonFire();
      Assert.Equal(300, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BitCurrency)));
      Assert.False(TouchManager.Instance.IsHandlingTouches);
      Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 600));
      Assert.Equal(300, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BitCurrency)));
      Assert.Equal(0.5f, ((Transform)Flow.CurrentView.Get("m_ItemManager").Get("m_ProgressBarFill")).localScale.x);

      Restart();
      Assert.True(EventQuestManager.Instance.ActiveQuest.QuestRequirements[1].IsCollected);
    }
    finally
    {
      bundle.Unload(true);
    }
  }

  [Fact] // P9: at the present clock both sub-quests' collects tapped on the event quests screen (10 gems, then 300 bits) each give
  // once: their tallies end on the top bar with no error, and touches come back
  public void Event_quests_tapped_collects_each_give_once()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire; // the event quest done opens its box
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    EventQuestManager.Instance.ActiveQuest.QuestRequirements.ForEach(quest => quest.Set("m_IsEarned", true));
    Open<EventQuestsScreenView>("GO_TO_THEMED_QUESTS_SCREEN");
    List<string> errors = new List<string>();
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
    Application.logMessageReceived += onLog;
    foreach (EventQuestsPanel panel in Object.FindObjectsOfType<EventQuestsPanel>())
    {
      Wiring.Tap(panel.CollectButton);
      Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 600));
    }
    Application.logMessageReceived -= onLog;
    SceneManager.sceneLoaded -= BoxScenes.Wire;
    Assert.Empty(errors);
    CurrencyUIController[] counters = { TopHUDController.Instance.GemUIController, TopHUDController.Instance.BitUIController };
    Assert.Equal(new[] { "10", "300" }, counters.Select(counter => counter.transform.Find("Display").GetComponent<TextMesh>().text));
  }

  [Fact] // P9: the event quests screen open as the themed event ends: once the game's clock passes the end, the time left reads 00:00
  public void Event_quests_screen_shows_the_event_over_once_its_end_passes()
  {
    System.DateTime end = new System.DateTime(2100, 1, 15);
    TimeUtilities.CurrentTime = end.AddSeconds(-3);
    TextMesh time = ((Component)Open<EventQuestsScreenView>("GO_TO_THEMED_QUESTS_SCREEN").Get("m_TimeText")).GetComponent<TextMesh>();
    Assert.EndsWith("00:00:03", time.text);
    TimeUtilities.CurrentTime = end.AddSeconds(1);
    Frames(2);
    Assert.Equal(LocalizationManager.Instance.GetLocalizedString("INCENTIVIZED_ADS_TIME_LEFT") + " 00:00", time.text);
  }

  [Fact] // P7, P9, E8: at the present clock the event runs; an event quest's sub-quests collected on its screen open its pony in the
  // saddlebag, revealed on WINTER_COLLECTION, and the screen opens again on the next event quest; the last one's pony is revealed
  // with no error and the screen does not open again
  public void Event_quest_done_reveals_its_pony_on_its_diorama_then_the_next_quest()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire;
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    EventQuest done = EventQuestManager.Instance.ActiveQuest;
    EventQuestManager.Instance.EventQuests.ForEach(eventQuest => eventQuest.QuestRequirements.ForEach(quest => quest.Set("m_IsEarned", true)));
    Open<EventQuestsScreenView>("GO_TO_THEMED_QUESTS_SCREEN");
    foreach (EventQuestsPanel panel in Object.FindObjectsOfType<EventQuestsPanel>())
    {
      panel.CollectButton.OnButtonFire();
      Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 600));
    }
    Assert.Equal(done.PonyReward, BoxTests.OpenBox().PonyId);
    Assert.True(Wiring.RunUntil(() => Flow.CurrentView is SaddlebagPoniesTabView, 600));
    DioramaPonyRevealContext reveal = Flow.CurrentView.Get<DioramaPonyRevealContext>("m_DioramaPonyRevealContext");
    Assert.True(Wiring.RunUntil(() => reveal.TargetPony != null, 300));
    Assert.Equal(done.PonyReward, reveal.TargetPony.PonyId);
    Assert.Equal("WINTER_COLLECTION", reveal.SelectedDiorama.ItemId);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is EventQuestsScreenView, 1200));
    Assert.Same(EventQuestManager.Instance.EventQuests[1], Flow.CurrentView.Get("m_ItemManager").Get("m_EventQuest"));

    EventQuest last = EventQuestManager.Instance.EventQuests[1];
    List<string> errors = new List<string>();
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
    Application.logMessageReceived += onLog;
    Object.FindObjectOfType<EventQuestsPanel>().CollectButton.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 600));
    Assert.Equal(last.PonyReward, BoxTests.OpenBox().PonyId);
    Assert.True(Wiring.RunUntil(() => Flow.CurrentView is SaddlebagPoniesTabView, 600));
    reveal = Flow.CurrentView.Get<DioramaPonyRevealContext>("m_DioramaPonyRevealContext");
    Assert.True(Wiring.RunUntil(() => reveal.TargetPony != null, 300));
    Assert.Equal(last.PonyReward, reveal.TargetPony.PonyId);
    Assert.True(Wiring.RunUntil(() => reveal.TargetPony == null, 1200));
    Frames(90);
    Application.logMessageReceived -= onLog;
    Assert.Empty(errors);
    Assert.Null(EventQuestManager.Instance.ActiveQuest);
    Assert.IsType<SaddlebagPoniesTabView>(Flow.CurrentView);
    SceneManager.sceneLoaded -= BoxScenes.Wire;
  }

  [Fact] // P9: at the present clock the ponies screen's locked event reward pony shows its theme button, whose tap opens the event
  // quests screen on that pony's quest, back going to the ponies screen
  public void A_locked_event_ponys_theme_button_opens_the_event_quests_screen_on_its_quest()
  {
    SceneManager.sceneLoaded += BoxScenes.Wire;
    eSaddlebagDiorama.Initialize();
    SaveManager.Instance.HasSeenDioramaPonyRevealFTUX = true;
    EventQuest quest = EventQuestManager.Instance.EventQuests[1];
    Open<SaddlebagPoniesTabView>("OPEN_SADDLEBAG_PONIES", new Dictionary<string, object> { { SaddlebagPoniesTabView.LAST_VIEWED_PONY_ID_KEY, quest.PonyReward } });
    UIButton theme = Object.FindObjectsOfType<DisplayPonyDiorama>().Single(pony => pony.PonyId == quest.PonyReward).Get<UIButton>("m_ThemeButton");
    Assert.True(theme.gameObject.activeSelf);
    theme.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is EventQuestsScreenView));
    Assert.Same(quest, Flow.CurrentView.Get("m_ItemManager").Get("m_EventQuest"));
    Assert.Equal("OPEN_SADDLEBAG_PONIES", TopHUDController.Instance.CurrentBackButtonAction);
    SceneManager.sceneLoaded -= BoxScenes.Wire;
  }

  [Fact] // P10: a found quest item goes into the avatar's carried items and the tray, then the popup closes
  public void Quest_item_popup_adds_the_item_to_the_tray_and_closes()
  {
    Dictionary<string, object> item = new Dictionary<string, object> { { QuestItemPopupView.PARAMETER_QUEST_ITEM, "APPLE_BASKET" } };
    QuestItemPopupView popup = Open<QuestItemPopupView>("GO_TO_QUEST_ITEM_POPUP", item);
    Assert.Equal(new[] { "APPLE_BASKET" }, AvatarProgression.Instance.CarriedQuestItems);
    QuestAsset asset = popup.GetComponentInChildren<QuestItemUI>().GetRevealItem(eQuestItem.APPLE_BASKET);
    Assert.False(asset.Sprite.MeshRenderer.enabled);
    Assert.True(Wiring.RunUntil(() => asset.Sprite.MeshRenderer.enabled, 600));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !(Flow.CurrentView is QuestItemPopupView), 600));
  }

  [Fact] // P11: the stats page opens at the pony asked; its power level button opens the level-up confirmation while the gems cover
  // the cost, else the gem upsell; a scroll to another pony marks it seen; the intro tutorial holds touches until its end
  public void Pony_stats_power_level_goes_to_the_level_up_with_enough_gems_else_to_the_upsell()
  {
    eSaddlebagDiorama.Initialize();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    StoreUtilities.UnlockPony(ePocketPonyId.PINKIE_PIE);
    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.QuestReward, 5, typeof(GemCurrency));
    PonyStatsView view = Open<PonyStatsView>("GO_TO_PONY_STATS", new Dictionary<string, object> {
      { PonyStatsView.SELECTED_PONY_ID_KEY, "PINKIE_PIE" }, { PonyStatsView.FTUX_STATE_KEY, (string)eStatPageFTUXStateId.INTRO_STATE } });
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 60));
    Assert.Equal("END_STATE", view.Get("m_FTUXContext").Get("m_PreviousStateId"));
    StatPageScrollItemController scroller = (StatPageScrollItemController)view.Get("m_ScrollItemController");
    StatPage page = scroller.CentredStatPage;
    Assert.Equal(ePocketPonyId.PINKIE_PIE, page.PonyId);
    Assert.Equal("5", ((BoundedText)page.PowerLevelController.Get("m_PowerLevelButtonText")).GetComponent<TextMesh>().text);

    int level = page.Progression.Level;
    page.PowerLevelController.PowerLevelButton.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView.Key == "LEVEL_UP_CONFIRMATION"));
    Assert.Equal(level + 1, page.Progression.Level);
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());
    LevelUpSequenceContext sequence = Flow.CurrentView.GetComponentInChildren<LevelUpSequenceContext>();
    Assert.True(Wiring.RunUntil(() => sequence.LevelNumber.text == (level + 1).ToString(), 60));
    Assert.True(Flow.TriggerAction("CLOSE"));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView == view));

    scroller.ScrollTo(3000, 0);
    Assert.True(Wiring.RunUntil(() => !scroller.IsScrolling));
    page = scroller.CentredStatPage;
    Assert.Equal(ePocketPonyId.FLUTTERSHY, page.PonyId);
    Assert.True(page.Progression.HasBeenSelected);
    page.PowerLevelController.PowerLevelButton.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.LastUsedActionKey == "GO_TO_UPSELL_POPUP"));
  }

  [Fact] // P11: the power level tutorial holds the button under a circle hint, then a finger on it (touches off but for it: one on
  // the top bar's back answers nothing) opens the level-up confirmation (forced, whatever the gems) and the tutorial ends when
  // the stats page has the focus back
  public void Power_level_tutorial_forces_the_level_up_confirmation_once_its_hint_is_done()
  {
    eSaddlebagDiorama.Initialize();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    var hints = (Dictionary<System.Type, List<TelraTia.GUIControl.Hint>>)HintManager.Instance.Get("m_Hints");
    hints[typeof(TelraTia.GUIControl.CircleHint)] = new List<TelraTia.GUIControl.Hint> { new GameObject("Circle").AddComponent<TelraTia.GUIControl.CircleHint>() };
    PonyStatsView view = Open<PonyStatsView>("GO_TO_PONY_STATS", new Dictionary<string, object> {
      { PonyStatsView.SELECTED_PONY_ID_KEY, "FLUTTERSHY" }, { PonyStatsView.FTUX_STATE_KEY, (string)eStatPageFTUXStateId.POWER_LEVEL_STATE } });
    UIButton button = ((StatPageScrollItemController)view.Get("m_ScrollItemController")).CentredStatPage.PowerLevelController.PowerLevelButton;
    Assert.False((bool)button.Get("m_IsEnabled"));
    Assert.True(Wiring.RunUntil(() => (bool)button.Get("m_IsEnabled"), 120));

    Wiring.Tap(TopHUDController.Instance.transform.Find("BackButton"));
    Assert.Equal("GO_TO_PONY_STATS", Flow.LastUsedActionKey);
    Wiring.Tap(button);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView.Key == "LEVEL_UP_CONFIRMATION"));
    Dictionary<string, object> asked = (Dictionary<string, object>)Flow.CurrentView.Get("m_Parameters");
    Assert.Equal(new object[] { ePocketPonyId.FLUTTERSHY, true }, new[] { asked["PonyToLevel"], asked["ForcePowerLevel"] });
    Assert.Equal(2, PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.FLUTTERSHY).Level);
    Assert.Equal(0, GemCurrencyManager.GetFundsAmount());
    Assert.True(Flow.TriggerAction("CLOSE"));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && SaveManager.Instance.HasSeenPostGrindFTUX && TouchManager.Instance.IsHandlingTouches));
  }

  [Fact] // P12: the top bar's avatar button opens the rank card at the avatar's rank; a finger on it again (the bar stands in front of the
  // popup's overlay), the card slides its panel away and closes
  public void Rank_card_opens_from_the_avatar_button_and_closes_from_it()
  {
    UIButton avatar = TopHUDController.Instance.transform.Find("AvatarButton").GetComponent<UIButton>();
    avatar.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ProgressionCardPopupView));
    AvatarProgressionCard card = Flow.CurrentView.GetComponentInChildren<AvatarProgressionCard>();
    Assert.Equal("01", ((TMPro.TextMeshPro)card.Get("m_RankNumber")).text);
    Assert.Equal("RANK_1", ((LocalizedText)card.Get("m_RankTitle")).Get("m_Key"));
    Assert.Equal(5, ((AvatarProgressBar)card.Get("m_ProgressBar")).MaxValue);

    Wiring.Tap(avatar);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !(Flow.CurrentView is ProgressionCardPopupView)));
    avatar.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ProgressionCardPopupView));
  }

  [Fact] // P12: the collection pony shows the button its state calls for: a locked pony its purchase (its event's quests while the
  // event runs), an owned one its power level, one whose XP reached the next level its level-up, and none of these while it rests
  public void Collection_pony_shows_the_button_its_state_calls_for()
  {
    SaveManager.Instance.HasSeenDioramaPonyRevealFTUX = true;
    SaveManager.Instance.Hallway1FTUX = false;
    DisplayPony pony = PlayerDataScenes.CollectionPony();
    string[] buttons = { "m_PurchaseButton", "m_ThemeButton", "m_PowerLevelUpButton", "m_LevelUpButton" };
    System.Func<string> shown = () => string.Join(",", buttons.Where(button => ((Component)pony.Get(button)).gameObject.activeSelf));
    Dictionary<Material, Material> materials = new Dictionary<Material, Material>();

    pony.Initialize(ePocketPonyId.FLUTTERSHY, materials);
    Assert.Equal("m_PurchaseButton", shown());
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    pony.Initialize(ePocketPonyId.FLUTTERSHY, materials);
    Assert.Equal("m_PowerLevelUpButton", shown());
    PocketPonyProgression progression = PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.FLUTTERSHY);
    progression.SetLevel(1, 100);
    pony.Refresh();
    Assert.Equal("m_LevelUpButton", shown());
    progression.SetFatigue();
    pony.Refresh();
    Assert.Equal("", shown());

    TimeUtilities.CurrentTime = new System.DateTime(2018, 12, 24);
    pony.Initialize(ePocketPonyId.WINTER_SCOOTALOO, materials);
    Assert.Equal("m_ThemeButton", shown());
  }

  [Fact] // P12: the level-up white-out: the badge bounces and shakes, the screen goes white, the level and title swap to the new
  // level under it, the jingle plays once and the bursts follow; once the white clears, the bars step begins
  public void Level_up_white_out_swaps_to_the_new_level_under_the_white_then_hands_over_to_the_bars()
  {
    AudioClip jingle = AudioClip.Create("LevelUpJingle", 100, 1, 100, false);
    LevelUpSequenceContext context = PlayerDataScenes.LevelUpSequence(jingle);
    LevelUpSequenceWhiteOutState whiteOut = context.GetComponentInChildren<LevelUpSequenceWhiteOutState>();
    context.NextLevel = 5;
    context.SetCurrentState(eLevelUpSequenceStateId.WHITE_OUT_STATE);
    Assert.Same(jingle, AudioManager.Instance.PlayingMusicClip);
    Renderer white = ((List<Renderer>)whiteOut.Get("m_ScreenshotLayers"))[0];
    Frames(3);
    Assert.InRange(white.sharedMaterial.color.a, 0.1f, 0.9f);
    Assert.NotEqual("5", context.LevelNumber.text);

    Assert.True(Wiring.RunUntil(() => context.LevelNumber.text == "5", 60));
    Assert.Equal("LEVEL 5", ((LocalizedText)whiteOut.Get("m_LevelTitle")).CurrentText);
    Assert.True(Wiring.RunUntil(() => ((State)context.Get("m_CurrentState")).StateId == eLevelUpSequenceStateId.UPDATE_BARS_STATE, 60));
    Assert.True(((ParticleSystem)whiteOut.Get("m_RingBurst")).isPlaying);
    Assert.Equal(0f, white.sharedMaterial.color.a);
    Assert.Same(jingle, AudioManager.Instance.PlayingMusicClip);
  }
}
