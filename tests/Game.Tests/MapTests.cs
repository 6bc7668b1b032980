/*
 * Starts the game's XML/Flow on the main menu, the map and the detected-progression popup. It
 * checks character choice, popups over the menu, the map's arrival states, location reveals, the
 * challenge-icon voice line, map camera scrolling and the saved-progress prompt. Scenes load as
 * bare views, so the sceneLoaded hook Wire builds each view's children and sets its private
 * fields. The constructor also registers for game events whose handlers record into m_Heard, and
 * Dispose must undo both and clear the progression singletons so the next test starts clean.
 */
using System.Collections.Generic;
using PocketPonies.Discord;
using PocketPonies.Overworld;
using TelraTia.GUIControl;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The first screens: the main menu's character select and the map's arrival states and camera.</summary>
public class MapTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }
  static string Top { get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; } }

  /// <summary>
  /// Events heard, in order: OPENED when the character select opens, then the first argument of
  /// each character selection.
  /// </summary>
  readonly List<string> m_Heard = new List<string>();

  public MapTests()
  {
    // Hooked before any test launches, so every view loaded during the test is wired.
    SceneManager.sceneLoaded += Wire;
    GameEvents.Register(GameEvent.OnCharacterSelectViewOpened, this);
    GameEvents.Register(GameEvent.OnCharacterSelected, this);
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= Wire;
    GameEvents.Unregister(GameEvent.OnCharacterSelectViewOpened, this);
    GameEvents.Unregister(GameEvent.OnCharacterSelected, this);
    // Unregistered for every test, though only the challenge-icon test registers it.
    GameEvents.Unregister(GameEvent.OnDiscordChallengeFTUXVOFinished, this);
    // Checked first so that Instance is touched only when one exists.
    if (!Singleton<AvatarProgression>.IsInstanceNull) AvatarProgression.Instance.Clear();
    if (!Singleton<DiscordEventProgression>.IsInstanceNull) DiscordEventProgression.Instance.Clear();
    base.Dispose();
  }

  void OnCharacterSelectViewOpened(object sender, object[] args) { m_Heard.Add("OPENED"); }
  void OnCharacterSelected(object sender, object[] args) { m_Heard.Add((string)args[0]); }
  /// <summary>The voice-over handler's part: it keeps the callback for the end of the line.</summary>
  void OnDiscordChallengeFTUXVOFinished(object sender, object[] args) { m_LineDone = (System.Action<VoiceoverResource>)args[0]; }
  /// <summary>
  /// Set by the handler above. Calling it ends the voice line, which lets the challenge-icon state
  /// finish.
  /// </summary>
  System.Action<VoiceoverResource> m_LineDone;

  [Fact] // F1: a new game starts on the main menu, opened; a saved game starts on the map
  public void Start_shows_the_main_menu_for_a_new_game_and_the_map_for_a_saved_one()
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    // A new game lands on the main menu. The test waits for the opened event as well as an idle
    // flow.
    Assert.True(Wiring.RunUntil(() => m_Heard.Contains("OPENED") && !Flow.IsBusy));
    Assert.IsType<MainMenuView>(Flow.CurrentView);
    Assert.Equal("MAIN_MENU", Top);

    // A saved character makes the next start a saved game, which goes to the map instead.
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    Restart();
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Assert.True(Wiring.RunUntil(() => Top == MapView.NAME && !Flow.IsBusy));
    Assert.IsType<MapView>(Flow.CurrentView);
  }

  [Fact] // F10: a character chosen by finger on the main menu walks on; Play goes to the character confirmation with it, where it becomes
  // the player's (saved: the next start opens the map)
  public void Choosing_a_character_then_play_goes_to_the_character_confirmation()
  {
    Flow.Launch("XML/Flow", "MAIN_MENU", false);
    Assert.True(Wiring.RunUntil(() => m_Heard.Contains("OPENED") && !Flow.IsBusy));
    MainMenuView menu = (MainMenuView)Flow.CurrentView;
    CharacterSelectScrollerController select = menu.GetComponentInChildren<CharacterSelectScrollerController>();
    UIButton play = (UIButton)menu.Get("m_PlayButton");

    Wiring.Tap(play);
    Frames(2);
    // Play does nothing before a character is chosen.
    Assert.Equal("MAIN_MENU", Top);

    Wiring.Tap(Object.FindObjectOfType<ChooseYourPonyToggle>());
    Assert.Equal("YONA", select.SelectedCharacter);
    // Touches are off while the chosen character walks on and come back within 120 frames. The
    // character's animation prefab is then under the anchor.
    Assert.False(TouchManager.Instance.IsHandlingTouches);
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 120));
    Assert.Equal("Yona_Animations(Clone)", ((Transform)select.Get("m_CharacterAnchor")).GetChild(0).name);

    Wiring.Tap(play);
    Assert.True(Wiring.RunUntil(() => SceneManager.GetSceneByName("OverworldView").isLoaded));
    // With a character chosen, Play goes through GO_TO_CHARACTER_CONFIRMATION to the overworld
    // scene and makes YONA the saved player, so a restart opens the map.
    Assert.Equal("GO_TO_CHARACTER_CONFIRMATION", Flow.LastUsedActionKey);
    // STOP comes in as a second character-selected event after Play.
    Assert.Equal(new[] { "OPENED", "YONA", "STOP" }, m_Heard);
    Assert.Equal("YONA", (string)AvatarProgression.Instance.PlayerId);
    Restart();
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Assert.True(Wiring.RunUntil(() => Top == MapView.NAME && !Flow.IsBusy));
  }

  [Fact] // F4, F6: the age gate and settings the flow names (no such screens among the game's files) open over the main menu as plain
  // popups that back closes, and the menu has the focus and touches back; F3: an open popup holds the touches its own buttons
  // don't take (a finger on Play, a character chosen, does nothing), and a finger on its close button closes it
  public void Age_gate_and_settings_open_over_the_main_menu_and_back_closes_them()
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Assert.True(Wiring.RunUntil(() => m_Heard.Contains("OPENED") && !Flow.IsBusy && TouchManager.Instance.IsHandlingTouches, 120));
    foreach (string popup in new[] { "AGE_GATE", "SETTINGS" })
    {
      // Each popup is opened by its action and closed by Escape, after which the menu is on top
      // and handles touches again.
      Assert.True(Flow.TriggerAction("GO_TO_" + popup));
      Assert.True(Wiring.RunUntil(() => Top == popup && !Flow.IsBusy));
      Input.Press(KeyCode.Escape);
      Assert.True(Wiring.RunUntil(() => Top == "MAIN_MENU" && !Flow.IsBusy && TouchManager.Instance.IsHandlingTouches));
    }

    // OnButtonFire chooses the character directly, and touches return once its walk-on is done.
    Object.FindObjectOfType<ChooseYourPonyToggle>().OnButtonFire();
    Assert.True(Wiring.RunUntil(() => TouchManager.Instance.IsHandlingTouches, 120));
    UIButton play = (UIButton)Flow.CurrentView.Get("m_PlayButton");
    Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
    Assert.True(Wiring.RunUntil(() => Top == "SETTINGS" && !Flow.IsBusy));
    Wiring.Tap(play);
    Frames(5);
    // The open popup holds the tap on Play, so settings stay on top and the last action is still
    // the one that opened them.
    Assert.Equal("SETTINGS", Top);
    Assert.Equal("GO_TO_SETTINGS", Flow.LastUsedActionKey);
    // Close is the button Wire adds to PopupView scenes, and it fires CLOSE.
    Wiring.Tap(Flow.CurrentView.transform.Find("Close"));
    Assert.True(Wiring.RunUntil(() => Top == "MAIN_MENU" && !Flow.IsBusy));
  }

  [Fact] // F11: the map's states run in order; a state that opens a popup ends when the map regains focus
  public void Map_runs_its_arrival_states_in_order_through_a_popup()
  {
    // With one rank of progression, launching the map stops first on the detected-progression
    // popup.
    AvatarProgression.Instance.AddToRankProgression();
    Flow.Launch("XML/Flow", MapView.NAME, false);
    MainMenuMapContext context = null;
    List<string> order = new List<string>();
    // Polled by RunUntil: finds the context once it exists, appends the current state id when it
    // differs from the last one, and returns true on the end state. A state entered and left
    // between two polls is not recorded.
    System.Func<bool> ended = () =>
    {
      context = context ?? Object.FindObjectOfType<MainMenuMapContext>();
      State state = context == null ? null : (State)context.Get("m_CurrentState");
      if (state != null && (order.Count == 0 || order[order.Count - 1] != state.StateId)) order.Add(state.StateId);
      return state is MainMenuMapEndState;
    };

    Assert.True(Wiring.RunUntil(() => Top == "DETECTED_PROGRESSION_POPUP" && !Flow.IsBusy));
    Frames(10);
    // The first state holds while its popup is open.
    Assert.False(ended());
    // Closing the popup gives the map focus back, which ends that state and lets the rest run.
    Flow.TriggerAction("CLOSE");
    Assert.True(Wiring.RunUntil(ended, 60));
    Assert.Equal(MapView.NAME, Top);
    // The expected order is the chain of next ids built in WireMap.
    Assert.Equal(new[] { "SHOW_DETECTED_PROGRESSION_STATE", "SHOW_DAILY_REWARD_STATE", "SHOW_FINAL_PAYOFF_STATE",
      "SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE", "SHOW_NEW_LOCATION_REVEAL_STATE", "SHOW_ADVERTISEMENT_STATE", "END_STATE" }, order);
  }

  [Fact] // F11: after the map tour, each unlocked location not yet revealed plays its reveal once, in map order
  public void Location_reveal_state_reveals_the_unlocked_locations_once()
  {
    // The map tour is marked done, and the saved count of unlocked locations starts at 1.
    SaveManager.Instance.IsMapFTUXComplete = true;
    SaveManager.Instance.UnlockedMapLocation = 1;
    AvatarProgression.Instance.AddToRankProgression();
    GameObject states = new GameObject("States");
    MainMenuMapContext context = states.AddComponent<MainMenuMapContext>();
    MainMenuMapShowNewLocationRevealState reveal = AddState<MainMenuMapShowNewLocationRevealState>(states, "SHOW_NEW_LOCATION_REVEAL_STATE", null);
    // Three locations with map order 0, 1 and 2, each needing that many completed levels and each
    // with its own reveal timeline.
    for (int order = 0; order < 3; order++)
    {
      GameObject location = new GameObject("Location" + order);
      reveal.AddTo("m_MapLocations", location.AddComponent<MainMenuMapLocation>().Set("m_MapOrder", order)
        .Set("m_RequiredCompletedLevels", order).Set("m_RevealTimeline", Timeline(location, "Reveal")));
    }

    context.SetCurrentState("SHOW_NEW_LOCATION_REVEAL_STATE");
    // Touches are off while the reveals play.
    Assert.False(TouchManager.Instance.IsHandlingTouches);
    Assert.True(Wiring.RunUntil(() => reveal.IsDone, 10));
    // The count moves from 1 to 2, and location 1 then refuses a second reveal.
    Assert.Equal(2, SaveManager.Instance.UnlockedMapLocation);
    Assert.False(((List<MainMenuMapLocation>)reveal.Get("m_MapLocations"))[1].TryStartReveal(null));
  }

  [Fact] // F11: during the Discord event the map circles the challenge icon while Discord says his line, once
  public void Discord_challenge_icon_state_circles_the_icon_while_discord_speaks()
  {
    // Marks the event started through its private field.
    DiscordEventProgression.Instance.Set("m_IsEventStarted", true);
    SaveManager.Instance.Hallway1FTUX = false;
    // A circle hint goes straight into the manager's pool under its type, so the state is handed
    // this one.
    var hints = (Dictionary<System.Type, List<Hint>>)HintManager.Instance.Get("m_Hints");
    hints[typeof(CircleHint)] = new List<Hint> { new GameObject("Circle").AddComponent<CircleHint>() };
    // Registered only here; Dispose unregisters it.
    GameEvents.Register(GameEvent.OnDiscordChallengeFTUXVOFinished, this);
    MapCameraScrollController camera = Map();
    GameObject states = new GameObject("States");
    MainMenuMapContext context = states.AddComponent<MainMenuMapContext>();
    // The context parameters hold the icon's position under DISCORD_CHALLENGE_ACTIVE and the
    // camera controller under MAP_CONTROLLER_KEY.
    context.Initialize(new Dictionary<string, object> { { "DISCORD_CHALLENGE_ACTIVE", Vector3.zero }, { MainMenuMapContext.MAP_CONTROLLER_KEY, camera } });
    State icon = AddState<MainMenuMapShowDiscordChallengeIconFTUXState>(states, "SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE", null);

    context.SetCurrentState("SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE");
    // The state raises the voice-line event, whose handler keeps the end callback. The icon is
    // marked seen and the panel is shown.
    Assert.True(Wiring.RunUntil(() => m_LineDone != null, 90));
    Assert.True(SaveManager.Instance.HasSeenDiscordChallengeIcon);
    Assert.True(VisualFtuxManager.Instance.GetComponentInChildren<VisualFtuxPanel>().gameObject.activeSelf);
    Frames(30);
    // The state waits on the line, so 30 frames later it is still not done.
    Assert.False(icon.IsDone);
    // Ending the line hides the panel at once, and the state then finishes.
    m_LineDone(null);
    Assert.False(VisualFtuxManager.Instance.GetComponentInChildren<VisualFtuxPanel>(true).gameObject.activeSelf);
    Assert.True(Wiring.RunUntil(() => icon.IsDone, 90));

    // Begun again, the state finds the icon already seen and is done at once.
    icon.OnBegin();
    Assert.True(icon.IsDone);
  }

  [Fact] // F12: drags move the camera against the finger inside the map's bounds; a release glides on and stops; auto-scroll ends on the clamped target
  public void Map_camera_drags_within_bounds_glides_on_and_auto_scrolls()
  {
    MapCameraScrollController camera = Map().Set("m_ScrollSpeed", 600f).Set("m_ScrollVelocityDampeningFactor", 0.01f);
    Transform view = CameraManager.Instance.MainCamera.transform;
    // The furthest the camera centre may go from zero: half the map's 3840 width less half the
    // view's width, which is aspect × 960 because the view is 1920 high. With an aspect of 1.5,
    // 1920 − 1440 = 480.
    float half = 1920f - CameraManager.Instance.MainCamera.aspect * 960f;

    camera.OnTouchBegan(Touch(0.5f));
    // A finger moving left moves the camera right, and only in x.
    camera.OnTouchMoved(Touch(0.4f));
    Assert.True(view.position.x > 0f);
    Assert.Equal(0f, view.position.y);
    Frames(1);
    camera.OnTouchMoved(Touch(0.3f));
    float released = view.position.x;
    Frames(1);
    // After the release the camera keeps moving the same way, short of the bound, and within 15
    // frames it has stopped.
    camera.OnTouchEnded(Touch(0.2f));
    Frames(10);
    float glided = view.position.x;
    Assert.True(glided > released && glided < half);
    Frames(5);
    Assert.Equal(glided, view.position.x);

    for (int swipe = 0; swipe < 2; swipe++) // the finger's width of the screen moves the map as far
    {
      camera.OnTouchBegan(Touch(0.9f));
      camera.OnTouchMoved(Touch(0.1f));
    }
    // Two full-width swipes would carry the camera past the bound, so it ends clamped at half.
    Assert.Equal(half, view.position.x, 3);

    bool arrived = false;
    // The target lies far to the left of the map, so the scroll ends clamped at −half and calls
    // back within 10 frames.
    camera.AutoScrollTo(new Vector3(-5000f, 500f, 0f), () => arrived = true);
    Assert.True(Wiring.RunUntil(() => arrived, 10));
    Assert.Equal(-half, view.position.x, 3);
  }

  [Fact] // F3, F12: with the map scrolled by a finger, a finger on the top bar's back button fires it (and leaves the map where it
  // was), and one on a popup's close closes it
  public void Fingers_reach_the_interface_over_a_scrolled_map()
  {
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Assert.True(Wiring.RunUntil(() => Top == MapView.NAME && Object.FindObjectOfType<MainMenuMapContext>().Get("m_CurrentState") is MainMenuMapEndState));
    // The drag leaves the camera at x 600, off its starting point, before the taps.
    Wiring.Drag(900, 300);
    Vector3 scrolled = CameraManager.Instance.MainCamera.transform.position;
    Assert.Equal(600f, scrolled.x, 3);

    bool fired = false;
    TopHUDController.Instance.BackButtonFiredResponse += () => fired = true;
    // The tap reaches the top bar's back button over the scrolled map and fires its response.
    Wiring.Tap((UIButton)TopHUDController.Instance.Get("m_BackButton"));
    Assert.True(fired);
    Assert.True(Flow.TriggerAction("GO_TO_SETTINGS"));
    Assert.True(Wiring.RunUntil(() => Top == "SETTINGS" && !Flow.IsBusy));
    Wiring.Tap(Flow.CurrentView.transform.Find("Close"));
    Assert.True(Wiring.RunUntil(() => Top == MapView.NAME && !Flow.IsBusy));
    // Neither the button nor the popup moved the camera from where the drag put it.
    Assert.Equal(scrolled, CameraManager.Instance.MainCamera.transform.position);
  }

  [Fact] // F16: a saved game's first start on the map asks about the progress found, showing the avatar; Yes keeps it and closes for good
  public void Detected_progression_popup_shows_the_avatar_and_yes_keeps_the_progress()
  {
    DetectedProgressionPopup popup = SavedGameStartsOnTheDetectedProgressionPopup();
    // Yona with one mission done shows level 01, her name key and her button sprite.
    Assert.Equal("01", ((BoundedText)popup.Get("m_AvatarLevel")).GetComponent<TextMesh>().text);
    Assert.Equal("AVATAR_YONA", popup.Get("m_AvatarName").Get("m_Key"));
    Assert.Equal("AvatarButton_Yona_UP", ((AlriLix)popup.Get("m_AvatarSprite")).SpriteName);
    AlriLix[] ramped = ((GameObject)popup.Get("m_SpriteAnchor")).GetComponentsInChildren<AlriLix>(true);
    Assert.All(ramped, sprite => Assert.Equal(1f / 12f, sprite.color.g, 3)); // YONA: the last of six bands
    Assert.Equal("SAVE_DATA_PROMPT_TITLE", ((MultiShadowTextOutline)popup.Get("m_Title")).CurrentText);

    ((UIButton)popup.Get("m_YesButton")).OnButtonFire();
    // Yes goes back to the map, clears the initial-launch flag and keeps the completed level.
    Assert.True(Wiring.RunUntil(() => Top == MapView.NAME && !Flow.IsBusy));
    Assert.False(SaveManager.Instance.IsInitialLaunch);
    Assert.Equal(1, AvatarProgression.Instance.NumCompletedLevels);
  }

  [Fact] // F16: No warns (No again returns to the welcome); Yes on the warning wipes the progression and starts over at the main menu
  public void Detected_progression_popup_resets_the_progression_after_the_warning()
  {
    DetectedProgressionPopup popup = SavedGameStartsOnTheDetectedProgressionPopup();
    UIButton yes = (UIButton)popup.Get("m_YesButton"), no = (UIButton)popup.Get("m_NoButton");
    GameObject warning = (GameObject)popup.Get("m_Warning"), welcome = (GameObject)popup.Get("m_WelcomeBack");
    MultiShadowTextOutline title = (MultiShadowTextOutline)popup.Get("m_Title");
    // No swaps the welcome for the warning and its title, and No on the warning swaps them back.
    no.OnButtonFire();
    Assert.True(warning.activeSelf && !welcome.activeSelf);
    Assert.Equal("SAVE_DATA_DELETE_TITLE", title.CurrentText);
    no.OnButtonFire();
    Assert.True(!warning.activeSelf && welcome.activeSelf);
    Assert.Equal("SAVE_DATA_PROMPT_TITLE", title.CurrentText);

    // Yes on the warning wipes the save: no character, mission 1 undone, no levels and the hallway
    // flag set again. The game then restarts at the main menu.
    no.OnButtonFire();
    yes.OnButtonFire();
    Assert.True(Wiring.RunUntil(() => Top == "MAIN_MENU" && !Flow.IsBusy));
    Assert.Equal("NONE", SaveManager.Instance.Load("Avatar_CurrentCharacter", ""));
    Assert.False(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted);
    Assert.Equal(0, AvatarProgression.Instance.NumCompletedLevels);
    Assert.True(SaveManager.Instance.Hallway1FTUX);
  }

  /// <summary>A game saved with Yona and one mission done starts (on the map) and shows the popup.</summary>
  DetectedProgressionPopup SavedGameStartsOnTheDetectedProgressionPopup()
  {
    // With a character saved, Hallway1FTUX cleared and mission 1 done, the restart opens the map
    // on the popup.
    SaveManager.Instance.Save("Avatar_CurrentCharacter", "YONA");
    SaveManager.Instance.Hallway1FTUX = false;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    Restart();
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Assert.True(Wiring.RunUntil(() => Top == "DETECTED_PROGRESSION_POPUP" && !Flow.IsBusy));
    return Assert.IsType<DetectedProgressionPopup>(Flow.CurrentView);
  }

  /// <summary>A map 3840 units wide and 1920 high (the camera's view is 1920 high) with its camera.</summary>
  internal static MapCameraScrollController Map()
  {
    MeshRenderer map = new GameObject("Map").AddComponent<MeshRenderer>();
    // The renderer's bounds are set directly to a 3840 by 1920 area centred on zero. The renderer
    // is then passed as m_MapCollider.
    map.bounds = new Bounds(Vector3.zero, new Vector3(3840f, 1920f, 0f));
    MapCameraScrollController camera = map.gameObject.AddComponent<MapCameraScrollController>().Set("m_MapCollider", map);
    // Initialize runs only after the field is set.
    camera.Initialize();
    return camera;
  }

  /// <summary>A touch at a fraction of the screen's width, halfway up.</summary>
  static TouchEvent Touch(float x) { return new TouchEvent { position = new Vector2(x * Screen.width, Screen.height / 2f) }; }

  /// <summary>What the scenes would hold, wired as the scene files would.</summary>
  static void Wire(Scene scene, LoadSceneMode mode)
  {
    // Each scene's first root object is its view. It is wired by scene name, and scenes with other
    // names are left as loaded.
    GameObject view = scene.GetRootGameObjects()[0];
    if (scene.name == "MainMenuView") WireMainMenu(view);
    if (scene.name == "MapView") WireMap(view);
    if (scene.name == "DetectedProgressionPopup") WireDetectedProgression(view);
    // Popups get a Close button that fires the CLOSE action.
    if (scene.name == "PopupView") Button<TwoSpriteUIButton>(view, "Close", new Vector3(400, 700, 0)).Set("m_UseAction", true).Set("m_ActionKey", "CLOSE");
  }

  /// <summary>A button of the interface (on the UI layer) with its collider, 200 units square, at that place in the view.</summary>
  static T Button<T>(GameObject view, string name, Vector3 place) where T : Component
  {
    GameObject button = Child(view, name);
    button.layer = LayerMask.NameToLayer("UI");
    button.transform.localPosition = place;
    button.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
    return button.AddComponent<T>();
  }

  static void WireMainMenu(GameObject view)
  {
    // Builds the character with its walk-on transition and anchors, the title outline, the
    // character select and a Yona button, then sets the menu's fields.
    GameObject character = Child(view, "Character");
    MainMenuCharacterTransition transition = Child(view, "Transition").AddComponent<MainMenuCharacterTransition>()
      .Set("m_CharacterController", character.AddComponent<MainMenuCharacter>().Set("m_CharacterFlipper", character.AddComponent<Flipper>()))
      .Set("m_CharacterName", Child(view, "Name")).Set("m_OnScreenAnchor", Child(view, "On").transform)
      .Set("m_OffScreenAnchorStart", Child(view, "OffStart").transform).Set("m_OffScreenAnchorEnd", Child(view, "OffEnd").transform);
    GameObject buttons = Child(view, "Buttons"), title = Child(view, "Title");
    MeshRenderer glow = Child(view, "Glow").AddComponent<MeshRenderer>();
    glow.sharedMaterial = new Material(Shader.Find("Standard"));
    // The title stays inactive while its outline is added, so the outline camera is set before
    // Awake runs.
    title.SetActive(false);
    TextOutline outline = title.AddComponent<TextOutline>().Set("m_OutlineCamera", Child(title, "OutlineCamera").AddComponent<Camera>());
    title.SetActive(true);
    CharacterSelectScrollerController select = Child(view, "CharacterSelect").AddComponent<CharacterSelectScrollerController>()
      .Set("m_SelectedAsset", Child(view, "Selected").transform).Set("m_CharacterAnchor", Child(character, "Anchor").transform)
      .Set("m_NameLabel", Child(view, "NameLabel").AddComponent<LocalizedText>()).Set("m_CharacterTransition", transition)
      .Set("m_Glow", glow).Set("m_PlayButtonBounce", Child(view, "PlayBounce").AddComponent<BouncyScale>())
      .Set("m_PlayButtonRevealTimeline", Timeline(view, "PlayReveal"))
      .Set("m_IphonesCharacterButtons", Child(view, "NarrowButtons")).Set("m_OtherResolutionsCharacterButtons", buttons);
    // The Yona toggle reports to the select controller through m_Listeners.
    Button<ChooseYourPonyToggle>(buttons, "Yona", new Vector3(-300, -300, 0)).Set("m_Character", (string)eOverworldPlayerId.YONA).AddTo("m_Listeners", select);
    view.GetComponent<MainMenuView>().Set("m_CharacterSelectController", select).Set("m_PlayButton", Button<UIButton>(view, "Play", new Vector3(0, -700, 0)))
      .Set("m_Title", outline).Set("m_PlayButtonShine", Child(view, "Shine").AddComponent<RenderTextureMask>())
      .Set("m_IntroTimeline", Timeline(view, "Intro"));
  }

  internal static void WireMap(GameObject view)
  {
    GameObject map = Child(view, "Map");
    MeshRenderer area = map.AddComponent<MeshRenderer>();
    // The same bounds as Map builds.
    area.bounds = new Bounds(Vector3.zero, new Vector3(3840f, 1920f, 0f));
    MapCameraScrollController controller = map.AddComponent<MapCameraScrollController>().Set("m_MapCollider", area);
    GameObject states = Child(view, "States");
    // The states are chained by next id from SHOW_DETECTED_PROGRESSION_STATE to END_STATE, whose
    // next is null.
    MainMenuMapContext context = states.AddComponent<MainMenuMapContext>().Set("m_StartStateId", "SHOW_DETECTED_PROGRESSION_STATE");
    AddState<MainMenuMapShowDetectedProgressionPopupState>(states, "SHOW_DETECTED_PROGRESSION_STATE", "SHOW_DAILY_REWARD_STATE");
    AddState<MainMenuMapShowDailyRewardState>(states, "SHOW_DAILY_REWARD_STATE", "SHOW_FINAL_PAYOFF_STATE");
    AddState<MainMenuMapShowFinalPayoffState>(states, "SHOW_FINAL_PAYOFF_STATE", "SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE");
    AddState<MainMenuMapShowDiscordChallengeIconFTUXState>(states, "SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE", "SHOW_NEW_LOCATION_REVEAL_STATE");
    AddState<MainMenuMapShowNewLocationRevealState>(states, "SHOW_NEW_LOCATION_REVEAL_STATE", "SHOW_ADVERTISEMENT_STATE");
    AddState<MainMenuMapShowAdvertisement>(states, "SHOW_ADVERTISEMENT_STATE", "END_STATE");
    AddState<MainMenuMapEndState>(states, "END_STATE", null);
    view.GetComponent<MapView>().Set("m_MapContext", context).Set("m_MapController", controller);
  }

  static void WireDetectedProgression(GameObject view)
  {
    GameObject level = Child(view, "Level"), avatar = Child(view, "Avatar");
    // The level text gets a 10 by 10 box collider.
    level.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 1f);
    foreach (string part in new[] { "Head", "Body" })
      Child(avatar, part).AddComponent<AlriLix>().MeshRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
    // The fields also take a new 16 by 1 texture as the colour ramp.
    view.GetComponent<DetectedProgressionPopup>().Set("m_Title", PlayerDataScenes.Outline<MultiShadowTextOutline>(view.transform, "Title"))
      .Set("m_WelcomeBack", Child(view, "WelcomeBack")).Set("m_Warning", Child(view, "Warning"))
      .Set("m_AvatarLevel", level.AddComponent<BoundedText>()).Set("m_AvatarName", Child(view, "Name").AddComponent<LocalizedText>())
      .Set("m_AvatarSprite", avatar.transform.GetChild(0).GetComponent<AlriLix>())
      .Set("m_FontCenterer", Child(view, "Centerer").AddComponent<CenterFonts>())
      .Set("m_YesButton", Child(view, "Yes").AddComponent<UIButton>()).Set("m_NoButton", Child(view, "No").AddComponent<UIButton>())
      .Set("m_SpriteAnchor", avatar).Set("m_AvatarColorRamp", new Texture2D(16, 1));
  }

  static GameObject Child(GameObject parent, string name)
  {
    GameObject child = new GameObject(name);
    child.transform.SetParent(parent.transform);
    return child;
  }

  static TimelineAnimationStarter Timeline(GameObject parent, string name)
  {
    GameObject timeline = Child(parent, name);
    // Each timeline starter gets its own PlayableDirector on the same object.
    return timeline.AddComponent<TimelineAnimationStarter>().Set("m_Director", timeline.AddComponent<PlayableDirector>());
  }

  static T AddState<T>(GameObject states, string id, string next) where T : MainMenuMapState
  {
    // Sets the state's id and the id of the state after it. A null next marks the last state or a
    // state used alone.
    return states.AddComponent<T>().Set("m_FlowStateId", id).Set("m_NextFlowStateId", next);
  }
}
