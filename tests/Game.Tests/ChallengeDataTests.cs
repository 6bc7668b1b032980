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
  public ChallengeDataTests() { SaveManager.m_Loaded = false; GamePieceManager.Instance.Clear(); }

  public override void Dispose() { GamePieceManager.Instance.Clear(); base.Dispose(); }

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

  [Fact] // a server reply replaces the pieces and the enemy set; unknown types are skipped; a piece saves in the form it loads from
  public void ServerReplyReloadsPiecesAndEnemies()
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
    Assert.True(pieces.IsGamePieceEnemy("WallBrown"));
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
    MissionDataManager.Instance.Clear();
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
