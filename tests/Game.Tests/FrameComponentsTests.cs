/*
 * Exercises the frame's standalone components outside the flow: the transition manager's hides and
 * its screenshot camera, the bounce a popup plays before it counts as displayed, BouncyScale's
 * timing, the paired telemetry events, easing curves and tweens, renderer fades and the text
 * outline's render to texture. Components are wired field by field through Set and AddTo. Timing
 * is checked by running counted frames, so the frame counts here are what bound each animation.
 */
using System.Collections.Generic;
using System.Linq;
using PocketPonies.Utilities;
using TelraTia.Telemetry;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The frame's own components: transitions, popup bounce, telemetry, curves, fades and the text outline.</summary>
public class FrameComponentsTests : GameTest
{
  /// <summary>
  /// Reads through material, the renderer's own material instance, which is the one the fades
  /// change.
  /// </summary>
  static float Alpha(Renderer renderer) { return renderer.material.color.a; }

  [Fact]
  public void Transitions_fade_wipe_circle_and_screenshot()
  {
    SceneTransitionManager transitions = SceneTransitionManager.Instance;
    var quad = (MeshRenderer)transitions.Get("m_FadeToColorQuad");
    int done = 0;
    // Hiding enables the quad at once and fades it to opaque black over 0.5 s. Each callback bumps
    // done, so each wait can tell which step finished.
    transitions.HideScreen(Color.black, 0.5f, () => done++);
    Assert.True(quad.enabled);
    Assert.True(Wiring.RunUntil(() => done == 1, 30));
    Assert.Equal(1f, Alpha(quad), 3);
    transitions.ShowScreen(() => done++);
    Assert.True(Wiring.RunUntil(() => done == 2, 30));
    Assert.Equal(0f, Alpha(quad), 3);

    transitions.ScreenWipeHide(() => done++);
    Assert.True(Wiring.RunUntil(() => done == 3, 40));
    transitions.ShowScreen(() => done++);
    Assert.True(Wiring.RunUntil(() => done == 4, 40));
    // After the screen is shown again, the wipe's renderer is disabled.
    Assert.False(transitions.GetComponentInChildren<ScreenWipe>().GetComponent<MeshRenderer>().enabled);

    transitions.CircleTransitionHideScreen(() => done++);
    // The circle manager's state changes on the call itself, before any frame runs.
    Assert.Equal(CircleTransitionManager.eTransitionState.FADING_IN, CircleTransitionManager.Instance.State);
    Assert.True(Wiring.RunUntil(() => done == 5, 60));
    transitions.ShowScreen(() => done++);
    Assert.True(Wiring.RunUntil(() => done == 6, 60));
    Assert.Equal(CircleTransitionManager.eTransitionState.FADED_OUT, CircleTransitionManager.Instance.State);

    // With false, the screenshot camera renders into a texture 512 wide, sees only the Screenshot
    // layer and leaves its blur off.
    RenderTexture shot = transitions.TakeScreenshot("Screenshot", false);
    Camera camera = transitions.GetComponentInChildren<Camera>();
    Assert.Equal(512, shot.width);
    Assert.Same(shot, camera.targetTexture);
    Assert.Equal(1 << LayerMask.NameToLayer("Screenshot"), camera.cullingMask);
    Assert.False(camera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled);
  }

  [Fact]
  public void Popup_opens_after_its_bounce_in()
  {
    // The hook adds the bounce to the prompt scene as it loads. It is removed in finally, so later
    // tests load a bare prompt.
    SceneManager.sceneLoaded += AddBounce;
    try
    {
      FlowManager.Instance.Launch("XML/TestFlow", "A", false);
      Wiring.RunUntil(() => !FlowManager.Instance.IsBusy);
      bool displayed = false;
      FlowManager.Instance.TriggerAction("GO_TO_DIALOG_PROMPT", null, () => displayed = true);
      Frames(3);
      // The display callback waits for the bounce-in, so three frames in it has not fired.
      Assert.False(displayed);
      Assert.True(Wiring.RunUntil(() => displayed, 30));
      Transform content = FlowManager.Instance.CurrentView.transform.Find("Content");
      // The bounce ends on its last value, scale one.
      Assert.Equal(Vector3.one, content.localScale);
    }
    finally { SceneManager.sceneLoaded -= AddBounce; }
  }

  static void AddBounce(Scene scene, LoadSceneMode mode)
  {
    // Only the dialog prompt scene gets the bounce, and its first root object is the view.
    if (scene.name != "DialogPromptView") return;
    GameObject view = scene.GetRootGameObjects()[0];
    GameObject content = new GameObject("Content");
    content.transform.SetParent(view.transform);
    // A single 0.2 s bounce from zero to full size, which is then added to the view's bounce-in
    // list.
    BouncyScale bounce = content.AddComponent<BouncyScale>().Set("m_ItemToScale", content).Set("m_StartScale", Vector3.zero);
    bounce.AddTo("m_BounceValues", Wiring.Make(typeof(BouncyScale), "BounceValue", "TimeToBounce", 0.2f, "Scale", Vector3.one));
    PopupBounceEffect effect = view.AddComponent<PopupBounceEffect>().Set("m_Root", view.transform);
    effect.AddTo("m_BounceIn", bounce);
  }

  [Fact]
  public void Bouncy_scale_steps_through_its_bounces_after_the_delay()
  {
    GameObject item = new GameObject("Item");
    BouncyScale bounce = item.AddComponent<BouncyScale>().Set("m_ItemToScale", item).Set("m_StartScale", new Vector3(0, 0, 5));
    bounce.AddTo("m_BounceValues", Wiring.Make(typeof(BouncyScale), "BounceValue", "TimeToBounce", 0.1f, "Scale", new Vector3(2, 2, 5), "Easing", InterpolateValue.EaseType.Linear));
    bounce.AddTo("m_BounceValues", Wiring.Make(typeof(BouncyScale), "BounceValue", "TimeToBounce", 0.1f, "Scale", Vector3.one, "Easing", InterpolateValue.EaseType.Linear));
    // Initialize(true) puts the item at its start scale at once, before any bounce runs.
    bounce.Initialize(true);
    Assert.Equal(new Vector3(0, 0, 1), item.transform.localScale);
    List<string> calls = new List<string>();
    // The 0.1 s delay comes first. Nothing is called after two frames, the start callback has
    // fired by the fifth while x rises toward 2, and done fires once the second bounce settles on
    // one.
    bounce.StartBounce(0.1f, () => calls.Add("done"), () => calls.Add("start"));
    Frames(2);
    Assert.Empty(calls);
    Frames(3);
    Assert.Equal(new[] { "start" }, calls);
    Assert.True(item.transform.localScale.x > 1f);
    Frames(6);
    Assert.Equal(new[] { "start", "done" }, calls);
    Assert.Equal(Vector3.one, item.transform.localScale);
    // TotalTime is the sum of the two bounces, 0.1 + 0.1, without the start delay.
    Assert.Equal(0.2f, bounce.TotalTime, 4);
  }

  [Fact]
  public void Telemetry_events_reach_analytics_with_the_unpaid_copy()
  {
    EllaRix.Events.Clear();
    Telemetry.StoreEntry("MAP");
    // One store entry records two events in order, the plain one and a .Trial copy. The copy
    // carries the view it came from, and the plain one carries the custom flag as the string True.
    Assert.Equal(new[] { "StoreEntry", "StoreEntry.Trial" }, EllaRix.Events.Select(e => e.Name));
    Assert.Equal("MAP", EllaRix.Events[1].Parameters["fromView"]);
    Assert.Equal("True", EllaRix.Events[0].Parameters["custom"]);
  }

  [Fact]
  public void Curves_meet_their_end_points_and_tweens_run_on_game_time()
  {
    foreach (InterpolateValue.EaseType ease in new[] { InterpolateValue.EaseType.Linear, InterpolateValue.EaseType.QuadIn, InterpolateValue.EaseType.CubeInOut, InterpolateValue.EaseType.SinOut })
    {
      // GetValue takes time, change and start. At t 0 every curve gives the start, 2, and at t 1
      // it gives start plus change, 2 + 8 = 10.
      Assert.Equal(2f, InterpolateValue.GetValue(ease, 0f, 8f, 2f), 3);
      Assert.Equal(10f, InterpolateValue.GetValue(ease, 1f, 8f, 2f), 3);
    }
    // QuadIn squares the time, so 0.5 × 0.5 = 0.25 with a change of 1. QuadPlateau is back at its
    // start, 2, at t 1.
    Assert.Equal(0.25f, InterpolateValue.GetValue(InterpolateValue.EaseType.QuadIn, 0.5f, 1f), 3);
    Assert.Equal(2f, InterpolateValue.GetValue(InterpolateValue.EaseType.QuadPlateau, 1f, 5f, 2f), 3);

    InterpolateValue tween = new InterpolateValue();
    // Unlike GetValue, the tween takes start and end, so it runs from 2 to 10 over 0.1 s of game
    // time. After one frame it is between the two, and by the fifth it has reached 10.
    tween.StartDurationInterpolation(2f, 10f, 0.1f, InterpolateValue.EaseType.Linear);
    List<float> values = new List<float>();
    for (int i = 0; i < 5; i++) { Frames(1); values.Add(tween.GetValue()); }
    Assert.True(values[0] > 2f && values[0] < 10f);
    Assert.Equal(10f, values[4], 3);
  }

  [Fact]
  public void Fades_move_alpha_to_the_target_over_time()
  {
    MeshRenderer renderer = new GameObject("Sprite").AddComponent<MeshRenderer>();
    renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
    bool done = false;
    // The LoadingScreen component only hosts the coroutine, and the fade takes alpha to 0 over 0.2
    // s.
    renderer.gameObject.AddComponent<LoadingScreen>().StartCoroutine(FadeUtilities.FadeRenderer(renderer, 0f, 0.2f, () => done = true));
    Frames(3);
    Assert.InRange(Alpha(renderer), 0.01f, 0.99f);
    Assert.True(Wiring.RunUntil(() => done, 10));
    Assert.Equal(0f, Alpha(renderer), 3);
  }

  [Fact]
  public void Text_outline_renders_the_text_to_a_blurred_quad()
  {
    GameObject text = new GameObject("Title");
    // The object stays inactive while the outline is added, so its fields are set before Unity
    // runs Awake on activation.
    text.SetActive(false);
    text.AddComponent<TextMesh>().characterSize = 10;
    GameObject quad = new GameObject("Outline");
    // A four-vertex mesh for the quad the outline texture is drawn on.
    quad.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
    quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
    Camera camera = new GameObject("OutlineCamera").AddComponent<Camera>();
    camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
    TextOutline outline = text.AddComponent<TextOutline>().Set("m_OutlineRenderer", quad.GetComponent<MeshRenderer>()).Set("m_OutlineCamera", camera);
    text.SetActive(true);
    outline.UpdateText("HELLO WORLD");
    var texture = (RenderTexture)quad.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
    // Rendering leaves a texture 128 wide on the quad's material and clears the camera's target.
    // It keeps the camera on the TextOutline layer, returns the text to layer 0 and scales the
    // quad wider than the text.
    Assert.Equal(128, texture.width);
    Assert.Null(camera.targetTexture);
    Assert.Equal(1 << LayerMask.NameToLayer("TextOutline"), camera.cullingMask);
    Assert.Equal(0, text.layer);
    Assert.True(quad.transform.lossyScale.x > text.GetComponent<MeshRenderer>().bounds.size.x);
  }
}
