using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Challenge.SpecialAbility;
using PocketPonies.Overworld;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.Telemetry;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The challenge: its board opened through the flow, waves and turns, shots, ponies, pieces and specials.</summary>
public class ChallengeTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public ChallengeTests() { SceneManager.sceneLoaded += Wire; EllaRix.Events.Clear(); ChallengeBaseView.RemoveSave(); }

  public override void Dispose() { SceneManager.sceneLoaded -= Wire; base.Dispose(); }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    if (scene.name == "ChallengeBaseView") ChallengeScene.Build(scene.GetRootGameObjects()[0].GetComponent<ChallengeBaseView>());
  }

  /// <summary>A pony's shot as the pieces see it.</summary>
  class Shot : IProjectile
  {
    public eElementId ElementId { get { return eElementId.POWER; } }
    public ePocketPonyRarity Rarity { get { return ePocketPonyRarity.COMMON; } }
    public int Damage { get; set; } = 1;
    public Vector2 Position { get { return Vector2.zero; } }
    public void Bounce() { }
    public void Kill(Object killer) { }
  }

  /// <summary>Opens MISSION_1 (Level_1) through the flow with these ponies ("PONY+BOOST" for a boosted one; past the first tutorial, the turn clock runs), until its first player turn.</summary>
  static GameBoard Open(params string[] ponies) { return Open(false, ponies); }

  static GameBoard Open(bool isFirstTutorial, params string[] ponies)
  {
    SaveManager.Instance.Hallway1FTUX = isFirstTutorial;
    List<string> selected = ponies.Select(pony => pony.Split('+')[0]).Concat(Enumerable.Repeat("NONE", 3 - ponies.Length)).ToList();
    List<string> boosts = ponies.Select(pony => pony.Contains('+') ? pony.Split('+')[1] : "NONE").Concat(Enumerable.Repeat("NONE", 3 - ponies.Length)).ToList();
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.NONE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), selected, boosts);
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy));
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView && State(Object.FindObjectOfType<TurnContext>()) is PlayerTurnState));
    return Object.FindObjectOfType<GameBoard>();
  }

  /// <summary>A piece of that id set on a tile, as a wave brings it (active from the next frame).</summary>
  static GamePieceBase Spawn(GameBoard board, string id, int x, int y)
  {
    TurnContext turns = board.TurnContext;
    GamePieceBase piece = turns.GetGamePieceFromPool(id);
    piece.transform.SetParent(turns.transform, false);
    piece.transform.position = board.TileRows[y].Tiles[x].transform.position;
    piece.Initialize(board.BoardInfo, new GamePieceLevelInfo(id, eElementId.POWER, 9, new Vector2Int(x, y), null));
    if (piece is IDamageable damageable) damageable.AssignHealthBar(turns.HealthBarController.GetGamePieceHealthBar(piece.ElementId));
    turns.SpawningGamePieces.Add(piece);
    return piece;
  }

  static void Fire(GameBoard board, Vector3 target)
  {
    TouchHandler handler = board.TurnContext.PonyTouchController.TouchHandler;
    TouchEvent touch = new TouchEvent { position = CameraManager.Instance.MainCamera.WorldToScreenPoint(target) };
    handler.Touchable.OnTouchBegan(touch);
    handler.Touchable.OnTouchEnded(touch);
  }

  static State State(TurnContext turns) { return (State)turns.Get("m_CurrentState"); }

  static float[] Heights(IEnumerable<GamePieceBase> pieces) { return pieces.Select(piece => Mathf.Round(piece.transform.position.y)).OrderBy(y => y).ToArray(); }

  static bool Logged(string name) { return EllaRix.Events.Any(e => e.Name == name); }

  [Fact] // C4 C5 C6: the flow opens the board of a mission, a pony fires through its touch handler, waves come until the game ends
  public void A_challenge_opened_through_the_flow_plays_its_waves_until_it_ends()
  {
    GameBoard board = Open("SCOOTALOO");
    Assert.True(Logged("Challenge.Started"));
    Assert.Equal(3, board.TurnContext.ActiveGamePieces.Count);
    Fire(board, new Vector3(-55, 400, 0));
    Assert.True(Wiring.RunUntil(() => board.TurnContext.ActiveGamePieces.Count == 2, 60));
    Assert.True(Wiring.RunUntil(() => Logged("Challenge.Completed") || Logged("Challenge.Failed"), 4000));
    Assert.True(Logged("Challenge.Failed"));
    Assert.Equal(0, board.PonyControllers[0].CurrentHealth);
    Assert.IsType<EndTurnState>(State(board.TurnContext));
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_FAILED_PAYOFF", 60));
  }

  [Fact] // C5: won once every wave came and only walls are left (a chest's pickup still counts); the turns then stop listening
  public void The_board_is_won_when_every_wave_came_and_only_walls_are_left()
  {
    GameBoard board = Open("SCOOTALOO", "PINKIE_PIE");
    TurnContext turns = board.TurnContext;
    Assert.True(Wiring.RunUntil(() => turns.HasSpawnedAllGamePieces && State(turns) is PlayerTurnState && turns.SpawningGamePieces.Count == 0, 600));
    Shot shot = new Shot { Damage = 5 };
    foreach (GamePieceBase piece in turns.ActiveGamePieces.Where(piece => !(piece is IWall)).ToList()) piece.HandleCollision(shot, Vector2.zero);
    Assert.True(Wiring.RunUntil(() => turns.ActiveGamePieces.Any(piece => piece is Pickup), 60));
    Frames(30);
    Assert.False(Logged("Challenge.Completed"));

    turns.ActiveGamePieces.First(piece => piece is Pickup).HandleCollision(shot, Vector2.zero);
    Assert.True(Wiring.RunUntil(() => Logged("Challenge.Completed"), 30));
    Assert.IsType<EndTurnState>(State(turns));
    GamePieceBase wall = Assert.Single(turns.ActiveGamePieces);
    GameEvents.Fire(GameEvent.OnGamePieceDestroyed, board.PonyControllers[0], wall);
    Assert.False(turns.DestroyedGamePieces.ContainsKey(wall.WaveIndex) && turns.DestroyedGamePieces[wall.WaveIndex].Contains(wall.WavePosition));
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_SUCCESS_PAYOFF", 60));
  }

  [Fact] // C6: a pony is chosen by a touch on it; a volley is its shots at its cadence; shots speed up when asked; a rainbow pony's shots take each element once a round
  public void A_touched_pony_fires_its_volley_at_its_cadence_and_a_rainbow_pony_shuffles_every_element()
  {
    GameBoard board = Open("SCOOTALOO", "TWILIGHT_SPARKLE");
    PonyController pony = board.PonyControllers[1];
    Assert.Same(pony, TurnContext.CurrentSelectedPony);
    foreach (PonyController touched in new[] { board.PonyControllers[0], pony }) // a finger on the screen, through TouchManager
    {
      Input.GiveTouch(new Touch { phase = TouchPhase.Began, position = CameraManager.Instance.MainCamera.WorldToScreenPoint(touched.transform.position) });
      Frames(1);
      Assert.Same(touched, TurnContext.CurrentSelectedPony);
    }
    Transform flying = GameObject.Find("ActiveShots").transform;
    Fire(board, new Vector3(0, 1500, 0));
    Assert.True(pony.IsShooting);
    Assert.Equal(1, flying.childCount);
    Frames(3);
    Assert.False(pony.IsShooting);
    Assert.Equal(2, flying.childCount);
    board.SpeedUpProjectiles();
    Assert.All(flying.GetComponentsInChildren<PonyProjectile>(), shot => Assert.True((bool)shot.Get("m_IsSpeedingUp")));

    pony.Set("m_PonyData", new PocketPonyData(pony.PonyId, new System.Collections.Hashtable { { "Element", "POWER" }, { "Rarity", "RAINBOW" } }, 0));
    System.Reflection.MethodInfo next = typeof(PonyController).GetMethod("GetNextProjectileElement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
    for (int round = 0; round < 20; round++)
    {
      List<eElementId> elements = Enumerable.Range(0, 6).Select(i => (eElementId)next.Invoke(pony, null)).ToList();
      Assert.Equal(eElementId.PRIORITY_ORDER.OrderBy(e => e.Value), elements.OrderBy(e => e.Value));
    }
  }

  [Fact] // C7: damage and heal (to full), a shield's hits (a whole hit or a freeze each), a freeze for its time, a curse's heal on kills, faint and revive, boosts
  public void A_pony_is_damaged_healed_shielded_frozen_cursed_fainted_and_revived()
  {
    GameBoard board = Open("FLUTTERSHY", "SCOOTALOO+HP");
    PonyController pony = board.PonyControllers[0];
    int full = pony.Health;
    Assert.Equal(board.PonyControllers[1].Get("m_PonyData") is PocketPonyData data ? data.HP + 2 : 0, board.PonyControllers[1].Health);
    Assert.True(pony.Damage(eElementId.POWER, 2));
    Assert.Equal(full - 2, pony.CurrentHealth);
    pony.Heal(5);
    Assert.Equal(full, pony.CurrentHealth);

    pony.Protect(new PocketPonyShield(2));
    Assert.False(pony.Damage(eElementId.POWER, 1));
    Assert.False(pony.Freeze(1f));
    Assert.Equal(full, pony.CurrentHealth);
    Frames(1);
    Assert.True(pony.Freeze(1f));
    Assert.True(pony.IsFrozen);
    Assert.True(Wiring.RunUntil(() => !pony.IsFrozen, 35));
    Assert.True(pony.Damage(eElementId.POWER, 1));

    pony.Curse(1);
    pony.OnDestroyedEnemyWithProjectile(Vector2.zero, eElementId.POWER);
    Assert.Equal(full, pony.CurrentHealth);

    pony.Damage(eElementId.POWER, 99);
    Assert.True(pony.HasFainted);
    Assert.True(Wiring.RunUntil(() => pony.ReviveButton.gameObject.activeSelf, 20));
    pony.Revive();
    Assert.Equal(full, pony.CurrentHealth);
    Assert.False(pony.ReviveButton.gameObject.activeSelf);
  }

  [Fact] // C8: the board's events: an attack hits the closest pony, a bomb hits each pony one slot-step later, heal and a shared shield for the ponies, poison and heal for the pieces, a bomb blast spreading as a cross ring by ring
  public void Board_effects_reach_the_ponies_and_pieces_through_game_events()
  {
    GameBoard board = Open("SCOOTALOO", "FLUTTERSHY", "APPLE_BLOOM");
    List<PonyController> ponies = board.PonyControllers;
    GamePieceBase right = Spawn(board, "Parasprite", 5, 3), bomb = Spawn(board, "BombFourWay", 2, 2);
    Wall beside = (Wall)Spawn(board, "WallBrown", 3, 2), above = (Wall)Spawn(board, "WallBrown", 2, 4), diagonal = (Wall)Spawn(board, "WallBrown", 3, 3);
    Frames(1);
    board.RefreshAllTiles();
    int full = ponies[0].Health;

    GameEvents.Fire(GameEvent.ActionAttackPonies, right, true, true, 1);
    Assert.Equal(new[] { full, ponies[1].Health, ponies[2].Health - 1 }, ponies.Select(pony => pony.CurrentHealth));
    GameEvents.Fire(GameEvent.ActionHealPonies, ponies[0], null, 1);
    Assert.Equal(ponies[2].Health, ponies[2].CurrentHealth);
    GameEvents.Fire(GameEvent.ActionExplodePonies, bomb, false, false, 1);
    Frames(5);
    Assert.Equal(new[] { ponies[0].Health, ponies[1].Health - 1, ponies[2].Health }, ponies.Select(pony => pony.CurrentHealth));
    Frames(7);
    Assert.Equal(new[] { ponies[0].Health - 1, ponies[1].Health - 1, ponies[2].Health - 1 }, ponies.Select(pony => pony.CurrentHealth));
    GameEvents.Fire(GameEvent.ActionProtectPonies, ponies[0], null, true, 1);
    Assert.False(ponies[1].Damage(eElementId.POWER, 1));
    Assert.True(ponies[2].Damage(eElementId.POWER, 1));

    ((IDamageable)beside).TakeDirectDamage(eElementId.POWER, ePocketPonyRarity.NONE, 1);
    GameEvents.Fire(GameEvent.ActionHealBoard, bomb, null, 1, false, (System.Action<List<Vector2Int>>)null);
    Assert.Equal(3, ((IDamageable)beside).CurrentHealth);
    GameEvents.Fire(GameEvent.ActionPoisonBoard, ponies[0], 1f, 1, 0.5f);
    Assert.True(Wiring.RunUntil(() => ((IDamageable)right).IsDead, 20));
    Assert.Equal(3, ((IDamageable)beside).CurrentHealth);

    ((IDamageable)bomb).TakeDirectDamage(eElementId.POWER, ePocketPonyRarity.NONE, 1);
    Assert.True(Wiring.RunUntil(() => !bomb.IsActive, 10));
    Assert.Equal(3, ((IDamageable)beside).CurrentHealth);
    Frames(5);
    Assert.Equal(new[] { 2, 3, 3 }, new[] { beside, above, diagonal }.Select(wall => ((IDamageable)wall).CurrentHealth));
  }

  [Fact] // C9: an enemy's shots go to the nearest ponies in turn, pass a fainted one, and on arrival hurt and freeze; the event's values reach the shooter in its order
  public void Enemy_shots_go_to_the_nearest_ponies_in_turn_and_hurt_and_freeze_them()
  {
    GameBoard board = Open("SCOOTALOO", "FLUTTERSHY", "APPLE_BLOOM");
    List<PonyController> ponies = board.PonyControllers;
    GamePieceBase shooter = Spawn(board, "Shooter", 0, 5);
    Frames(1);
    ponies[1].Damage(eElementId.POWER, 99);

    GameEvents.Fire(GameEvent.ActionShoot, shooter, 4, 900f, 1, 0.5f);
    Assert.Equal(3, GameObject.Find("EnemyShots").GetComponentsInChildren<EnemyProjectile>().Length);
    Assert.True(Wiring.RunUntil(() => ponies[0].CurrentHealth == ponies[0].Health - 2 && ponies[2].CurrentHealth == ponies[2].Health - 1, 40));
    Assert.True(ponies[0].IsFrozen);
    Assert.Equal(0, ponies[1].CurrentHealth);
  }

  [Fact] // C10: a full special fires once: the board pauses for the action shot, a push-back lifts the pieces two rows (those above the top wait) and the next wave brings them back over 2 × PushbackTimePerRow; an attack special's kills are its pony's
  public void A_special_pushes_the_pieces_back_and_an_attack_specials_kills_are_its_ponys()
  {
    GameBoard board = Open("PINKIE_PIE", "SCOOTALOO");
    TurnContext turns = board.TurnContext;
    List<object> destroyedBy = new List<object>();
    GameEvents.Handler onDestroyed = (sender, args) => destroyedBy.Add(sender);
    GameEvents.Register(GameEvent.OnGamePieceDestroyed, onDestroyed);
    float[] heights = Heights(turns.ActiveGamePieces);

    SpecialButton button = board.PonyControllers[0].SpecialButton;
    button.SetFillRatio(1f);
    button.OnButtonFire();
    Assert.True(board.IsPaused);
    Assert.True(Logged("Challenge.Pony.SpecialtyUsed"));
    Assert.True(Wiring.RunUntil(() => !board.IsPaused, 150));
    Assert.Equal(heights.Select(y => y + 2 * ChallengeScene.PITCH), Heights(turns.PushedBackGamePieces));
    Assert.Empty(turns.ActiveGamePieces);
    Assert.True(Wiring.RunUntil(() => State(turns) is SpawnTurnState, 400));
    Assert.True(Wiring.RunUntil(() => State(turns) is PlayerTurnState, 100));
    Assert.Equal(10f, turns.TimeUntilNextWave);
    Assert.Equal(heights, Heights(turns.ActiveGamePieces));

    button = board.PonyControllers[1].SpecialButton;
    button.SetFillRatio(1f);
    button.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !board.IsPaused, 150));
    Assert.Equal(new object[] { board.PonyControllers[1], board.PonyControllers[1] }, destroyedBy);
    Assert.Single(turns.ActiveGamePieces);

    PocketPonySpecialAbilityController specials = Object.FindObjectOfType<PocketPonySpecialAbilityController>();
    specials.Set("m_RainbowFadeState", PocketPonySpecialAbilityController.eRainbowState.FADE_IN);
    Frames(31);
    Assert.Equal(PocketPonySpecialAbilityController.eRainbowState.IDLE, specials.Get("m_RainbowFadeState"));
    Assert.Equal(1f, ((Renderer[])specials.Get("m_RainbowOverlays"))[0].material.color.a);
  }

  /// <summary>The board's first pony (SCOOTALOO) faints, and back from the call for backup the given pony takes its place.</summary>
  static PonyController SwapInBackup(GameBoard board, string backup)
  {
    PonyController pony = board.PonyControllers[0];
    pony.Damage(eElementId.POWER, 99);
    Assert.True(Flow.TriggerAction("GO_TO_DIALOG_PROMPT"));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && board.IsPaused));
    Assert.True(Flow.TriggerAction("CLOSE", new Dictionary<string, object> { { "FAINTED_PONY", "SCOOTALOO" }, { "SWAP_PONY", backup } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !board.IsPaused));
    return pony;
  }

  [Fact] // C11: back from a call for backup, the new pony takes the fainted one's slot, the battle is kept and the wave rewinds; the new pony's special fires once
  public void Back_from_a_backup_the_new_pony_takes_the_slot_the_battle_is_kept_and_the_wave_rewinds()
  {
    GameBoard board = Open("SCOOTALOO", "FLUTTERSHY");
    TurnContext turns = board.TurnContext;
    PonyController pony = SwapInBackup(board, "PINKIE_PIE");

    Assert.Equal("PINKIE_PIE", (string)pony.PonyId);
    Assert.Equal(new[] { "SCOOTALOO", "PINKIE_PIE" }, ChallengeBaseView.SaveState.Ponies[0].PonySlot.PonyIds);
    Assert.NotNull(ChallengeBaseView.SaveState.Turn);
    Assert.True(Wiring.RunUntil(() => !turns.IsResetting, 200));
    Assert.Empty(turns.ActiveGamePieces);
    Assert.Equal(pony.Health, pony.CurrentHealth);
    Assert.True(Wiring.RunUntil(() => State(turns) is SpawnTurnState, 400));
    Assert.True(Wiring.RunUntil(() => State(turns) is PlayerTurnState, 100));
    Assert.Equal(3, turns.ActiveGamePieces.Count);

    int used = 0;
    GameEvents.Register(GameEvent.OnSpecialAbilityUsed, (GameEvents.Handler)((sender, args) => used++));
    pony.SpecialButton.SetFillRatio(1f);
    pony.SpecialButton.OnButtonFire();
    Assert.Equal(1, used);
  }

  [Fact] // C11: a pony with no special, called for backup in place of one with a special, leaves no special to fire
  public void A_backup_with_no_special_leaves_none_to_fire()
  {
    PonyController pony = SwapInBackup(Open("SCOOTALOO"), "PRINCESS_CELESTIA");

    int used = 0;
    GameEvents.Register(GameEvent.OnSpecialAbilityUsed, (GameEvents.Handler)((sender, args) => used++));
    Assert.False(pony.SpecialButton.gameObject.activeSelf);
    pony.SpecialButton.SetFillRatio(1f);
    pony.SpecialButton.OnButtonFire();
    Assert.Equal(0, used);
  }

  [Fact] // C11: a kept battle comes back when the challenge loads again (ponies' health, pieces where and as damaged as they were; kept in a player's turn, it goes on with the next wave); going to the payoff drops it
  public void A_kept_battle_comes_back_when_the_challenge_loads_again_and_the_payoff_drops_it()
  {
    GameBoard board = Open("SCOOTALOO");
    board.PonyControllers[0].Damage(eElementId.POWER, 1);
    ((IDamageable)board.TurnContext.ActiveGamePieces.First(piece => piece is Wall)).TakeDirectDamage(eElementId.POWER, ePocketPonyRarity.NONE, 2);
    float[] heights = Heights(board.TurnContext.ActiveGamePieces);
    ((ChallengeBaseView)Flow.CurrentView).SaveCurrentState();

    Assert.True(Flow.TriggerAction("RESTART_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", ChallengeBaseView.SaveState.Challenge } }));
    Assert.True(Wiring.RunUntil(() => board == null && !Flow.IsBusy && State(Object.FindObjectOfType<TurnContext>()) is PlayerTurnState));
    board = Object.FindObjectOfType<GameBoard>();
    Assert.Equal(board.PonyControllers[0].Health - 1, board.PonyControllers[0].CurrentHealth);
    Assert.Equal(heights.Select(y => y - ChallengeScene.PITCH).Concat(new[] { 770f, 770f }).OrderBy(y => y), Heights(board.TurnContext.ActiveGamePieces));
    Assert.Equal(1, ((IDamageable)board.TurnContext.ActiveGamePieces.First(piece => piece is Wall)).CurrentHealth);

    board.GoToFailPayoff();
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_FAILED_PAYOFF", 60));
    Assert.Null(ChallengeBaseView.SaveState.Turn);
  }

  [Fact] // C12: an invincible wall takes no damage and a brown one breaks; a reward wall pays each hit; a chest gives a pickup 0.3 s after it dies and goes once open; a shot collects a pickup worth its pack
  public void Walls_reward_walls_chests_and_pickups_act_on_their_hits()
  {
    GameBoard board = Open("SCOOTALOO");
    TurnContext turns = board.TurnContext;
    GamePieceBase silver = Spawn(board, "WallSilver", 0, 2), brown = Spawn(board, "WallBrown", 1, 2), bits = Spawn(board, "WallBits", 2, 2), chest = Spawn(board, "TreasureChest", 3, 2);
    Frames(1);
    List<object[]> collected = new List<object[]>();
    GameEvents.Register(GameEvent.OnCurrencyCollected, (GameEvents.Handler)((sender, args) => collected.Add(new[] { sender, args[0], args[1] })));
    Shot shot = new Shot();
    for (int hit = 0; hit < 3; hit++) Assert.True(new[] { silver, brown, bits }.All(piece => piece.HandleCollision(shot, Vector2.zero)));
    Assert.Equal(Enumerable.Repeat(new object[] { typeof(BitCurrency), 10f, true }, 3), collected);
    Assert.True(Wiring.RunUntil(() => !brown.IsActive && !bits.IsActive, 20));
    Assert.True(silver.IsActive);

    Assert.True(chest.HandleCollision(shot, Vector2.zero));
    Assert.True(Wiring.RunUntil(() => turns.SpawningGamePieces.Count > 0, 30));
    GamePieceBase pickup = turns.SpawningGamePieces[0];
    Assert.Equal(chest.transform.position, pickup.transform.position);
    Assert.True(Wiring.RunUntil(() => !chest.IsActive && pickup.IsActive, 30));
    int value = ((Pickup)pickup).Value;
    Assert.Equal(PocketPonyCurrencyManager.Instance.GetCurrencyAmount((string)pickup.Get("m_PackName"), (System.Type)pickup.Get("m_CurrencyType")), value);
    Assert.False(pickup.HandleCollision(shot, Vector2.zero));
    Assert.Equal(new object[] { pickup.Get("m_CurrencyType"), (float)value, true }, collected.Last());
    Assert.False(pickup.IsActive);
  }

  [Fact] // C12, C15: a chest's XP orb shot by a pony pays its pack's XP to that pony, which has it once the challenge ends
  public void A_chests_XP_orb_shot_by_a_pony_raises_the_ponys_XP()
  {
    GameBoard board = Open("SCOOTALOO");
    PickupProbabilityManager draws = PickupProbabilityManager.Instance;
    int before = 0; // the draws before the next XP orb are spent, so the chest holds it
    draws.Reset();
    while (draws.GetNextPickup().CurrencyType != typeof(XPCurrency)) before++;
    draws.Reset();
    for (int i = 0; i < before; i++) draws.GetNextPickup();
    GamePieceBase chest = Spawn(board, "TreasureChest", 3, 2);
    Frames(1);
    Fire(board, chest.transform.position);
    Assert.True(Wiring.RunUntil(() => board.TurnContext.ActiveGamePieces.Any(piece => piece is Pickup), 300));
    Pickup orb = (Pickup)board.TurnContext.ActiveGamePieces.First(piece => piece is Pickup);
    Assert.Equal(typeof(XPCurrency), orb.Get("m_CurrencyType"));
    Assert.True(orb.Value > 0);
    Assert.True(Wiring.RunUntil(() => State(board.TurnContext) is PlayerTurnState, 600));
    Fire(board, orb.transform.position);
    Assert.True(Wiring.RunUntil(() => !orb.IsActive, 300));
    board.GoToSuccessPayoff();
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "GO_TO_SUCCESS_PAYOFF", 60));
    Assert.Equal(orb.Value, PocketPonyProgressionManager.Instance.GetPonyProgression(ePocketPonyId.SCOOTALOO).TotalExp);
  }

  [Fact] // C17: a challenge tutorial event plays its line and calls back when done (at once for a piece with no line); RainbowTextEffect renders its text once into a texture and gives the chosen shadows the rainbow
  public void Challenge_tutorial_events_play_their_lines_and_rainbow_text_is_drawn_once()
  {
    AssetBundle bundle = new AssetBundle("voiceovers", AudioClip.Create("FTUX_11_TARGETS", 30, 1, 100, false));
    try
    {
      new GameObject("Challenge").AddComponent<ChallengeVoiceoverEventHandler>();
      AudioSource source = SingletonComponent<VoiceoverManager>.Instance.GetComponent<AudioSource>();
      VoiceoverResource done = null;
      bool noLineDone = false;
      GameEvents.Fire(GameEvent.OnNewGamePieceFtux, this, "Parasprite", (System.Action<VoiceoverResource>)(line => done = line));
      Assert.True(Wiring.RunUntil(() => source.isPlaying, 30));
      Assert.Equal("FTUX_11_TARGETS", source.clip.name);
      Assert.True(Wiring.RunUntil(() => done != null, 60));
      GameEvents.Fire(GameEvent.OnNewGamePieceFtux, this, "Unicorn", (System.Action<VoiceoverResource>)(line => noLineDone = line == null));
      Assert.True(noLineDone);
    }
    finally
    {
      bundle.Unload(true);
    }

    GameObject title = new GameObject("Title");
    title.SetActive(false);
    MeshRenderer text = title.AddComponent<MeshRenderer>();
    MultiShadowTextOutline outline = title.AddComponent<MultiShadowTextOutline>();
    MeshRenderer shadow = new GameObject("Shadow").AddComponent<MeshRenderer>();
    outline.ShadowComponents.Add(new MultiShadowTextOutline.ShadowComponent { ShadowObject = shadow.gameObject });
    GameObject effectObject = new GameObject("Rainbow");
    MeshRenderer effect = effectObject.AddComponent<MeshRenderer>();
    effect.sharedMaterial = new Material(Shader.Find("Standard"));
    effect.enabled = false;
    Material template = new Material(Shader.Find("Standard"));
    RainbowTextEffect rainbow = effectObject.AddComponent<RainbowTextEffect>().Set("m_ShadowedTextOutline", outline)
      .Set("m_ScreenshotCamera", new GameObject("Camera").AddComponent<Camera>()).Set("m_AffectedShadows", new[] { true }).Set("m_RainbowTemplate", template);
    rainbow.CreateEffect();
    Assert.True(effect.enabled);
    Assert.False(text.enabled);
    Assert.Equal(LayerMask.NameToLayer("Screenshot"), title.layer);
    Assert.IsType<RenderTexture>(effect.material.mainTexture);
    Assert.NotSame(template, shadow.sharedMaterial);
    Assert.Equal(template.shader, shadow.sharedMaterial.shader);
  }

  [Fact] // C5: in the first tutorial the clock is off and a turn ends once a volley is done; after a wave the enemies on the board act (a shooter hits every pony); the mission's draws are seeded the same in every run
  public void In_the_tutorial_a_turn_ends_with_a_volley_and_enemies_act_after_each_wave()
  {
    GameBoard board = Open(true, "FLUTTERSHY", "APPLE_BLOOM");
    Assert.Equal("MISSION_1".Aggregate(17, (hash, character) => hash * 31 + character), UnityEngine.Random.state.Get("seed"));
    TurnContext turns = board.TurnContext;
    Spawn(board, "Shooter", 2, 4);
    Frames(400);
    Assert.IsType<PlayerTurnState>(State(turns));
    Fire(board, new Vector3(-220, 1500, 0));
    Assert.True(Wiring.RunUntil(() => State(turns) is SpawnTurnState, 200));
    Assert.True(Wiring.RunUntil(() => State(turns) is PlayerTurnState, 200));
    Assert.All(board.PonyControllers.Take(2), pony => Assert.Equal(pony.Health - 2, pony.CurrentHealth));
  }

  [Fact] // C8: a freeze holds the turn's clock and the pieces, stuns the pieces that come on the board meanwhile, and ends after its time
  public void A_freeze_holds_the_clock_and_stuns_pieces_that_come_on_until_it_ends()
  {
    GameBoard board = Open("SCOOTALOO");
    Frames(10);
    object clock = board.BoardTimer.Get("m_TimeLeft");
    GameEvents.Fire(GameEvent.ActionPauseTimer, board.PonyControllers[0], 1f);
    GamePieceBase late = Spawn(board, "Parasprite", 5, 3);
    Frames(15);
    Assert.Equal(clock, board.BoardTimer.Get("m_TimeLeft"));
    Assert.True(late.GetComponentInChildren<StunEffect>(true).gameObject.activeSelf);
    Frames(20);
    Assert.Equal(0f, board.FrozenTimerDuration);
    Assert.False(late.GetComponentInChildren<StunEffect>(true).gameObject.activeSelf);
    Assert.NotEqual(clock, board.BoardTimer.Get("m_TimeLeft"));
  }

  [Fact] // C5 C11: with every pony fainted the game is lost, but a revive before the payoff (a popup holds it) continues: the payoff is called off and the wave rewinds
  public void A_revive_before_the_failed_payoff_continues_the_challenge()
  {
    GameBoard board = Open("SCOOTALOO");
    PonyController pony = board.PonyControllers[0];
    pony.Damage(eElementId.POWER, 99);
    Assert.True(Wiring.RunUntil(() => Logged("Challenge.Failed"), 5));
    Assert.True(Flow.TriggerAction("GO_TO_DIALOG_PROMPT"));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && board.IsPaused));
    Frames(60);
    Assert.Equal("GO_TO_DIALOG_PROMPT", Flow.LastUsedActionKey);

    Assert.True(Flow.TriggerAction("CLOSE", new Dictionary<string, object> { { "PonyId", "SCOOTALOO" } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && !board.IsPaused));
    Assert.Equal(pony.Health, pony.CurrentHealth);
    Assert.True(board.TurnContext.IsResetting);
    Frames(60);
    Assert.Equal("CLOSE", Flow.LastUsedActionKey);
    Assert.IsType<PlayerTurnState>(State(board.TurnContext));
  }
}
