using System.Collections.Generic;
using PocketPonies.PonyStatsPage;
using PocketPonies.QuestSystem;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the player data screens as their files lay them out: the quest list with its panel template and
/// sliding anchors, the event quests screen with its panel template, the quest item popup with its tray.
/// </summary>
static class PlayerDataScenes
{
  public static void Wire(Scene scene, LoadSceneMode mode)
  {
    GameObject root = scene.GetRootGameObjects()[0];
    switch (scene.name)
    {
      case "QuestsView": Quests(root.GetComponent<QuestsView>()); break;
      case "PonyStatsView": PonyStats(root.GetComponent<PonyStatsView>()); break;
      case "ProgressionCardPopupView": RankCard(root.GetComponent<ProgressionCardPopupView>()); break;
      case "QuestItemPopupView": QuestItemPopup(root.GetComponent<QuestItemPopupView>()); break;
      case "EventQuestsScreenView": EventQuests(root.GetComponent<EventQuestsScreenView>()); break;
      case "LevelUpConfirmationView": LevelUpConfirmation(root.GetComponent<LevelUpConfirmationView>()); break;
    }
  }

  static T Child<T>(Transform parent, string name) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
  }

  /// <summary>An outlined text: its text, the quad showing the outline and the camera drawing it.</summary>
  public static T Outline<T>(Transform parent, string name) where T : TextOutline
  {
    GameObject text = new GameObject(name);
    text.transform.SetParent(parent, false);
    text.SetActive(false);
    text.AddComponent<TextMesh>();
    MeshRenderer quad = Child<MeshRenderer>(text.transform, "Outline");
    quad.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
    quad.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
    T outline = text.AddComponent<T>().Set("m_OutlineRenderer", quad).Set("m_OutlineCamera", Child<Camera>(text.transform, "Camera"));
    text.SetActive(true);
    return outline;
  }

  /// <summary>A template under an inactive holder, its parts filled, as a scene keeps a prefab.</summary>
  static T Template<T>(Transform parent) where T : MonoBehaviour
  {
    Transform templates = Child<Transform>(parent, "Templates");
    templates.gameObject.SetActive(false);
    T template = Child<T>(templates, typeof(T).Name);
    Wiring.Fill(template);
    return template;
  }

  static void Quests(QuestsView view)
  {
    view.Set("m_QuestPanelPrefab", Template<QuestPanel>(view.transform));
    Wiring.Fill(view);
    for (int i = 0; i < 3; i++) view.AddTo("m_SlidingAnchors", Child<Transform>(view.transform, "Slide" + i));
  }

  /// <summary>A timeline of that length driving the events given.</summary>
  static TimelineAnimationStarter Timeline(TimelineAnimationStarter starter, double length, params TimelineBaseEvent[] events)
  {
    PlayableDirector director = (PlayableDirector)starter.Get("m_Director");
    director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
    director.playableAsset.duration = length;
    foreach (TimelineBaseEvent timelineEvent in events) starter.AddTo("m_TimelineEvents", timelineEvent);
    return starter;
  }

  /// <summary>The screen with its list (a panel template, its collect button's collider, its 1 s collect timeline calling its four callbacks) and voice-overs.</summary>
  static void EventQuests(EventQuestsScreenView view)
  {
    EventQuestsPanel panel = Template<EventQuestsPanel>(view.transform);
    panel.CollectButton.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200f, 100f);
    Timeline(panel.Director, 1, (TimelineBaseEvent)panel.Get("m_SetColorCallback"), (TimelineBaseEvent)panel.Get("m_GiveCurrencyCallback"),
      (TimelineBaseEvent)panel.Get("m_PauseTimelineCallback"), (TimelineBaseEvent)panel.Get("m_ProgressBarCallback"));
    EventQuestsItemManager list = Child<EventQuestsItemManager>(view.transform, "List").Set("m_PanelPrefab", panel);
    Wiring.Fill(list);
    view.Set("m_ItemManager", list).Set("m_TimeText", Outline<MultiShadowTextOutline>(view.transform, "Time"));
    Wiring.Fill(view);
    Child<EventQuestsVOEventHandler>(view.transform, "Voiceovers");
  }

  /// <summary>The popup: its 1 s timeline, the item's text and the quest item tray (its item template).</summary>
  static void QuestItemPopup(QuestItemPopupView view)
  {
    QuestItemUI tray = Child<QuestItemUI>(view.transform, "Tray").Set("m_QuestAssetBase", Template<QuestAsset>(view.transform));
    Wiring.Fill(tray);
    PlayableDirector timeline = Child<PlayableDirector>(view.transform, "Timeline");
    timeline.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
    timeline.playableAsset.duration = 1;
    view.Set("m_QuestUI", tray).Set("m_Timeline", timeline).Set("m_ItemText", Outline<TextOutline>(view.transform, "Text"));
    Wiring.Fill(view);
  }

  /// <summary>A state of a context, with its id set before it wakes.</summary>
  static T State<T>(Transform context, string idField, string id) where T : State
  {
    GameObject go = new GameObject(id);
    go.SetActive(false);
    go.transform.SetParent(context, false);
    T state = go.AddComponent<T>();
    state.Set(idField, id);
    go.SetActive(true);
    return state;
  }

  /// <summary>A pony's stat page: the pony, its health bar, its power level button and cost, its special's description.</summary>
  static StatPage StatPageTemplate(Transform parent)
  {
    Transform templates = Child<Transform>(parent, "Templates");
    templates.gameObject.SetActive(false);
    StatPage page = ScreensScene.Pony<StatPage>(templates);
    StatBar health = Child<StatBar>(Child<Stats>(page.transform, "Stats").transform, "Health");
    Wiring.Fill(health);
    Stats stats = health.GetComponentInParent<Stats>();
    stats.AddTo("m_StatDisplays", Wiring.Make(typeof(Stats), "StatDisplay", "Stat", ePocketPonyStats.QUALITY_HP, "Bar", health, "UnlockLevel", 1));
    PowerLevelController power = Child<PowerLevelController>(page.transform, "PowerLevel");
    power.AddTo("m_PowerLevelButtons", Child<UIButton>(power.transform, "Button"));
    power.GetComponentInChildren<UIButton>(true).gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200f, 100f);
    Wiring.Fill(power);
    GameObject special = Child<Transform>(page.transform, "Special").gameObject;
    object description = Wiring.Make(typeof(StatPage), "sSpecialAttackDesc", "Background", Child<AlriLix>(special.transform, "Background"),
      "SpecialAbilityNameLabel", Child<LocalizedText>(special.transform, "Name"), "SpecialAbilityDesciption", Child<LocalizedText>(special.transform, "Description"),
      "SpecialAbilityDesciption2", Child<LocalizedText>(special.transform, "Effective"), "DoubleXPDescription", Child<LocalizedText>(special.transform, "DoubleXP"),
      "DoubleXPDescriptionBulletPoint", special, "DoubleXpDescPulse", Child<Pulse>(special.transform, "Pulse"),
      "DescriptionAlignToRenderers", new List<AlignToRenderer>(), "SpecialAbilityIcon", Child<AlriLix>(special.transform, "Icon"));
    page.Set("m_PonyStatBars", stats).Set("m_PowerLevelController", power).Set("m_SpecialAttackIpadDesc", description);
    Wiring.Fill(page);
    foreach (string button in new[] { "m_LevelUpButton", "m_ReviveButton", "m_PowerLevelUpButton", "m_PurchaseButton", "m_ThemeButton" })
    {
      Object.DestroyImmediate(((Component)page.Get(button)).gameObject);
      page.Set(button, null);
    }
    return page;
  }

  /// <summary>The stats screen: its scroller (an entry template showing a pony's page, the page template), the scroller's
  /// item manager telling the view, and the tutorial with its intro, power level and end steps.</summary>
  static void PonyStats(PonyStatsView view)
  {
    ScrollDataItem item = Template<ScrollDataItem>(view.transform);
    Child<PonyStatVisualsController>(item.m_ToBeDisplayed.transform, "Visuals");
    StatPageScrollItemController scroller = Child<StatPageScrollItemController>(view.transform, "Scroller").Set("m_ScrollDataItemPrefab", item)
      .Set("m_StatPagePrefab", StatPageTemplate(view.transform)).Set("m_ScrollData", Child<ScrollData>(view.transform, "Data"))
      .Set("m_ItemContainersParent", Child<Transform>(view.transform, "Containers"));
    StatPageItemManager items = Child<StatPageItemManager>(view.transform, "Items");
    scroller.RegisterObserver(items);
    items.RegisterObserver(view);
    StatPageFTUXContext tutorial = Child<StatPageFTUXContext>(view.transform, "Tutorial");
    State<StatPageFTUXIntroState>(tutorial.transform, "m_StatPageFTUXStateId", eStatPageFTUXStateId.INTRO_STATE);
    State<StatPageFTUXPowerLevelState>(tutorial.transform, "m_StatPageFTUXStateId", eStatPageFTUXStateId.POWER_LEVEL_STATE).Set("m_ScrollItemController", scroller);
    State<StatPageFTUXEndState>(tutorial.transform, "m_StatPageFTUXStateId", eStatPageFTUXStateId.END_STATE);
    view.Set("m_ScrollItemController", scroller).Set("m_FTUXContext", tutorial);
  }
  /// <summary>The rank card popup: its boost panel, close buttons and the card (rank number and prefix, progress bar).</summary>
  static void RankCard(ProgressionCardPopupView view)
  {
    Wiring.Fill(view);
    AvatarProgressionCard card = Child<AvatarProgressionCard>(view.transform, "Card");
    Transform rank = Child<Transform>(card.transform, "Rank");
    card.Set("m_RankAnchor", rank).Set("m_RankPrefix", Child<LocalizedText>(rank, "Prefix")).Set("m_RankNumber", Child<TMPro.TextMeshPro>(rank, "Number"));
    Wiring.Fill(card);
  }

  static PocketPonyPurchaseButton Buy(Transform parent)
  {
    PocketPonyPurchaseButton buy = Child<PocketPonyPurchaseButton>(parent, "Buy");
    Wiring.Fill(buy);
    return buy;
  }

  /// <summary>A collection pony with its revive, level-up, power level-up, purchase and theme buttons.</summary>
  public static DisplayPony CollectionPony()
  {
    DisplayPony pony = ScreensScene.Pony<DisplayPony>(new GameObject("Collection").transform);
    Transform t = pony.transform;
    return pony.Set("m_ReviveButton", ScreensScene.ReviveButton(t)).Set("m_LevelUpButton", ScreensScene.CostButton<BitLevelUpButton>(t, "LevelUp"))
      .Set("m_PowerLevelUpButton", ScreensScene.CostButton<PowerLevelUpButton>(t, "PowerLevelUp"))
      .Set("m_PurchaseButton", Buy(t)).Set("m_ThemeButton", Child<UIButton>(t, "Theme"));
  }

  /// <summary>The level-up confirmation with its level-up sequence.</summary>
  static void LevelUpConfirmation(LevelUpConfirmationView view)
  {
    LevelUpSequenceContext sequence = LevelUpSequence(AudioClip.Create("LevelUpJingle", 100, 1, 100, false));
    sequence.transform.SetParent(view.transform, false);
    view.Set("m_LevelUpSequence", sequence);
  }

  /// <summary>The level-up sequence: its context (level number, badge bounce and shake), the white-out step (its title, star
  /// bounce, bursts, jingle and a white layer) and the bars step after it; woken once all is set, as a scene is.</summary>
  public static LevelUpSequenceContext LevelUpSequence(AudioClip jingle)
  {
    GameObject root = new GameObject("LevelUp");
    root.SetActive(false);
    LevelUpSequenceContext context = root.AddComponent<LevelUpSequenceContext>();
    Wiring.Fill(context);
    LevelUpSequenceWhiteOutState whiteOut = State<LevelUpSequenceWhiteOutState>(root.transform, "m_LevelUpSequenceStateId", eLevelUpSequenceStateId.WHITE_OUT_STATE);
    Wiring.Fill(whiteOut);
    MeshRenderer white = Child<MeshRenderer>(root.transform, "White");
    white.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    whiteOut.Set("m_UpdateTextOnSwap", true).Set("m_LevelUpJingle", jingle).AddTo("m_ScreenshotLayers", white);
    State<LevelUpSequenceState>(root.transform, "m_LevelUpSequenceStateId", eLevelUpSequenceStateId.UPDATE_BARS_STATE);
    root.SetActive(true);
    return context;
  }
}
