using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.CallForBackup;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Challenge.Payoff.StateMachine;
using PocketPonies.Discord;
using PocketPonies.Discord.Payoff;
using DiscordChallenge = PocketPonies.Discord.Challenge.ChallengeDefinition;
using PocketPonies.Overworld;
using PocketPonies.Upsell;
using TelraTia.Voiceovers.VoiceoverResources;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The screens after a pony faints or the challenge ends: the call for backup, the revive popup, the payoffs.</summary>
public class ScreensTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public ScreensTests()
  {
    SceneManager.sceneLoaded += Wire;
    ChallengeBaseView.RemoveSave();
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    foreach (string cached in new[] { "m_UpsellTypeLocked", "m_UpsellTypeUnlocked" }) typeof(CallForBackupView).GetField(cached, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
  }

  public override void Dispose() { SceneManager.sceneLoaded -= Wire; ConfigurationManager.Instance.Initialize(); base.Dispose(); }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    GameObject root = scene.GetRootGameObjects()[0];
    switch (scene.name)
    {
      case "ChallengeBaseView": ChallengeScene.Build(root.GetComponent<ChallengeBaseView>()); break;
      case "CallForBackupView": ScreensScene.Backup(root.GetComponent<CallForBackupView>()); break;
      case "ReviveConfirmationPopupView": ScreensScene.Revive(root.GetComponent<ReviveConfirmationPopupView>()); break;
      case "PayoffView": ScreensScene.Payoff(root.GetComponent<PayoffView>()); break;
      case "DiscordPayoffView": ScreensScene.Discord(root.GetComponent<DiscordPayoffView>()); break;
    }
  }

  static bool Settled(System.Func<bool> condition = null, int frames = 300) { return Wiring.RunUntil(() => !Flow.IsBusy && (condition == null || condition()), frames); }

  /// <summary>Opens MISSION_1 (or Discord's DISCORD_1) through the flow with these ponies, until the board plays.</summary>
  static GameBoard Open(params string[] ponies) { return Open(false, ponies); }

  static GameBoard Open(bool isDiscord, params string[] ponies)
  {
    SaveManager.Instance.Hallway1FTUX = false;
    List<string> selected = ponies.Concat(Enumerable.Repeat("NONE", 3 - ponies.Length)).ToList(), boosts = Enumerable.Repeat("NONE", 3).ToList();
    ChallengeDefinition challenge = isDiscord
      ? DiscordChallenge.CreateChallenge(eLocationId.HALLWAY_1, MissionDataManager.Instance.GetMissionData("DISCORD_1"), selected, boosts)
      : ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE, MissionDataManager.Instance.GetMissionData("MISSION_1"), selected, boosts);
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled());
    Assert.True(Flow.TriggerAction(isDiscord ? "GO_TO_DISCORD_CHALLENGE" : "GO_TO_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Settled(() => Flow.CurrentView is ChallengeBaseView && Object.FindObjectOfType<TurnContext>().Get("m_CurrentState") is PlayerTurnState));
    return Object.FindObjectOfType<GameBoard>();
  }

  [Fact] // C13: a fainted pony's revive button calls for backup; the owned pony picked for free takes the fainted one's slot
  public void A_fainted_pony_calls_for_backup_and_the_pony_picked_takes_its_slot()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.TWILIGHT_SPARKLE);
    GameBoard board = Open("SCOOTALOO", "FLUTTERSHY");
    PonyController pony = board.PonyControllers[0];
    pony.Damage(eElementId.POWER, 99);
    Assert.True(Wiring.RunUntil(() => pony.ReviveButton.gameObject.activeSelf, 20));
    ((UIButton)pony.ReviveButton.Get("m_Button")).OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is CallForBackupView));

    List<BackupPanel> panels = (List<BackupPanel>)Flow.CurrentView.Get("m_BackupPanels");
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "WINTER_SCOOTALOO" }, panels.Select(panel => (string)panel.PonyId));
    Assert.Equal(-1, panels[0].ReviveCost);
    Assert.True(panels[0].GoButton.gameObject.activeSelf);
    panels[0].GoButton.OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is ChallengeBaseView));
    Assert.Equal("TWILIGHT_SPARKLE", (string)pony.PonyId);
    Assert.Equal(new[] { "SCOOTALOO", "TWILIGHT_SPARKLE" }, ChallengeBaseView.SaveState.Ponies[0].PonySlot.PonyIds);
  }

  static object Call(object target, string method, params object[] args)
  {
    return target.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(target, args);
  }

  static void Configure(string key, object value) { ((System.Collections.Hashtable)ConfigurationManager.Instance.Get("m_Values"))[key] = value; }

  [Fact] // C13: a backup is free, an ad (only when one can show, else free), or gems by rarity (a rainbow as its classic form); mixed gives one ad a kind, then gems
  public void Backup_prices_follow_the_configured_kind()
  {
    Configure("CallForBackup_GEMS_RARE", 4);
    Configure("CallForBackup_UpsellType_Locked", "NOT_A_KIND");
    CallForBackupView view = new GameObject("Backup").AddComponent<CallForBackupView>();
    Call(view, "InitConfigs");
    PocketPonyData twilight = PocketPonyDataManager.Instance.GetPonyData(ePocketPonyId.TWILIGHT_SPARKLE);
    System.Func<eUpsellType, bool, bool, PocketPonyData, int> price = (kind, canShowAd, isUnlocked, pony) =>
      (int)Call(view, "GetReviveCost", kind, canShowAd, isUnlocked, 0, pony, isUnlocked ? eUpsellType.FREE : eUpsellType.GEMS);

    Assert.Same(eUpsellType.FREE, CallForBackupView.UpsellTypeUnlocked);
    Assert.Same(eUpsellType.GEMS, CallForBackupView.UpsellTypeLocked); // an unknown kind: the default
    Assert.Equal(-1, price(eUpsellType.FREE, true, true, twilight));
    Assert.Equal(-1, price(eUpsellType.AD_ONLY, false, true, twilight));
    Assert.Equal(0, price(eUpsellType.AD_ONLY, true, true, twilight));
    Assert.Equal(4, price(eUpsellType.GEMS, true, false, twilight));
    Assert.Equal(4, price(eUpsellType.GEMS, true, false, PocketPonyDataManager.Instance.GetPonyData(ePocketPonyId.RBW_TWILIGHT_SPARKLE)));
    Assert.Equal(-1, price(eUpsellType.GEMS, true, false, PocketPonyDataManager.Instance.GetPonyData(ePocketPonyId.SPIKE))); // no price for its rarity
    Assert.Equal(new[] { 0, 4, 0, 4 }, new[] { true, true, false, false }.Select(isUnlocked => price(eUpsellType.MIXED, true, isUnlocked, twilight)));
    Assert.Equal(4, price(eUpsellType.MIXED, false, true, twilight));
    Assert.Equal(-1, price(eUpsellType.DISABLED, true, true, twilight));
  }

  [Fact] // C13: the ponies offered: the element's owned rested ponies by level (a rainbow form starts at 5), then locked ones by rarity (rainbows left out), then fatigued ones, never one on the board
  public void Backup_ponies_are_owned_by_level_then_locked_by_rarity_then_fatigued()
  {
    CallForBackupView view = new GameObject("Backup").AddComponent<CallForBackupView>().Set("m_ElementId", "POWER");
    System.Func<string[]> offered = () => ((List<PocketPonyData>)Call(view, "GetPonyDatas")).Select(pony => (string)pony.PonyId).ToArray();
    PocketPonyLevellingManager.Instance.SetPonyLevel(ePocketPonyId.WINTER_SCOOTALOO, 3);
    Assert.Equal(new[] { "SCOOTALOO", "WINTER_SCOOTALOO", "TWILIGHT_SPARKLE" }, offered()); // a RARE of level 3 before one of its start level
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    PocketPonyLevellingManager.Instance.SetPonyLevel(ePocketPonyId.SCOOTALOO, 3);
    StoreUtilities.UnlockPony(ePocketPonyId.RBW_TWILIGHT_SPARKLE);
    Assert.Equal(new[] { "RBW_TWILIGHT_SPARKLE", "SCOOTALOO", "WINTER_SCOOTALOO", "TWILIGHT_SPARKLE" }, offered());

    StoreUtilities.UnlockPony(ePocketPonyId.RBW_SCOOTALOO);
    PocketPonyLevellingManager.Instance.SetPonyLevel(ePocketPonyId.RBW_SCOOTALOO, 6);
    Assert.Equal(new[] { "RBW_SCOOTALOO", "RBW_TWILIGHT_SPARKLE", "WINTER_SCOOTALOO", "TWILIGHT_SPARKLE" }, offered()); // two owned at most beside locked ones
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.RBW_TWILIGHT_SPARKLE).SetFatigue();
    Assert.Equal(new[] { "RBW_SCOOTALOO", "SCOOTALOO", "WINTER_SCOOTALOO", "TWILIGHT_SPARKLE", "RBW_TWILIGHT_SPARKLE" }, offered());
    view.Set("m_ActivePonies", new List<string> { "SCOOTALOO", "TWILIGHT_SPARKLE" });
    Assert.Equal(new[] { "RBW_SCOOTALOO", "WINTER_SCOOTALOO", "RBW_TWILIGHT_SPARKLE" }, offered());
  }

  static int Gems { get { return GemCurrencyManager.GetFundsAmount(); } }

  [Fact] // C14: a revive button costs the level's revive price; pressed, the popup shows it and reviving spends it, rests the pony no more and closes back to the challenge, which revives the pony
  // (nothing starts on the closed popup)
  public void A_revive_button_opens_the_popup_which_spends_and_revives_the_pony()
  {
    GameBoard board = Open("SCOOTALOO");
    PonyController pony = board.PonyControllers[0];
    pony.Damage(eElementId.POWER, 99);
    GemCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING, 5);
    SaveManager.Instance.HasCompletedFaintFtux = true;
    ReviveButton revive = ScreensScene.ReviveButton(Flow.CurrentView.transform);
    revive.Initialize(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO));
    Assert.Equal(new object[] { ePocketPonyId.SCOOTALOO, typeof(GemCurrency), 1 }, revive.GetReviveParameters().Values);
    revive.GetComponentInChildren<GemUIButton>().OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is ReviveConfirmationPopupView));
    Assert.True(PauseManager.Instance.IsPaused);

    List<string> errors = new List<string>();
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
    Application.logMessageReceived += onLog;
    ((GemUIButton)Flow.CurrentView.Get("m_GemButton")).OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is ChallengeBaseView));
    Application.logMessageReceived -= onLog;
    Assert.Empty(errors);
    Assert.Equal(4, Gems);
    Assert.False(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).IsFatigued);
    Assert.Equal(pony.Health, pony.CurrentHealth);
    Assert.False(PauseManager.Instance.IsPaused);
  }

  [Fact] // C14: in the tutorial the popup gives a small revive cost in the revive's currency (bits for a bits revive); short of gems its button goes to
  // the gem upsell and revives nothing
  public void The_popup_tutorial_gives_its_currency_for_a_small_cost_and_short_of_funds_it_redirects()
  {
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled());
    PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).SetFatigue();
    Dictionary<string, object> popup = new Dictionary<string, object> { { "PonyId", ePocketPonyId.SCOOTALOO }, { "ReviveCurrency", typeof(BitCurrency) }, { "ReviveCost", 3 }, { "IsFTUX", true } };
    Flow.TriggerAction("GO_TO_REVIVE_CONFIRMATION_POPUP", popup);
    Assert.True(Settled(() => Flow.CurrentView is ReviveConfirmationPopupView)); // the narrator's panel starts the tutorial at once here
    Assert.Equal(3, (int)TopHUDController.Instance.BitUIController.Get("m_TargetCurrency"));
    Assert.Equal(0, (int)TopHUDController.Instance.GemUIController.Get("m_TargetCurrency"));
    Flow.TriggerAction("CLOSE");
    Assert.True(Settled(() => !(Flow.CurrentView is ReviveConfirmationPopupView)));

    popup["ReviveCurrency"] = typeof(GemCurrency);
    popup.Remove("IsFTUX");
    Flow.TriggerAction("GO_TO_REVIVE_CONFIRMATION_POPUP", popup);
    Assert.True(Settled(() => Flow.CurrentView is ReviveConfirmationPopupView));
    ((GemUIButton)Flow.CurrentView.Get("m_GemButton")).OnButtonFire();
    Assert.Equal("GO_TO_UPSELL_POPUP", Flow.LastUsedActionKey);
    Assert.True(PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).IsFatigued);
  }

  static PayoffContext Payoff { get { return Object.FindObjectOfType<PayoffContext>(); } }

  /// <summary>The challenge's ponies earn XP and pick up bits, then the board ends (won or lost) and its payoff opens.</summary>
  static GameBoard EndWithRewards(bool isWon, params string[] ponies)
  {
    GameBoard board = Open(ponies);
    GameEvents.Fire(GameEvent.OnXPCollected, board.PonyControllers[0], 30);
    GameEvents.Fire(GameEvent.OnCurrencyCollected, typeof(BitCurrency), 25f, true);
    GameEvents.Fire(GameEvent.OnCurrencyCollected, typeof(XPCurrency), 30f, true);
    GameEvents.Fire(GameEvent.OnCurrencyCollected, typeof(BoostHPCurrency), 2f, true);
    if (isWon) board.GoToSuccessPayoff(); else board.GoToFailPayoff();
    Assert.True(Settled(() => Flow.CurrentView is PayoffView));
    return board;
  }

  [Fact] // C15: a won mission is completed and its payoff saved, its XP and boosts given; the payoff's timeline plays, the bits are paid and the pony's XP bar fills with its XP; Next goes to the mission's dialog
  public void A_win_opens_the_payoff_which_pays_and_goes_on_to_the_dialog()
  {
    EndWithRewards(true, "SCOOTALOO", "FLUTTERSHY");
    Assert.True(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted);
    Assert.Contains("\"Id\":\"MISSION_1\"", SaveManager.Instance.Load("CurrentPayoff", ""));
    Assert.Equal(30, PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).TotalExp);
    Assert.Equal((2, 0), (PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BoostHPCurrency)), BitCurrencyManager.GetFundsAmount()));
    Assert.True(Wiring.RunUntil(() => Payoff.IsPlaying, 5));
    Assert.True(Wiring.RunUntil(() => Payoff.Get("m_CurrentState") is PayoffEndState, 120));
    Assert.Equal(25, BitCurrencyManager.GetFundsAmount());
    XPBar bar = Payoff.Ponies[0].Pony.Get("m_XPBar") as XPBar;
    Assert.Equal((30, 100), (bar.CurrentValue, bar.MaxValue));
    Assert.False(Payoff.Ponies[2].gameObject.activeSelf);

    UIButton next = (UIButton)Payoff.Get("m_NextButton");
    Assert.True(next.gameObject.activeSelf);
    Frames(90 * 30); // a ripple on Next from 15 s on, played until Next is pressed
    TelraTia.GUIControl.RippleHint ripple = Object.FindObjectOfType<TelraTia.GUIControl.RippleHint>();
    Assert.True(ripple.IsPlayingHint);
    Assert.Equal(next.transform.position, ripple.transform.position);
    next.OnButtonFire();
    Assert.Equal("GO_TO_CHARACTER_DIALOG", Flow.LastUsedActionKey);
    Assert.True(Wiring.RunUntil(() => !ripple.IsPlayingHint, 60));
  }

  [Fact] // C15: past the first level-up, a lost challenge's payoff skips to its end (rewards at once) and its Next goes to the overworld; the mission stays to do
  public void A_lost_challenges_payoff_skips_to_its_end_and_goes_to_the_overworld()
  {
    SaveManager.Instance.FirstTimePocketPonyLevelUp = false;
    EndWithRewards(false, "SCOOTALOO");
    Assert.True(Wiring.RunUntil(() => Payoff.IsPlaying, 5));
    ((UIButton)Payoff.Get("m_SkipTimelineButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Payoff.Get("m_CurrentState") is PayoffEndState, 3));
    Assert.Equal(25, BitCurrencyManager.GetFundsAmount());
    Assert.Equal(30, ((XPBar)Payoff.Ponies[0].Pony.Get("m_XPBar")).CurrentValue);
    Assert.False(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted);
    ((UIButton)Payoff.Get("m_NextButton")).OnButtonFire();
    Assert.Equal("GO_TO_OVERWORLD", Flow.LastUsedActionKey);
  }

  [Fact] // C15: a first completion starts a payoff (slots' ponies last first, locked ones counted as rentals), saved over a restart; a repeat keeps it; once its moments are seen it ends
  public void The_payoff_wrapper_keeps_a_first_completion_until_its_moments_are_seen()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.SCOOTALOO);
    PonySlot swapped = new PonySlot("SCOOTALOO");
    swapped.SwapPony(ePocketPonyId.TWILIGHT_SPARKLE);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted = true;
    PayoffWrapper.Instance.OnMissionCompleted("MISSION_1", true, new List<PonySlot> { swapped, new PonySlot("FLUTTERSHY") }, eOverworldNPCId.TWILIGHT_SPARKLE);
    Restart();
    StoreUtilities.InitializePonyLockState();
    PayoffWrapper payoff = PayoffWrapper.Instance;
    Assert.Equal(("MISSION_1", 2, eOverworldNPCId.TWILIGHT_SPARKLE), (payoff.MissionId, payoff.RentalCount, payoff.NPCId));
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "SCOOTALOO" }, payoff.LastPlayedPonies[0]);
    Assert.Equal(new[] { "NONE" }, payoff.LastPlayedPonies[2]);

    payoff.OnMissionCompleted("MISSION_2", false, new List<PonySlot>(), eOverworldNPCId.NONE);
    Assert.Equal(("MISSION_1", "MISSION_2"), (payoff.MissionId, payoff.LasPlayedMissionId));
    payoff.HasSeenDialog = true;
    Assert.True(payoff.HasPayoff);
    payoff.HasSeenAvatarProgression = true;
    Assert.Equal((false, "MISSION_1"), (payoff.HasPayoff, payoff.LasPlayedMissionId));

    payoff.OnMissionCompleted("MISSION_3", true, new List<PonySlot>(), eOverworldNPCId.RAINBOW_DASH);
    Restart(); // its mission is no longer newly completed: as after a crash once the rewards were given, no payoff is left
    Assert.False(PayoffWrapper.Instance.HasPayoff);
  }

  [Fact] // C15: a banner stat that rises floats its gain and, the first time for its stat, has the narrator tell of it; the bar counts up to it
  public void A_banner_stat_shows_its_gain_and_tells_of_a_new_stat_once()
  {
    PayoffBannerStat stat = new GameObject("HP").AddComponent<PayoffBannerStat>();
    Wiring.Fill(stat);
    stat.Set("m_StatAlignment", null);
    List<System.Action<VoiceoverResource>> lines = new List<System.Action<VoiceoverResource>>();
    GameEvents.Register(GameEvent.OnLevelUpNewStat, (GameEvents.Handler)((sender, args) => lines.Add((System.Action<VoiceoverResource>)args[0])));
    int dismissed = 0;
    GameEvents.Register(GameEvent.OnStatLevelUpVisualFTUXDismissed, (GameEvents.Handler)((sender, args) => dismissed++));
    stat.Initialize(10, 3, 20);
    Frames(1);

    stat.SetTarget(5);
    Assert.Equal("+2", stat.GetComponentInChildren<SimpleFloatingCounter>().GetComponentInChildren<TextMesh>().text);
    Assert.Single(lines);
    Assert.True(Wiring.RunUntil(() => stat.CurrentValue == 5, 30));
    lines[0](null);
    Assert.Equal(1, dismissed);
    Assert.True(SaveManager.Instance.HasPlayedStatVO("HP"));

    stat.SetTarget(10);
    Assert.Single(lines);
    Assert.True(Wiring.RunUntil(() => dismissed == 2, 30));
    Assert.Equal("10", ((TextMesh)stat.Get("m_CounterMesh")).text);
  }

  /// <summary>A pony's shot as the pieces see it.</summary>
  class Shot : IProjectile
  {
    public eElementId ElementId { get { return eElementId.POWER; } }
    public ePocketPonyRarity Rarity { get { return ePocketPonyRarity.COMMON; } }
    public int Damage { get { return 99; } }
    public Vector2 Position { get { return Vector2.zero; } }
    public void Bounce() { }
    public void Kill(Object killer) { }
  }

  [Fact] // C16: a Discord challenge's end counts the play and pays the tiers its kills reached; its payoff (its intro skipped) fills the meter over them, tallies each, then Next goes to the overworld,
  // the rewards' screenshots released with the view
  public void A_Discord_challenges_end_pays_its_tiers_through_the_meter_then_the_overworld()
  {
    GameBoard board = Open(true, "SCOOTALOO");
    foreach (var enemy in board.TurnContext.ActiveGamePieces.OfType<Enemy>().ToList()) enemy.HandleCollision(new Shot(), Vector2.zero);
    board.GoToFailPayoff();
    Assert.True(Settled(() => Flow.CurrentView is DiscordPayoffView));
    Assert.Equal((50, 5, 0), (BitCurrencyManager.GetFundsAmount(), Gems, MysteryBoxCurrencyManager.GetFundsAmount(eMysteryBoxType.RAINBOW)));
    Assert.Equal((1, 2), (DiscordEventProgression.Instance.PlayCount, DiscordEventProgression.Instance.EarnedRewards));

    UnityEngine.Playables.PlayableDirector intro = (UnityEngine.Playables.PlayableDirector)Flow.CurrentView.Get("m_Director");
    Assert.True(Wiring.RunUntil(() => intro.state == UnityEngine.Playables.PlayState.Playing, 5));
    ((UIButton)Flow.CurrentView.Get("m_SkipTimelineButton")).OnButtonFire();
    Assert.Equal(1, intro.time);
    UIButton next = (UIButton)Flow.CurrentView.Get("m_NextButton");
    Assert.True(Wiring.RunUntil(() => next.gameObject.activeSelf, 900)); // each tier waits for its tally
    Assert.Equal(0.6f, (float)Flow.CurrentView.Get("m_ProgressBar").Get("m_Ratio"), 3);
    Assert.Equal(new[] { true, true, false }, ((List<Renderer>)Flow.CurrentView.Get("m_CollectedRewardRenderers")).Select(r => r.gameObject.activeSelf));
    Assert.Equal("0", TopHUDController.Instance.transform.Find("DiscordTimer/EnemyCount").GetComponent<TextMesh>().text);
    List<RenderTexture> shots = ((List<Renderer>)Flow.CurrentView.Get("m_CollectedRewardRenderers")).Select(r => (RenderTexture)r.material.mainTexture).ToList();
    Assert.All(shots, shot => Assert.True(shot.IsCreated()));
    next.OnButtonFire();
    Assert.Equal("GO_TO_OVERWORLD", Flow.LastUsedActionKey);
    Assert.True(Settled(() => Object.FindObjectOfType<DiscordPayoffView>() == null));
    Assert.All(shots, shot => Assert.False(shot.IsCreated()));
  }

  [Fact] // C16: each tier pays once over the plays; a later play shows the tiers earned before as collected (the next one not); the meter stands in its tier's segment
  public void Discord_tiers_pay_once_and_the_meter_stands_between_their_anchors()
  {
    var mission = (PocketPonies.Discord.Challenge.DiscordMissionData)MissionDataManager.Instance.GetMissionData("DISCORD_1");
    DiscordEventProgression.Instance.OnChallengeCompleted(mission, new DiscordPayoffDefinition(1, mission.RewardTiers));
    DiscordEventProgression.Instance.OnChallengeCompleted(mission, new DiscordPayoffDefinition(1, mission.RewardTiers));
    Assert.Equal((50, 0), (BitCurrencyManager.GetFundsAmount(), Gems));
    var top = new DiscordPayoffDefinition(5, mission.RewardTiers);
    DiscordEventProgression.Instance.OnChallengeCompleted(mission, top);
    Assert.Equal((50, 5, 1, true), (BitCurrencyManager.GetFundsAmount(), Gems, MysteryBoxCurrencyManager.GetFundsAmount(eMysteryBoxType.RAINBOW), top.HighestRewardEarned));

    SaveManager.Instance.Save("Discord_EarnedRewards", 1);
    DiscordPayoffView view = new GameObject("DiscordPayoffView").AddComponent<DiscordPayoffView>();
    ScreensScene.Discord(view);
    var challenge = DiscordChallenge.CreateChallenge(eLocationId.HALLWAY_1, mission, new List<string>(), new List<string>());
    view.OnViewLoaded(new Dictionary<string, object> { { "ChallengeDefinition", challenge }, { "PayoffDefinition", top } });
    Assert.Equal(new[] { true, false, false }, ((List<Renderer>)view.Get("m_CollectedRewardRenderers")).Select(r => r.gameObject.activeSelf));
    System.Func<int, float> ratio = kills => { view.Set("m_PayoffDefinition", new DiscordPayoffDefinition(kills, mission.RewardTiers)); return (float)Call(view, "GetMeterFillRatio"); };
    Assert.Equal(new[] { 0f, 0.3f, 0.6f, 0.8f, 1f, 1f }, new[] { 0, 1, 2, 3, 4, 9 }.Select(kills => (float)System.Math.Round(ratio(kills), 2)));
  }
}
