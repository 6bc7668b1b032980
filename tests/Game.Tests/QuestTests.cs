/*
 * Exercises quest progress from battle statistics to collection. One test runs a real challenge
 * through the flow manager, building the board when its scene loads. The others start battles
 * directly on ChallengeStatistics and push updates through QuestWrapper, as the board's handler
 * does. Rewards, telemetry counts and saved progress are then checked across Restart. The
 * constructor clears logged telemetry events and the challenge save, so every test counts events
 * from zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Overworld;
using PocketPonies.QuestSystem;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using TelraTia.Telemetry;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The battle statistics a challenge gathers, and the quests and event quests they advance.</summary>
public class QuestTests : GameTest
{
  static readonly ePocketPonyId FLUTTERSHY = ePocketPonyId.FLUTTERSHY, SCOOTALOO = ePocketPonyId.SCOOTALOO;

  public QuestTests() { EllaRix.Events.Clear(); ChallengeBaseView.RemoveSave(); }

  /// <summary>
  /// This runs for every scene load and builds only when the scene is named ChallengeBaseView. It
  /// expects the view on the scene's first root object.
  /// </summary>
  static void Wire(Scene scene, LoadSceneMode mode)
  {
    if (scene.name == "ChallengeBaseView") ChallengeScene.Build(scene.GetRootGameObjects()[0].GetComponent<ChallengeBaseView>());
  }

  /// <summary>
  /// Counts the telemetry events logged under that name.
  /// </summary>
  static int Logged(string name) { return EllaRix.Events.Count(e => e.Name == name); }

  /// <summary>
  /// Returns null when no active quest has that id.
  /// </summary>
  static Quest ActiveQuest(string id) { return QuestManager.Instance.ActiveQuests.FirstOrDefault(quest => quest.Id == id); }

  /// <summary>A new battle of that mission with these ponies (no boosts), as the challenge view starts it.</summary>
  static ChallengeStatistics NewBattle(string missionId, params string[] ponies)
  {
    // Every pony gets the "NONE" boost, so the two lists match in length.
    ChallengeStatistics.Instance.StartNewChallenge(missionId, ponies.ToList(), ponies.Select(pony => "NONE").ToList(), 3, false);
    return ChallengeStatistics.Instance;
  }

  /// <summary>Specials used by these ponies, then the special quests told as the board's handler tells them.</summary>
  static void Specials(params ePocketPonyId[] ponies)
  {
    // The PonyStatistics indexer throws for a pony not in the current battle. The true argument
    // makes the special quests count, unlike false (see the rules test).
    foreach (ePocketPonyId pony in ponies) ChallengeStatistics.Instance.PonyStatistics[pony].OnSpecialEvent();
    QuestWrapper.UpdateQuests<SpecialRequirement>(true);
  }

  static GamePieceBase Piece(string id)
  {
    // Each call creates a new Enemy object whose level info carries the id that piece quests match
    // on.
    return new GameObject(id).AddComponent<Enemy>().Set("m_LevelInfo", new GamePieceLevelInfo(id, eElementId.POWER, 0, Vector2Int.zero, null));
  }

  [Fact] // P6: the challenge view starts the statistics; the board's events count each pony's specials, damage and faints, and the kills, which advance the matching quests
  public void A_challenge_counts_its_battle_and_its_kills_advance_the_quests()
  {
    // The handler is removed in finally, so later tests never build challenge scenes when loading
    // fails.
    SceneManager.sceneLoaded += Wire;
    try
    {
      UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
      SaveManager.Instance.Hallway1FTUX = false;
      // The third pony is "NONE", and only the two real ponies get statistics (see below).
      ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.NONE,
        MissionDataManager.Instance.GetMissionData("MISSION_1"), new List<string> { "FLUTTERSHY", "SCOOTALOO", "NONE" }, new List<string> { "NONE", "NONE", "NONE" });
      FlowManager.Instance.Launch("XML/Flow", "DIALOG_PROMPT", false);
      // RunUntil returns false when the condition never holds, which fails the test here instead
      // of hanging.
      Assert.True(Wiring.RunUntil(() => !FlowManager.Instance.IsBusy));
      Assert.True(FlowManager.Instance.TriggerAction("GO_TO_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
      Assert.True(Wiring.RunUntil(() => !FlowManager.Instance.IsBusy && FlowManager.Instance.CurrentView is ChallengeBaseView));
      GameBoard board = UnityEngine.Object.FindObjectOfType<GameBoard>();
      TurnContext turns = board.TurnContext;
      ChallengeStatistics stats = ChallengeStatistics.Instance;
      Assert.Equal("MISSION_1", stats.MissionId);
      Assert.Equal(new[] { FLUTTERSHY, SCOOTALOO }, stats.PonyStatistics.Keys);

      // Filling and firing the first pony's special button counts one special and advances
      // USE_SPECIALS to 1.
      board.PonyControllers[0].SpecialButton.SetFillRatio(1f);
      board.PonyControllers[0].SpecialButton.OnButtonFire();
      // Two damage is recorded as taken; the 99 that follows makes the pony faint once.
      board.PonyControllers[1].Damage(eElementId.POWER, 2);
      Assert.Equal(2, stats.PonyStatistics[SCOOTALOO].DamageTaken);
      board.PonyControllers[1].Damage(eElementId.POWER, 99);
      Assert.Equal(1, stats.PonyStatistics[SCOOTALOO].PonyFaints);
      Assert.Equal(1, stats.PonyStatistics[FLUTTERSHY].SpecialCount);
      Assert.Equal(1, ActiveQuest("USE_SPECIALS").CurrentTotal);

      // The wave is only hit once every piece has spawned, none is still spawning and the board is
      // not paused; this wait gets a longer limit.
      Assert.True(Wiring.RunUntil(() => turns.HasSpawnedAllGamePieces && turns.SpawningGamePieces.Count == 0 && !board.IsPaused, 900));
      Assert.False(stats.AreAllEnemiesDestroyed());
      // The pieces are copied to a list first, so the loop does not walk the live collection while
      // it damages the pieces.
      foreach (IDamageable piece in turns.ActiveGamePieces.OfType<IDamageable>().ToList()) piece.TakeDirectDamage(eElementId.POWER, ePocketPonyRarity.NONE, 99);
      Assert.True(Wiring.RunUntil(() => stats.AreAllEnemiesDestroyed(), 60));
      // Three parasprites killed in the first mission advance DEFEAT_PARASPRITES to 3 and earn
      // CLEAR_FIRST_MISSION. This logs one Quest.Achieved and shows the HUD's quest notification.
      Assert.Equal(3, ActiveQuest("DEFEAT_PARASPRITES").CurrentTotal);
      Assert.True(ActiveQuest("CLEAR_FIRST_MISSION").IsEarned);
      Assert.Equal(1, Logged("Quest.Achieved"));
      Assert.True(TopHUDController.Instance.IsQuestNotificationShown);
    }
    finally { SceneManager.sceneLoaded -= Wire; }
  }

  [Fact] // P7: quest progress survives a restart; an earned quest is collected once, pays its reward and leaves its place to the next quest
  public void An_earned_quest_is_collected_once_pays_its_reward_and_progress_survives_a_restart()
  {
    NewBattle("MISSION_2", "FLUTTERSHY", "NONE", "NONE");
    // Two specials are counted and saved before the restart; collecting at 2 of 3 leaves the quest
    // uncollected with nothing to redeem.
    Specials(FLUTTERSHY, FLUTTERSHY);
    Restart();
    Quest quest = ActiveQuest("USE_SPECIALS");
    Assert.Equal(2, quest.CurrentTotal);
    QuestManager.Instance.CollectQuest(quest);
    Assert.False(quest.IsCollected || QuestManager.Instance.HasRedeemableQuests);

    NewBattle("MISSION_2", "FLUTTERSHY");
    Specials(FLUTTERSHY);
    Assert.True(QuestManager.Instance.HasRedeemableQuests);
    Assert.Equal("Use 3 specials", QuestManager.Instance.GetTitleText(quest));
    // The second collect does nothing, so the 5 gems and the single Redeemed event come from one
    // payout.
    QuestManager.Instance.CollectQuest(quest);
    QuestManager.Instance.CollectQuest(quest);
    Assert.Equal(5, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(GemCurrency)));
    Assert.Equal(new[] { 1, 1 }, new[] { Logged("Quest.Achieved"), Logged("Quest.Achieved.Redeemed") });
    Assert.Equal(new[] { "SPECIALS_OF_TWO_PONIES" }, QuestManager.Instance.GetNextActiveQuests().Select(next => next.Id));

    Restart();
    // After the restart the collected quest is gone and its successor is at the end of the active
    // list.
    Assert.Equal(new[] { "DEFEAT_PARASPRITES", "CLEAR_FIRST_MISSION", "SPECIALS_OF_TWO_PONIES" }, QuestManager.Instance.ActiveQuests.Select(active => active.Id));
    Assert.Equal(5, PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(GemCurrency)));
  }

  [Fact] // P7: event quests progress only while the themed event runs, one after the other; each requirement hears only its own kind; a collected sub-quest and the others' progress survive a restart
  public void Event_quests_progress_while_the_themed_event_runs_and_keep_their_progress()
  {
    // This time is before the event, so the first pony's special here advances no event quest.
    TimeUtilities.CurrentTime = new DateTime(2018, 11, 30);
    NewBattle("MISSION_1", "FLUTTERSHY", "SCOOTALOO");
    Specials(FLUTTERSHY);
    Assert.Null(EventQuestManager.Instance.ActiveQuest);
    Assert.False(ThemedEventManager.IsPonyInActiveEvent(ePocketPonyId.WINTER_SCOOTALOO));
    Assert.False(ThemedEventManager.IsDioramaInActiveEvent(eSaddlebagDiorama.WINTER_COLLECTION));

    TimeUtilities.CurrentTime = new DateTime(2018, 12, 24);
    EventQuest active = EventQuestManager.Instance.ActiveQuest;
    Assert.Equal(ePocketPonyId.WINTER_SCOOTALOO, active.PonyReward);
    Assert.True(ThemedEventManager.IsPonyInActiveEvent(ePocketPonyId.WINTER_SCOOTALOO));
    Assert.True(ThemedEventManager.IsDioramaInActiveEvent(eSaddlebagDiorama.WINTER_COLLECTION)); // its ponies are the rewards
    Assert.False(ThemedEventManager.IsDioramaInActiveEvent(eSaddlebagDiorama.MANE_SIX));
    Specials(SCOOTALOO);
    QuestWrapper.UpdateQuests<DestroyedGamePieceRequirement>(Piece("Parasprite"));
    // The expected totals of 1 and 2 give a completion ratio of 0.5. The second requirement is the
    // one ready to collect, and it is collected and saved.
    Assert.Equal(new[] { 1, 2 }, active.QuestRequirements.Select(quest => quest.CurrentTotal));
    Assert.Equal(0.5f, active.CompletionRatio);
    Assert.True(EventQuestManager.Instance.HasRedeemableQuests);
    active.CollectQuest(active.QuestRequirements[1]);
    active.Save();

    Restart();
    active = EventQuestManager.Instance.ActiveQuest;
    // After the restart the collected requirement stays collected, and the other keeps its total
    // of 1.
    Assert.True(active.QuestRequirements[1].IsCollected);
    Assert.Equal(1, active.QuestRequirements[0].CurrentTotal);
    QuestWrapper.UpdateQuests<DestroyedGamePieceRequirement>(Piece("Parasprite"));
    QuestWrapper.UpdateQuests<DestroyedGamePieceRequirement>(Piece("Parasprite"));
    // Two more pieces and a collect finish the first event quest, and the next one, with another
    // pony reward, becomes active.
    active.CollectQuest(active.QuestRequirements[0]);
    Assert.Equal(ePocketPonyId.WINTER_MUFFINS, EventQuestManager.Instance.ActiveQuest.PonyReward);
    // Far past the event's end there is no active event quest.
    TimeUtilities.CurrentTime = new DateTime(2100, 1, 15);
    Assert.Null(EventQuestManager.Instance.ActiveQuest);
  }

  [Fact] // P7 rules: a special requirement counts each pony once a battle, or the specials since it last counted, of its ponies only, and nothing when told to wait; a piece quest counts its pieces in its missions, starts over with each battle and stays earned
  public void Requirements_count_once_or_temporary_values_of_their_ponies_pieces_and_missions()
  {
    ChallengeStatistics stats = NewBattle("MISSION_1", "FLUTTERSHY", "SCOOTALOO");
    // All three requirements have a target of 3. One counts each pony once, one counts specials
    // used since it last counted, and the third does the same for the second pony only.
    SpecialRequirement once = Special("CountOnce", null), temp = Special("UseTemp", null), filtered = Special("UseTemp", "SCOOTALOO");
    foreach (ePocketPonyId pony in new[] { FLUTTERSHY, FLUTTERSHY, SCOOTALOO }) stats.PonyStatistics[pony].OnSpecialEvent();
    // With false nothing is counted. With true each pony that used a special counts once, so two
    // ponies give 2 even after a second call; the reset clears it to 0.
    once.UpdateCompletionRatio(false);
    Assert.Equal(0, once.CurrentTotal);
    once.UpdateCompletionRatio(true);
    once.UpdateCompletionRatio(true);
    Assert.Equal(2, once.CurrentTotal);
    once.ResetPerChallengeRequirements();
    Assert.Equal(0, once.CurrentTotal);
    // The first call takes the 2 + 1 = 3 specials used so far, and the second adds nothing because
    // none are new.
    temp.UpdateCompletionRatio(true);
    temp.UpdateCompletionRatio(true);
    Assert.Equal(3, temp.CurrentTotal);
    stats.PonyStatistics[FLUTTERSHY].OnSpecialEvent();
    stats.PonyStatistics[SCOOTALOO].OnSpecialEvent();
    // Only the second pony's new special counts, giving 1; the first pony's special is ignored.
    filtered.UpdateCompletionRatio(true);
    Assert.Equal(1, filtered.CurrentTotal);
    Assert.Equal(0f, filtered.CompletionRatio);

    // CLEAR_FIRST_MISSION counts only parasprites in MISSION_1, while DEFEAT_PARASPRITES counts
    // them in any mission. Three in MISSION_2 plus two in MISSION_1 give 5, but only 2 for the
    // clear quest, since WallBrown counts for neither.
    Quest clear = ActiveQuest("CLEAR_FIRST_MISSION");
    NewBattle("MISSION_2", "FLUTTERSHY");
    Kill("Parasprite", "Parasprite", "Parasprite");
    NewBattle("MISSION_1", "FLUTTERSHY");
    Kill("Parasprite", "WallBrown", "Parasprite");
    Assert.Equal(new[] { 2, 5 }, new[] { clear.CurrentTotal, ActiveQuest("DEFEAT_PARASPRITES").CurrentTotal });
    // A new battle sets the clear quest back to 0; three kills earn it, and it stays earned
    // through the next battle.
    NewBattle("MISSION_1", "FLUTTERSHY");
    Assert.Equal(0, clear.CurrentTotal);
    Kill("Parasprite", "Parasprite", "Parasprite");
    NewBattle("MISSION_1", "FLUTTERSHY");
    Assert.True(clear.IsEarned);
  }

  static SpecialRequirement Special(string mode, string pony)
  {
    // The mode key switches the counting rule on. PonyIds is added only when a pony is given, to
    // limit counting to that pony.
    Hashtable data = new Hashtable { { "Target", 3 }, { mode, true } };
    if (pony != null) data["PonyIds"] = new ArrayList { pony };
    return new SpecialRequirement(data, 1);
  }

  static void Kill(params string[] ids) { foreach (string id in ids) QuestWrapper.UpdateQuests<DestroyedGamePieceRequirement>(Piece(id)); }
}
