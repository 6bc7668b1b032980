/*
 * Builds the challenge board under a view. Everything goes under a Board node that stays inactive
 * while the tiles, edges, turn states, projectile controllers, health bars, special controller,
 * three ponies and piece pools are made and linked; it is switched on only at the end. Shot,
 * health bar and piece templates sit under a Templates node that is itself kept inactive, so the
 * pools get prefabs that never wake in place. The turn context ends up holding the controllers and
 * pools, and the board holds the rows, limits, ponies and both projectile controllers.
 */
using System.Collections.Generic;
using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Challenge.SpecialAbility;
using PocketPonies.Challenge.VFX;
using TelraTia.CyteTec;
using TelraTia.Patterns.Pooling;
using TMPro;
using UnityEngine;

/// <summary>
/// The challenge scene as its scene file lays it out, wired to the view: a board of 6 × 8 tiles 110 apart (row 0
/// at y 0, the top limit at 825, the front line at -55) with its edges and a kill zone under it, three pony places
/// at y -250, the turn context with its states and the pools of the pieces, the shots and the health bars.
/// </summary>
static class ChallengeScene
{
  /// <summary>
  /// One tile of 100 plus 10 of spacing, matching the m_TileSize and m_TileSpacing set on the
  /// board.
  /// </summary>
  public const float PITCH = 110f;
  const int UI_LAYER = 5, KILL_ZONE_LAYER = 13;
  /// <summary>
  /// A one-sample, one-channel clip at frequency 1 that is not streamed; every pony's three sound
  /// lists share it.
  /// </summary>
  static readonly AudioClip SFX = AudioClip.Create("sfx", 1, 1, 1, false);

  static GameObject Node(Transform parent, string name, float x = 0, float y = 0)
  {
    GameObject go = new GameObject(name);
    // With worldPositionStays false the node keeps its local transform, so the x and y below are
    // in the parent's space.
    go.transform.SetParent(parent, false);
    go.transform.localPosition = new Vector3(x, y, 0);
    return go;
  }

  /// <summary>A sprite: its renderer with a material, and the AlriLix that draws it.</summary>
  static AlriLix Sprite(Transform parent, string name)
  {
    GameObject go = Node(parent, name);
    go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
    return go.AddComponent<AlriLix>();
  }

  static BoxCollider2D Box(GameObject go, float width, float height, int layer = 0)
  {
    // The layer is set on the object itself, so the collider made here shares it; layer 0 is
    // Unity's Default layer.
    go.layer = layer;
    BoxCollider2D box = go.AddComponent<BoxCollider2D>();
    box.size = new Vector2(width, height);
    return box;
  }

  public static void Build(ChallengeBaseView view)
  {
    GameObject scene = Node(view.transform, "Board");
    // Components added while Board is inactive run Awake and OnEnable only at the SetActive(true)
    // at the end, after every field is set.
    scene.SetActive(false);
    Transform t = scene.transform, templates = Node(t, "Templates").transform;
    // Templates keeps its own active flag off, so it and every template stay inactive even after
    // Board is switched on.
    templates.gameObject.SetActive(false);

    GameObject boardObject = Node(t, "GameBoard");
    GameBoardEventListener listener = boardObject.AddComponent<GameBoardEventListener>();
    GameBoard board = boardObject.AddComponent<ChallengeGameBoard>();
    view.Set("m_GameBoard", board);

    List<TileRow> rows = new List<TileRow>();
    for (int y = 0; y < 8; y++)
    {
      GameObject row = Node(t, "Row" + y, 0, y * PITCH);
      BoardTile[] tiles = new BoardTile[6];
      // Tiles sit at (x - 2.5) × 110, so column 0 is at -275 and column 5 at 275, centred on the
      // board; each tile keeps its column and row as its board position.
      for (int x = 0; x < 6; x++) tiles[x] = Node(row.transform, "Tile" + x, (x - 2.5f) * PITCH).AddComponent<BoardTile>().Set("m_BoardPosition", new Vector2Int(x, y));
      rows.Add(row.AddComponent<TileRow>().Set("m_Tiles", tiles));
    }
    // The side edges at ±340 with width 20 have inner faces at ±330, which is 5 past the outer
    // tiles' edges at ±325 (275 plus half of 100).
    Box(Node(t, "LeftEdge", -340, 400), 20, 3000).gameObject.AddComponent<BoardEdge>();
    Box(Node(t, "RightEdge", 340, 400), 20, 3000).gameObject.AddComponent<BoardEdge>();
    Box(Node(t, "TopEdge", 0, 900), 700, 20).gameObject.AddComponent<BoardEdge>();
    // The kill zone lies at -140, below the front line at -55, and it is the only edge marked to
    // kill projectiles.
    Box(Node(t, "KillZone", 0, -140), 700, 20, KILL_ZONE_LAYER).gameObject.AddComponent<BoardEdge>().Set("m_KillsProjectiles", true);
    // Top at 825 is row 7's 770 plus half a pitch, and Bottom at -55 is row 0 minus half a pitch,
    // so both limits fall half a pitch outside the outer rows.
    Transform top = Node(t, "Top", 0, 825).transform, bottom = Node(t, "Bottom", 0, -55).transform;

    TurnContext turns = Node(t, "Turns").AddComponent<TurnContext>();
    Node(turns.transform, "Start").AddComponent<StartTurnState>();
    Node(turns.transform, "Spawn").AddComponent<SpawnTurnState>();
    Node(turns.transform, "PlayerTurn").AddComponent<PlayerTurnState>();
    Node(turns.transform, "End").AddComponent<EndTurnState>();
    // The pickup spawner sits on the turn context's own object and is given that context.
    turns.gameObject.AddComponent<PickupSpawner>().Set("m_TurnContext", turns);

    PocketPonyProjectileController shots = Node(t, "Shots").AddComponent<PocketPonyProjectileController>();
    PonyProjectile projectile = Node(templates, "PonyProjectile").AddComponent<PonyProjectile>();
    projectile.Set("m_ProjectileSprite", Sprite(projectile.transform, "Sprite")).Set("m_TrailSprite", Sprite(projectile.transform, "Trail"))
      .Set("m_StartLayerMaskStrings", new[] { "Default" }).Set("m_LayerMaskStrings", new[] { "Default", "KillZone" }).Set("m_SpeedUpTime", 0.5f);
    GameObjectPool shotPool = Node(shots.transform, "Pool").AddComponent<GameObjectPool>();
    // The pool's prefab is the inactive template itself.
    shotPool.Prefab = projectile.gameObject;
    shots.Set("m_GameBoard", board).Set("m_ProjectilePool", shotPool).Set("m_ActiveProjectileParent", Node(t, "ActiveShots").transform)
      .Set("m_DisappearParticle", Node(t, "Puff").AddComponent<ParticleSystem>()).Set("m_ExplodeParticle", Node(t, "Burst").AddComponent<ParticleSystem>());
    // includeInactive true is needed because the whole Board is still inactive; without it the
    // lookup would find no PlayerTurnState.
    turns.GetComponentInChildren<PlayerTurnState>(true).Set("m_ProjectileController", shots);

    EnemyProjectileController enemyShots = Node(t, "EnemyShots").AddComponent<EnemyProjectileController>();
    EnemyProjectile enemyShot = Node(templates, "EnemyShot").AddComponent<EnemyProjectile>();
    Box(enemyShot.gameObject, 20, 20);
    // "Shooter" matches the id of the Shooter piece template made in Pieces.
    enemyShot.ValidIds.Add("Shooter");
    enemyShots.Set("m_GameBoard", board).AddTo("m_EnemyProjectiles", enemyShot);
    listener.Set("m_ChallengeView", view).Set("m_ProjectileController", enemyShots).Set("m_EnemyAnchor", turns.transform)
      .Set("m_ExplosionParticles", Node(t, "Blast").AddComponent<ParticleSystem>());

    HealthBar pieceBar = Node(templates, "HealthBar").AddComponent<HealthBar>();
    pieceBar.Set("m_Fill", Node(pieceBar.transform, "Fill").transform);
    PonyHealthBar ponyBar = Node(templates, "PonyHealthBar").AddComponent<PonyHealthBar>();
    // The bounce scales the pony health bar's own object.
    ponyBar.Set("m_Fill", Node(ponyBar.transform, "Fill").transform).Set("m_SwapBounce", ponyBar.gameObject.AddComponent<SwapBouncyScale>().Set("m_ItemToScale", ponyBar.gameObject));
    HealthBarController healthBars = Node(t, "HealthBars").AddComponent<HealthBarController>().Set("m_GamePieceHealthBar", pieceBar).Set("m_PonyHealthBar", ponyBar);

    PonyTouchController touch = Node(t, "Touch").AddComponent<PonyTouchController>();
    PocketPonySpecialAbilityController specials = Node(t, "Specials").AddComponent<PocketPonySpecialAbilityController>();
    specials.Set("m_TouchBlocker", Node(specials.transform, "TouchBlocker")).Set("m_Rainbow1", Node(specials.transform, "Rainbow1"))
      .Set("m_Rainbow2", Sprite(specials.transform, "Rainbow2").gameObject).Set("m_ScrollingRainbow", Sprite(specials.transform, "Scrolling").MeshRenderer)
      .Set("m_RainbowOverlays", new Renderer[] { Sprite(specials.transform, "Overlay").MeshRenderer })
      .Set("m_SpecialScaleTime", 1f).Set("m_SpecialWaitTime", 1f);

    List<PonyController> ponies = new List<PonyController>();
    // Indices 0, 1 and 2 place the ponies at x -220, 0 and 220.
    for (int i = 0; i < 3; i++) ponies.Add(Pony(t, i, touch, specials));

    GameBoardProgression progression = Node(t, "Progression").AddComponent<GameBoardProgression>().Set("m_GameBoard", board);
    List<GameObjectPool> pools = new List<GameObjectPool>();
    // Pieces is a lazy iterator, so each template is built as this loop asks for it, just before
    // its pool is made; each pool is named after its template and placed under the turn context.
    foreach (GameObject piece in Pieces(templates))
    {
      GameObjectPool pool = Node(turns.transform, piece.name + "Pool").AddComponent<GameObjectPool>();
      pool.Prefab = piece;
      pools.Add(pool);
    }
    turns.Set("m_GameBoard", board).Set("m_SpecialController", specials).Set("m_ProjectileController", shots).Set("m_HealthBarController", healthBars)
      .Set("m_PonyTouchController", touch).Set("m_GamePiecePools", pools);
    // The visibility limit and the top limit are the same Top node.
    board.Set("m_RowsParent", t).Set("m_TileRows", rows).Set("m_VisibilityLimit", top).Set("m_TopBoardLimit", top).Set("m_BottomBoardLimit", bottom)
      .Set("m_PonyControllers", ponies).Set("m_VisualsParent", Node(t, "Visuals").transform).Set("m_TileSize", new Vector2(100, 100))
      .Set("m_TileSpacing", new Vector2(10, 10)).Set("m_TurnContext", turns).Set("m_Progression", progression)
      .Set("m_PonyProjectileController", shots).Set("m_EnemyProjectileController", enemyShots);
    scene.SetActive(true);
  }

  /// <summary>A pony place: the pony stands at (index - 1) × 220, -250 and aims from 100 above it.</summary>
  static PonyController Pony(Transform parent, int index, PonyTouchController touch, PocketPonySpecialAbilityController specials)
  {
    float x = (index - 1) * 220f;
    PonyController pony = Node(parent, "Pony" + index, x, -250).AddComponent<PonyController>();
    Transform p = pony.transform;
    PonyHealthCounter counter = Node(p, "Counter").AddComponent<PonyHealthCounter>().Set("m_Counter", Node(p, "CounterText").AddComponent<TextMeshPro>());
    UIButton select = Node(p, "Select").AddComponent<UIButton>();
    // The select button's 100 by 100 box sits on layer 5, Unity's built-in UI layer.
    Box(select.gameObject, 100, 100, UI_LAYER);
    SpecialButton special = Node(p, "Special").AddComponent<SpecialButton>().Set("m_IconAnchor", Node(p, "Icon").transform);
    Node(special.transform, "Fill").AddComponent<SpecialButtonFillEffect>();
    // Each pony's special button is also listed on the shared special controller, so the
    // controller ends up with three.
    specials.AddTo("m_SpecialButtons", special);
    InGameReviveButton revive = Node(p, "Revive").AddComponent<InGameReviveButton>();
    revive.Set("m_Button", revive.gameObject.AddComponent<UIButton>());
    // The far aiming anchor sits 2250 above the pony and the attack point 50 above it, and the VFX
    // controller shares the health counter made above.
    return pony.Set("m_PositionIndex", index).Set("m_VisualsAnchor", Node(p, "VisualsAnchor").transform).Set("m_PonyBase", Sprite(p, "Base"))
      .Set("m_HealthBarAnchor", Node(p, "HealthBarAnchor").transform).Set("m_HealthCounter", counter).Set("m_SelectionButton", select)
      .Set("m_TouchController", touch).Set("m_AimingGuide", Node(p, "Aim").AddComponent<AimingGuide>())
      .Set("m_MinAimingAnchor", Node(p, "MinAim", 0, 100).transform).Set("m_MaxAimingAnchor", Node(p, "MaxAim", 0, 2250).transform)
      .Set("m_TimeBetweenProjectiles", 0.1f).Set("m_VFXController", Node(p, "VFX").AddComponent<PonyVFXController>().Set("m_HealthCounter", counter))
      .Set("m_AttackTransform", Node(p, "AttackFrom", 0, 50).transform).Set("m_SpecialAbilityActionShot", Node(p, "ActionShot").AddComponent<ActionShot>())
      .Set("m_PonyAnchor", Node(p, "PonyAnchor").transform).Set("m_SpecialButton", special).Set("m_ReviveButton", revive)
      .Set("m_ShootingSFXs", new[] { SFX }).Set("m_ProjectileDamageSFXs", new[] { SFX }).Set("m_MeeleeDamageSFXs", new[] { SFX });
  }

  /// <summary>The level's pieces and the pickups a chest can hold, each a 100-unit box named after its id.</summary>
  static IEnumerable<GameObject> Pieces(Transform templates)
  {
    // Parasprite's Attack goes in its front-line action field and Shooter's goes in its action
    // list; both get the switched-off effects.
    Enemy parasprite = Piece<Enemy>(templates, "Parasprite", 100);
    parasprite.Set("m_FrontLineAction", parasprite.gameObject.AddComponent<Attack>());
    Effects(parasprite.transform);
    yield return parasprite.gameObject;
    Enemy shooter = Piece<Enemy>(templates, "Shooter", 100);
    shooter.AddTo("m_Actions", shooter.gameObject.AddComponent<Attack>());
    Effects(shooter.transform);
    yield return shooter.gameObject;
    yield return Piece<Wall>(templates, "WallBrown", 100).gameObject;
    yield return Piece<Wall>(templates, "WallSilver", 100).gameObject;
    RewardWall rewardWall = Piece<RewardWall>(templates, "WallBits", 100);
    rewardWall.Set("m_FullSprite", Sprite(rewardWall.transform, "Full").MeshRenderer).Set("m_EmptySprite", Sprite(rewardWall.transform, "Empty").MeshRenderer)
      .Set("m_CounterCollectionEffect", Node(rewardWall.transform, "Counter").AddComponent<CounterCollectionEffect>());
    yield return rewardWall.gameObject;
    yield return Piece<Bomb>(templates, "BombFourWay", 100).gameObject;

    // The chest's closed clip lasts 1 and its opening clip lasts 0.5, with the end event at 0.5 so
    // it fires as the opening finishes.
    TreasureChest chest = Piece<TreasureChest>(templates, "TreasureChest", 100);
    GameObject animation = Node(chest.transform, "Chest");
    AnimationClip open = new AnimationClip { name = "Chest_Animation", length = 0.5f };
    open.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = 0.5f });
    animation.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Chest", new AnimationClip { name = "Chest_Closed", length = 1f }, open);
    animation.AddComponent<PelviMex>();
    Node(animation.transform, "ItemAnchor_child");
    yield return chest.gameObject;

    // Pickups use a 60-unit box, smaller than the 100 used for board pieces.
    yield return Piece<Pickup>(templates, "Bits", 60).gameObject;
    yield return Piece<XPOrb>(templates, "XPOrb", 60).gameObject;
    yield return Piece<Gems>(templates, "Gems", 60).gameObject;
    yield return Piece<Boost>(templates, "Boost", 60).gameObject;
    yield return Piece<MysteryBox>(templates, "MysteryBox", 60).gameObject;
  }

  /// <summary>The effects the board's events switch on a piece, each waiting switched off.</summary>
  static void Effects(Transform piece)
  {
    Node(piece, "Shake").AddComponent<ShakeEffect>().gameObject.SetActive(false);
    Node(piece, "Poison").AddComponent<PoisonEffect>().gameObject.SetActive(false);
    Node(piece, "Stun").AddComponent<StunEffect>().gameObject.SetActive(false);
    Node(piece, "Selected").AddComponent<SelectedEffect>().gameObject.SetActive(false);
  }

  static T Piece<T>(Transform templates, string id, float size) where T : Component
  {
    GameObject piece = Node(templates, id);
    // The collider is added before T; under the inactive templates, neither component wakes here.
    Box(piece, size, size);
    return piece.AddComponent<T>();
  }
}
