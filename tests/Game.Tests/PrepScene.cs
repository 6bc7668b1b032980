/*
 * Builds the challenge prep scene's object tree and private references in code, so tests can drive
 * ChallengePrepView without the scene asset. Child, Asleep, Item and Scroller are small factories
 * that create and position objects. Build uses them and sets serialized fields by name through
 * Set, AddTo and Get. Each finished part is passed to Wiring.Fill after its named fields are set,
 * and the view itself is filled last, once every field it reads has been assigned.
 */
using System;
using PocketPonies.ChallengePrep;
using PocketPonies.ChallengePrep.FTUX;
using PocketPonies.ChallengePrep.VoiceOvers;
using TelraTia.CyteTec;
using TMPro;
using UnityEngine;

/// <summary>
/// The challenge prep scene as its file lays it out: the pony shelf (shelf, pony entry and display pony templates,
/// 300 apart, all shown) with its touch area, the boost shelf (health, power and projectile bottles with their counters,
/// banners and touchables), the three team slots at y -400 (x -300, 0, 300) each with its pony and boost slots, the panel moved
/// in 0.1 s, the next button, the boost tutorial, the slot's pony offer, a backdrop for the first hallway and the map, and
/// the prep's voice-overs.
/// </summary>
static class PrepScene
{
  /// <summary>
  /// Slot i is placed at x = (i - 1) * SLOT_X, so indices 0, 1 and 2 give -300, 0 and 300.
  /// </summary>
  public const float SLOT_Y = -400f, SLOT_X = 300f;
  /// <summary>
  /// This order fixes both the boost shelf order and the index of each boost's effects in every
  /// boost slot.
  /// </summary>
  public static readonly string[] BOOSTS = { "HP", "POWER", "PROJECTILE" };

  /// <summary>
  /// Positions are local, because SetParent keeps the local pose when worldPositionStays is false.
  /// A GameObject always has a Transform, so asking for Transform returns the existing one instead
  /// of adding another. The double cast through Component is what lets the generic T be converted.
  /// </summary>
  static T Child<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    go.transform.localPosition = new Vector3(x, y, 0);
    return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
  }

  /// <summary>
  /// Adds a square collider whose side is size, on the part's own object.
  /// </summary>
  static BoxCollider2D Box(Component part, float size)
  {
    BoxCollider2D box = part.gameObject.AddComponent<BoxCollider2D>();
    box.size = new Vector2(size, size);
    return box;
  }

  /// <summary>A part woken only once its fields are set, as a scene wakes it.</summary>
  static T Asleep<T>(Transform parent, string name, float x, float y, Action<T> wire) where T : Component
  {
    GameObject go = new GameObject(name);
    go.SetActive(false);
    go.transform.SetParent(parent, false);
    go.transform.localPosition = new Vector3(x, y, 0);
    T part = go.AddComponent<T>();
    // wire runs while the object is inactive; if it throws, the object stays inactive and the
    // exception propagates.
    wire(part);
    go.SetActive(true);
    return part;
  }

  /// <summary>
  /// width sets the entry's square collider, and the entry's own object is the part shown.
  /// </summary>
  static ScrollDataItem Item<T>(Transform parent, string name, float width) where T : ScrollDataItem
  {
    T item = Child<T>(parent, name);
    item.m_ItemCollider = Box(item, width);
    item.m_ToBeDisplayed = item.gameObject;
    return item;
  }

  static ChallengePrepScrollItemController Scroller(Transform t, string name)
  {
    ChallengePrepScrollItemController scroller = Child<ChallengePrepScrollItemController>(t, name);
    // Items are laid out 300 apart, the same width as the pony entry's collider, with 40 shown on
    // each side.
    return scroller.Set("m_ItemContainersParent", Child<Transform>(scroller.transform, "Items")).Set("m_ItemSpacing", 300f).Set("m_ItemsShownEachSide", 40);
  }

  public static void Build(ChallengePrepView view)
  {
    // Templates is switched off at once, so the pony entry and display pony placed under it are
    // never active in the hierarchy.
    Transform t = view.transform, templates = Child<Transform>(t, "Templates");
    templates.gameObject.SetActive(false);
    ChallengePrepPonies ponies = view.gameObject.AddComponent<ChallengePrepPonies>();

    // The pony shelf (the shelf template is active in the scene: the builders size the shelves by its collider's bounds)
    ScrollDataItem shelf = Item<ScrollDataItem>(t, "Shelf", 100);
    shelf.ItemId = "SHELF";
    PonyShelfBuilder ponyShelf = Child<PonyShelfBuilder>(t, "PonyShelf");
    ScrollDataItem ponyItem = Item<CPScrollDataItemPony>(templates, "PonyItem", 300);
    Child<PonyShelfVisualsController>(ponyItem.transform, "Visuals").Set("m_ShelfBuilder", ponyShelf);
    DisplayPonyPrep display = ScreensScene.Pony<DisplayPonyPrep>(templates);
    Box(Child<PocketPonyCPTouchableComponent>(display.transform, "Touch"), 200);
    display.Set("m_LevelUpButton", ScreensScene.CostButton<BitLevelUpButton>(display.transform, "LevelUp"))
      .Set("m_ReviveButton", ScreensScene.ReviveButton(display.transform));
    Wiring.Fill(display);
    display.AddTo("m_ObjectsToHide", ((Component)display.Get("m_PonySprite")).gameObject); // the pony asset, hidden while its clone is out
    // The display keeps no power level-up or purchase button. Each button's object is destroyed
    // immediately and its field is set to a real null, not left holding a destroyed object.
    foreach (string button in new[] { "m_PowerLevelUpButton", "m_PurchaseButton" })
    {
      UnityEngine.Object.DestroyImmediate(((Component)display.Get(button)).gameObject);
      display.Set(button, null);
    }
    ChallengePrepScrollItemController ponyScroller = Scroller(t, "PonyScroller");
    ponyShelf.Set("m_ScrollData", Child<ScrollData>(t, "PonyData")).Set("m_ShelfPrefab", shelf).Set("m_PonyScrollItemPrefab", ponyItem).Set("m_DisplayPonyPrefab", display);
    // The touch area sits 300 above the view's origin. A 1000-wide square collider catches the
    // drags that it passes to the pony scroller.
    ScrollTouchController touchArea = Child<ScrollTouchController>(t, "PonyTouchArea", 0, 300).Set("m_ItemController", ponyScroller);
    Box(touchArea, 1000);
    ChallengePrepSelectedPonies selectedPonies = Child<ChallengePrepSelectedPonies>(t, "SelectedPonies");

    // The boost shelf
    BoostShelfBuilder boostShelf = Child<BoostShelfBuilder>(t, "BoostShelf").Set("m_ScrollData", Child<ScrollData>(t, "BoostData")).Set("m_ShelfPrefab", shelf);
    ChallengePrepSelectedBoosts selectedBoosts = Child<ChallengePrepSelectedBoosts>(t, "SelectedBoosts");
    foreach (string boost in BOOSTS)
    {
      // Each boost entry is built asleep, so none of its components wake until the whole bottle is
      // wired.
      ScrollDataItem item = Asleep<CPScrollDataItemBoost>(t, boost, 0, 0, bottle =>
      {
        bottle.m_ItemCollider = Box(bottle, 300);
        Transform touch = Child<Transform>(bottle.transform, "Touch");
        // The bottle's controller has two states named from the key, for example "HP_Idle" and
        // "HP_Empty".
        Child<Animator>(touch, "Bottle").runtimeAnimatorController = new RuntimeAnimatorController(boost,
          new AnimationClip { name = boost + "_Idle", length = 1f }, new AnimationClip { name = boost + "_Empty", length = 1f });
        // Bottle is still inactive inside the sleeping entry. The PelviMex added next therefore
        // wakes only when Asleep activates the entry, after Root and the controller are in place.
        Child<Transform>(touch.GetChild(0), "Root");
        touch.GetChild(0).gameObject.AddComponent<PelviMex>();
        CPSaddlebagBoost saddlebag = bottle.gameObject.AddComponent<CPSaddlebagBoost>().Set("m_Key", boost).Set("m_BottleAnchor", touch)
          .Set("m_Counter", Child<TextMeshPro>(bottle.transform, "Counter")).Set("m_SelectedBoosts", selectedBoosts);
        Wiring.Fill(saddlebag);
        TimelineAnimationStarter equip = Child<TimelineAnimationStarter>(touch, "Equip");
        // The glow gets a material on the "Sprites/Default" shader; Shader.Find returns null if
        // that shader is not available.
        Child<AlriLix>(equip.transform, "Glow").MeshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        Wiring.Fill(equip);
        BoostCPTouchableComponent touchable = touch.gameObject.AddComponent<BoostCPTouchableComponent>().Set("m_SaddlebagBoost", saddlebag).Set("m_BoostEquipAnimation", equip);
        Wiring.Fill(touchable);
        Box(touchable, 200);
      });
      // Shelves are appended in BOOSTS order.
      boostShelf.AddTo("m_OrderedBoostsShelves", item);
    }
    ponies.Set("m_PonyShelfBuilder", ponyShelf).Set("m_PonyItemController", ponyScroller).Set("m_ChallengePrepSelectedPonies", selectedPonies)
      .Set("m_BoostShelfBuilder", boostShelf).Set("m_BoostItemController", Scroller(t, "BoostScroller")).Set("m_ChallengePrepSelectedBoosts", selectedBoosts);

    // The team slots and their boost slots
    PocketPoniesSlotObserver ponySlots = Child<PocketPoniesSlotObserver>(t, "PonySlots").Set("m_SelectedPonies", selectedPonies);
    BoostSlotObserver boostSlots = Child<BoostSlotObserver>(t, "BoostSlots").Set("m_SelectedBoosts", selectedBoosts).Set("m_PoniesSlotObserver", ponySlots);
    // BoostEffects is a private nested type, reached by reflection. If it is not found,
    // GetNestedType returns null and Array.CreateInstance throws.
    Type effects = typeof(ChallengePrepBoostSlot).GetNestedType("BoostEffects", System.Reflection.BindingFlags.NonPublic);
    for (int i = 0; i < 3; i++)
    {
      Transform anchor = Child<Transform>(ponySlots.transform, "Slot" + i, (i - 1) * SLOT_X, SLOT_Y);
      PocketPonySlot slot = Child<PocketPonySlot>(anchor, "Pony");
      Wiring.Fill(slot.Set("m_ItemTransform", slot.transform));
      ponySlots.AddTo("m_Slots", slot);
      // Each slot gets its own effects array, one entry per boost, with entry b typed by
      // BOOSTS[b].
      Array vfx = Array.CreateInstance(effects, BOOSTS.Length);
      for (int b = 0; b < BOOSTS.Length; b++) vfx.SetValue(Wiring.Make(typeof(ChallengePrepBoostSlot), "BoostEffects", "m_BoostType", BOOSTS[b]), b);
      // The boost slot sleeps until its pony slot, effects and item transform are set.
      boostSlots.AddTo("m_Slots", Asleep<ChallengePrepBoostSlot>(anchor, "Boost", 0, 0, boostSlot =>
      {
        boostSlot.Set("m_PonySlot", slot).Set("m_BoostEffects", vfx).Set("m_ItemTransform", boostSlot.transform);
        Wiring.Fill(boostSlot);
      }));
    }

    LocationBasedAssetSwapper backdrop = Child<LocationBasedAssetSwapper>(t, "Backdrop");
    // The backdrop's children are named after the location ids HALLWAY_1 and MAP.
    Child<Transform>(backdrop.transform, "HALLWAY_1");
    Child<Transform>(backdrop.transform, "MAP");
    ChallengePrepTransition panel = Child<ChallengePrepTransition>(t, "Panel").Set("m_Duration", 0.1f);
    // The offer is wired asleep: its pony's name gets a TextMesh child as its shadow. It is then
    // switched off again so it starts hidden.
    UpsellPonyChallengePrepPopup offer = Asleep<UpsellPonyChallengePrepPopup>(t, "SlotUpsell", 0, 0, popup =>
    {
      Wiring.Fill(popup.Set("m_Pony", ScreensScene.Pony<DisplayPony>(popup.transform)));
      MultiShadowTextOutline name = (MultiShadowTextOutline)popup.Get("m_PonyName");
      name.ShadowComponents.Add(new MultiShadowTextOutline.ShadowComponent { ShadowObject = Child<TextMesh>(name.transform, "Shadow").gameObject });
    });
    offer.gameObject.SetActive(false);
    view.Set("m_PonyUpsell", offer);
    Child<BoostSelectionPrompt>(t, "BoostTutorial");
    Child<ChallengePrepVOEventHandler>(t, "Voiceovers");
    view.Set("m_AssetSwapper", backdrop).Set("m_PoniesSlotObserver", ponySlots).Set("m_BoostSlotObserver", boostSlots).Set("m_Transitionner", panel)
      .Set("m_NextButton", Child<UIButton>(t, "Next", 0, -800)).AddTo("m_ScrollTouchControllers", touchArea);
    // The view is filled last, after every field it reads has been set.
    Wiring.Fill(view);
  }
}
