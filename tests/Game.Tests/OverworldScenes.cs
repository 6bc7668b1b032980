/*
 * Sets up scenes as they load. Wire is meant for SceneManager.sceneLoaded: by the scene's name, it
 * passes the component on the first root object to a builder. The overworld, dialog and rank card
 * builders here add child GameObjects under the view, set private fields by name with Set, call
 * Wiring.Fill and then hand the parts to the view. Parts whose start-up reads their fields are
 * added inactive and woken only once those fields are set. Map, prep, challenge, revive and payoff
 * scenes go to builders in other classes.
 */
using System.Collections.Generic;
using PocketPonies.CharacterDialog;
using PocketPonies.Overworld;
using TelraTia.CyteTec;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

/// <summary>
/// The overworld and character dialog scenes as their files lay them out. The overworld: the location (challenge and
/// door templates, entities from x 0 600 apart, the player starting at x -600), the player, the navigation icons (screen
/// edges, an icon template), the quest tray, its camera and the flow context with its FTUX and grinding states. The
/// dialog: its context with the three states, the bubbles (a template, the bubble anchor), the NPC and player pictures,
/// the mission scroller (panel templates 1000 apart, its buffers), the board and its reveal, the name plate, the tray and
/// its voice-overs. The rank card popup; and the map, prep, challenge, revive and payoff scenes of their own builders.
/// </summary>
static class OverworldScenes
{
  public static void Wire(Scene scene, LoadSceneMode mode)
  {
    // Only the first root object is used, and each name check stands alone, so a scene whose name
    // matches none is left as it loaded.
    GameObject root = scene.GetRootGameObjects()[0];
    if (scene.name == "OverworldView") Overworld(root.GetComponent<OverworldView>());
    if (scene.name == "CharacterDialogView") Dialog(root.GetComponent<CharacterDialogView>());
    if (scene.name == "MapView") MapTests.WireMap(root);
    if (scene.name == "RankUpPayoffView") RankUp(root.GetComponent<RankUpPayoffView>());
    if (scene.name == "ChallengePrepView") PrepScene.Build(root.GetComponent<PocketPonies.ChallengePrep.ChallengePrepView>());
    if (scene.name == "ChallengeBaseView") ChallengeScene.Build(root.GetComponent<PocketPonies.Challenge.ChallengeBaseView>());
    if (scene.name == "ReviveConfirmationPopupView") ScreensScene.Revive(root.GetComponent<ReviveConfirmationPopupView>());
    if (scene.name == "PayoffView") ScreensScene.Payoff(root.GetComponent<PocketPonies.Challenge.Payoff.PayoffView>());
  }

  /// <summary>The rank card (its rank number and prefix, progress bar) and the button closing it.</summary>
  static void RankUp(RankUpPayoffView view)
  {
    AvatarProgressionCard card = Child<AvatarProgressionCard>(view.transform, "Card");
    Transform rank = Child<Transform>(card.transform, "Rank");
    // The rank anchor, prefix and number are set by hand before the card's Fill, and the card is
    // set on the view before the view's Fill.
    card.Set("m_RankAnchor", rank).Set("m_RankPrefix", Child<LocalizedText>(rank, "Prefix")).Set("m_RankNumber", Child<TMPro.TextMeshPro>(rank, "Number"));
    Wiring.Fill(card);
    view.Set("m_Card", card);
    Wiring.Fill(view);
  }

  static T Child<T>(Transform parent, string name, float x = 0) where T : Component
  {
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent, false);
    go.transform.localPosition = new Vector3(x, 0, 0);
    // Every GameObject already has a Transform, so asking for a Transform returns it instead of
    // adding one; x moves the child only along its parent's x axis.
    return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
  }

  /// <summary>A part woken only once its fields are set, as a scene wakes it.</summary>
  static T Asleep<T>(Transform parent, string name, System.Action<T> wire) where T : Component
  {
    GameObject go = new GameObject(name);
    // AddComponent on an inactive object holds back Awake and OnEnable until SetActive(true), so
    // they run after wire has set the fields.
    go.SetActive(false);
    go.transform.SetParent(parent, false);
    T part = go.AddComponent<T>();
    wire(part);
    go.SetActive(true);
    return part;
  }

  static Transform Templates(Transform parent)
  {
    Transform templates = Child<Transform>(parent, "Templates");
    // Parts made under this inactive object are inactive in the hierarchy, so as templates they do
    // not wake.
    templates.gameObject.SetActive(false);
    return templates;
  }

  static T Filled<T>(Transform parent, string name, int depth = 3) where T : MonoBehaviour
  {
    T part = Child<T>(parent, name);
    Wiring.Fill(part, depth);
    return part;
  }

  /// <summary>A state of a context, its ids set before it wakes.</summary>
  static T State<T>(Transform context, string idField, string id, string nextField, string next) where T : State
  {
    GameObject go = new GameObject(id);
    go.SetActive(false);
    go.transform.SetParent(context, false);
    // The state is created inactive like Asleep, so its id and next id are already set when it
    // wakes; a null next id means the state has no follow-on state.
    T state = go.AddComponent<T>().Set(idField, id).Set(nextField, next);
    go.SetActive(true);
    return state;
  }

  static QuestItemUI Tray(Transform parent)
  {
    // Each call makes its own inactive Templates object to hold the tray's QuestAsset template.
    QuestItemUI tray = Child<QuestItemUI>(parent, "Tray").Set("m_QuestAssetBase", Filled<QuestAsset>(Templates(parent), "QuestAsset"));
    Wiring.Fill(tray);
    return tray;
  }

  public static void Overworld(OverworldView view)
  {
    Transform t = view.transform, templates = Templates(t);
    PlayableCharacterController player = Child<PlayableCharacterController>(t, "Player");
    // The list order here, challenge then door then Discord, is the order the location receives
    // its entity templates.
    Location location = Child<Location>(t, "Location").Set("m_EntityTemplates", new List<EntityBase>
    {
      Filled<ChallengeEntity>(templates, "Challenge"), Filled<DoorEntity>(templates, "Door"), Filled<DiscordEntity>(templates, "DiscordChallenge")
    });
    // The player start is read back only after this Fill and then placed at x -600.
    Wiring.Fill(location, 4);
    ((Transform)location.Get("m_PlayerStart")).localPosition = new Vector3(-600, 0, 0);

    NavigationHintIconController icons = Child<NavigationHintIconController>(t, "NavigationIcons")
      .Set("m_HintIconPrefab", Filled<HintIcon>(templates, "HintIcon"));
    Wiring.Fill(icons);
    ((Transform)icons.Get("m_LeftEdgeAnchor")).localPosition = new Vector3(-1000, 0, 0);
    ((Transform)icons.Get("m_RightEdgeAnchor")).localPosition = new Vector3(1000, 0, 0);

    OverworldFlowContext context = Child<OverworldFlowContext>(t, "Flow").Set("m_StartStateId", "FTUX");
    // The flow starts at FTUX, which leads to GRINDING_FTUX; that state has a null next id, so no
    // later state is named.
    State<OverworldFTUXState>(context.transform, "m_FlowStateId", "FTUX", "m_NextFlowStateId", "GRINDING_FTUX");
    State<OverworldGrindingFTUXState>(context.transform, "m_FlowStateId", "GRINDING_FTUX", "m_NextFlowStateId", null)
      .Set("m_GrindingFTUXController", Child<GrindingFTUXController>(t, "GrindingFTUX"));
    view.Set("m_Location", location).Set("m_Player", player).Set("m_QuestUI", Tray(t)).Set("m_OverworldFlowContext", context)
      .Set("m_CameraController", Child<OverworldCameraController>(t, "Camera").Set("m_Target", player.transform));
    Wiring.Fill(view);
  }

  public static void Dialog(CharacterDialogView view)
  {
    Transform t = view.transform, templates = Templates(t);
    Child<CharacterDialogVoiceoverEventHandler>(t, "Voiceovers");
    CharacterDialogContext context = Child<CharacterDialogContext>(t, "Context").Set("m_StartStateId", "DIALOG_STATE");
    // DIALOG_STATE leads to PANEL_SLIDE_IN_STATE. The slide-in and slide-out states both get a
    // null next state.
    State<CharacterDialogLinesState>(context.transform, "m_StateId", "DIALOG_STATE", "m_NextStateId", "PANEL_SLIDE_IN_STATE");
    State<CharacterDialogPanelSlideInState>(context.transform, "m_StateId", "PANEL_SLIDE_IN_STATE", "m_NextStateId", null);
    State<CharacterDialogPanelSlideOutState>(context.transform, "m_StateId", "PANEL_SLIDE_OUT_STATE", "m_NextStateId", null);

    DialogBubble bubble = Filled<DialogBubble>(templates, "Bubble");
    DialogBubbleController bubbles = Filled<DialogBubbleController>(t, "Bubbles").Set("m_BaseBubble", bubble);
    ((Transform)bubbles.Get("m_BubbleAnchor")).localPosition = new Vector3(0, 300, 0);

    MissionPanelScrollData missions = Child<MissionPanelScrollData>(t, "Missions");
    Transform panels = Child<Transform>(t, "Panels");
    foreach (string panel in new[] { "m_MissionItem", "m_MasterItem", "m_DiscordItem" })
      missions.Set(panel, Filled<MissionPanelScrollDataItem>(panels, panel));
    foreach (string buffer in new[] { "m_StartBuffer", "m_EndBuffer", "m_ShortStartBuffer", "m_ShortEndBuffer" })
      missions.Set(buffer, Child<ScrollDataItem>(t, buffer));
    // The scroller is set to show 5 items on each side of the selected one.
    ScrollItemController scroller = Child<ScrollItemController>(t, "Scroller").Set("m_ScrollData", missions).Set("m_ItemsShownEachSide", 5);
    Wiring.Fill(scroller);

    // The reveal is built inactive so that it wakes with its timeline starter and ratio already
    // set.
    GameBoardReveal reveal = Asleep<GameBoardReveal>(t, "BoardReveal", part =>
    {
      TimelineAnimationStarter timeline = Filled<TimelineAnimationStarter>(part.transform, "Timeline");
      ((PlayableDirector)timeline.Get("m_Director")).playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
      ((PlayableDirector)timeline.Get("m_Director")).playableAsset.duration = 1;
      part.Set("m_TimelineStarter", timeline).Set("m_ShowNextBubbleRatio", 0.5f);
      Wiring.Fill(part);
    });
    QuestItemUI tray = Tray(t);
    // The payoff and the context get the same tray instance.
    QuestItemPayoff payoff = Asleep<QuestItemPayoff>(t, "QuestItemPayoff", part => { part.Set("m_QuestUI", tray); Wiring.Fill(part); });

    context.Set("m_BubbleController", bubbles).Set("m_MissionScrollData", missions).Set("m_MissionItemController", scroller)
      .Set("m_BoardReveal", reveal).Set("m_QuestUI", tray).Set("m_QuestItemPayoff", payoff);
    Wiring.Fill(context);
    // Inactive renderers are included. Any renderer without a shared material gets its own new
    // Sprites/Default material.
    foreach (Renderer part in t.GetComponentsInChildren<Renderer>(true))
      if (part.sharedMaterial == null) part.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    // Unlike the overworld builder, the dialog view gets only its context and no Fill.
    view.Set("m_DialogContext", context);
  }
}
