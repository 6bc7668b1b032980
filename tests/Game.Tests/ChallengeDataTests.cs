using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Overworld;
using TelraTia.JsonUtilities;
using UnityEngine;
using Xunit;

public class ChallengeDataTests : GameTest
{
  static List<string> Draw(int count)
  {
    List<string> ids = new List<string>();
    for (int i = 0; i < count; i++) ids.Add(PickupProbabilityManager.Instance.GetNextPickup().Id);
    return ids;
  }

  /// <summary>What the data server's callback hands a manager when fresher data arrives.</summary>
  static void ServerReply(object manager, string json, bool error = false)
  {
    manager.GetType().GetMethod("OnDataServerClientResponse", BindingFlags.Instance | BindingFlags.NonPublic)
      .Invoke(manager, new object[] { new DataServerRequest { Data = json, DidError = error } });
  }

  [Fact] // C1: made on first use, as the game's battle statistics ask it: concrete types from "GamePieceType", enemies, actions
  public void PieceCatalogueFromGamePiecesJson()
  {
    GamePieceManager pieces = GamePieceManager.Instance;
    Assert.Equal(8, pieces.GamePieceIds.Count);
    Assert.True(pieces.IsGamePieceEnemy("Parasprite") && pieces.IsGamePieceEnemy("Shooter"));
    Assert.False(pieces.IsGamePieceEnemy("WallSilver") || pieces.IsGamePieceEnemy("Unknown"));
    Assert.Null(pieces.GetGamePieceData("Unknown"));
    EnemyData parasprite = (EnemyData)pieces.GetGamePieceData("Parasprite");
    Assert.True(((AttackData)parasprite.FrontLine).AttackClosestTarget);
    Assert.Equal(typeof(GamePieceActionData), parasprite.Movement.GetType());
    Assert.True(parasprite.CanBeThemed);
    Assert.Equal(2, parasprite.Progression[1].FrontLinePower);
    // Closest-target is forced off when the attack is not single-target.
    AttackData volley = (AttackData)((EnemyData)pieces.GetGamePieceData("Shooter")).Actions[0];
    Assert.False(volley.AttackSingleTarget || volley.AttackClosestTarget);
    Assert.True(((WallData)pieces.GetGamePieceData("WallSilver")).IsInvincible);
    Assert.Equal("BitCurrency", ((RewardWallData)pieces.GetGamePieceData("WallBits")).RewardType);
    Assert.Equal(new Vector2Int(1, 1), ((BombData)pieces.GetGamePieceData("BombFourWay")).BlastRadius);
  }

  [Fact] // a server reply replaces the pieces; unknown types are skipped; a piece saves in the form it loads from
  public void ServerReplyReloadsPieces()
  {
    GamePieceManager pieces = GamePieceManager.Instance;
    Hashtable shooter = pieces.GetGamePieceData("Shooter").Serialize();
    Assert.Equal("PocketPonies.Challenge.GamePieces.EnemyData", shooter[GamePieceData.SAVE_KEY_GAME_PIECE_TYPE]);
    List<string> errors = new List<string>();
    Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
    Application.logMessageReceived += onLog;
    ServerReply(pieces, "{\"GAME_PIECES\":[" + shooter.toJson()
      + ",{\"GamePieceType\":\"PocketPonies.Challenge.GamePieces.EnemyData\",\"Id\":\"WallBrown\",\"FrontLineAction\":{\"ActionType\":\"NoSuchAction\"}}"
      + ",{\"GamePieceType\":\"NoSuchPiece\",\"Id\":\"Ghost\"}]}");
    Application.logMessageReceived -= onLog;
    Assert.Equal(new[] { "Shooter", "WallBrown" }, new SortedSet<string>(pieces.GamePieceIds));
    Assert.True(pieces.IsGamePieceEnemy("WallBrown")); // the enemy set follows the reply
    Assert.False(pieces.IsGamePieceEnemy("Parasprite"));
    Assert.Null(pieces.GetGamePieceData("WallBrown").FrontLine);
    Assert.Equal(new[] { "NoSuchAction is not a valid class type!" }, errors);
    EnemyData reloaded = (EnemyData)pieces.GetGamePieceData("Shooter");
    Assert.Single(reloaded.Actions);
    Assert.Equal(2, reloaded.Progression[0].FrontLinePower);
    ServerReply(pieces, "{}", error: true);
    Assert.Equal(2, pieces.GamePieceIds.Count);
    // The static load reads the bundled file only and leaves the instance's table alone.
    Assert.Equal(8, GamePieceManager.LoadImmediateIds().Count);
    Assert.Equal(2, pieces.GamePieceIds.Count);
  }

  [Fact] // C2: each draw reseeds from the saved attempt count and saves the next, so a restart carries the sequence on
  public void PickupDrawsFollowTheSavedAttempt()
  {
    GameSeed.SetUniqueId("player");
    List<string> first = Draw(12);
    Assert.Equal(12, SaveManager.Instance.Load("PickupProbabilityAttemptCount", 0));
    Restart();
    first.AddRange(Draw(12));
    PickupProbabilityManager.Instance.Reset();
    Assert.Equal(first, Draw(24));
    // The draw for attempt n is the slot of Random.Range(0, 12) seeded for n.
    Random.InitState(GameSeed.GetSeed(3));
    int slot = Random.Range(0, 12);
    Assert.Equal(slot < 6 ? "Bits" : slot < 9 ? "XPOrb" : slot < 11 ? "Boost" : "Gems", first[3]);
    int seed = GameSeed.GetSeed(3);
    Assert.NotEqual(seed, GameSeed.GetSeed(4));
    GameSeed.SetUniqueId("another player");
    Assert.NotEqual(seed, GameSeed.GetSeed(3));
  }

  [Fact] // weights become back-to-back slots: a zero weight is never drawn, the last slot is
  public void PickupWeightSlots()
  {
    GameSeed.SetUniqueId("player");
    List<PickupProbabilityManager.PickupInfo> infos = (List<PickupProbabilityManager.PickupInfo>)PickupProbabilityManager.Instance.Get("m_PickupInfos");
    Assert.Equal(new[] { "0-5", "6-8", "9-10", "11-10", "11-11" }, infos.ConvertAll(p => p.Probability.Min + "-" + p.Probability.Max));
    Assert.Equal(typeof(MysteryBoxCommonCurrency), infos[3].CurrencyType);
    Assert.Equal("MysteryBox", infos[3].Id);
    List<string> draws = Draw(300);
    Assert.DoesNotContain("MysteryBox", draws);
    Assert.Contains("Gems", draws);
    ServerReply(PickupProbabilityManager.Instance, "{\"PROBABILITIES\":[]}");
    Assert.Null(PickupProbabilityManager.Instance.GetNextPickup());
    // An id names the first concrete currency of its kind.
    Assert.True(typeof(BoostCurrency).IsAssignableFrom(new PickupProbabilityManager.PickupInfo("Boost").CurrencyType));
  }

  [Fact] // C3: each element's slot on the colour ramp, g = 1 - (index/8 + 1/16), written to green only; unlisted ids fall to NONE's slot
  public void ElementRampValues()
  {
    eElementId[] order = { eElementId.PROTECT, eElementId.PUSH, eElementId.POISON, eElementId.HOLD,
                           eElementId.POWER, eElementId.HEAL, eElementId.NEUTRAL, eElementId.NONE };
    for (int i = 0; i < order.Length; i++)
    {
      Color colour = Color.white;
      eElementId.SetMultiRampColor(order[i], ref colour);
      Assert.Equal(1f - (i / 8f + 1f / 16f), colour.g, 5);
    }
    AlriLix sprite = new GameObject("Projectile").AddComponent<AlriLix>();
    sprite.MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprite"));
    sprite.color = new Color(0.2f, 0f, 0.4f, 0.5f);
    eElementId.SetMultiRampColor((eElementId)"POWER", new List<AlriLix> { sprite });
    Assert.Equal(new Color(0.2f, 0.4375f, 0.4f, 0.5f), sprite.color);
    Color bomb = Color.white;
    eElementId.SetMultiRampColor(eElementId.BOMB, ref bomb);
    Assert.Equal(0.0625f, bomb.g);
  }

  [Fact] // priority: predefined elements by usefulness, then custom ones, then none; GetRandom draws only the six, repeatably
  public void ElementPriorityAndRandomDraw()
  {
    List<eElementId> team = new List<eElementId> { null, eElementId.POISON, eElementId.BOMB, eElementId.PROTECT, eElementId.HEAL, eElementId.PUSH, eElementId.POWER, eElementId.HOLD };
    team.Sort(eElementId.Compare);
    Assert.Equal(new[] { eElementId.PROTECT, eElementId.POWER, eElementId.HOLD, eElementId.HEAL, eElementId.PUSH, eElementId.POISON, eElementId.BOMB, null }, team);
    Random.InitState(11);
    List<eElementId> draws = new List<eElementId>();
    for (int i = 0; i < 60; i++) draws.Add(eElementId.GetRandom());
    Random.InitState(11);
    for (int i = 0; i < 60; i++) Assert.Same(draws[i], eElementId.GetRandom());
    Assert.Equal(6, new HashSet<eElementId>(draws).Count);
    Assert.True(draws.TrueForAll(e => eElementId.PRIORITY_ORDER.Contains(e)));
  }

  [Fact] // the challenge a mission panel makes: a slot for each chosen pony (NONE: empty); a swap keeps the chosen pony first
  public void ChallengeSlotsFollowTheSelection()
  {
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.RAINBOW_DASH,
      MissionDataManager.Instance.GetMissionData("MISSION_2"), new List<string>(), new List<string>());
    Assert.Equal("MISSION_2", challenge.MissionId);
    Assert.Empty(challenge.PonySlots);
    challenge.SelectedPonies = new List<string> { ePocketPonyId.APPLEJACK, ePocketPonyId.NONE };
    PonySlot slot = challenge.PonySlots[0];
    slot.SwapPony(ePocketPonyId.FLUTTERSHY);
    Assert.Equal((string)ePocketPonyId.APPLEJACK, slot.OriginalPony);
    Assert.Equal(new List<string> { ePocketPonyId.APPLEJACK, ePocketPonyId.FLUTTERSHY }, slot.PonyIds);
    Assert.Equal((string)ePocketPonyId.NONE, challenge.PonySlots[1].OriginalPony);
    Assert.Equal((string)ePocketPonyId.NONE, new PonySlot().OriginalPony);
    challenge.SelectedPonies = new List<string> { ePocketPonyId.GABBY };
    Assert.Equal(new List<string> { ePocketPonyId.GABBY }, challenge.PonySlots[0].PonyIds);
  }
}
