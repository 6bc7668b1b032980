/*
 * Drives the flow manager through the XML/TestFlow graph and checks how views are launched,
 * stacked, replaced, reloaded, closed and vetoed. It also covers message boxes, the age gate, the
 * loading screen and upsells as they pass through the flow. Views load over several frames, so
 * every test launches first, then triggers actions and runs frames until the flow is idle before
 * it reads the top view.
 */
using System.Collections.Generic;
using System.Linq;
using TelraTia.BelnoTra.Views.Dialogs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A view that refuses actions while it says so (the veto of F3).</summary>
public class VetoView : View
{
  /// <summary>
  /// Set by the test to make the flow's triggers fail while this view is on top.
  /// </summary>
  public bool Refuse;
  /// <summary>
  /// Returning false refuses the action, so with Refuse set, Go below returns false and no view
  /// loads.
  /// </summary>
  public override bool OnTriggerAction(string actionKey, Dictionary<string, object> parameters) { return !Refuse; }
}

public class FlowTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }
  /// <summary>
  /// Key of the top view, or null before any view is shown.
  /// </summary>
  static string Top { get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; } }

  static void Launch(string firstView = "A")
  {
    // Launching must end with a view on top and the flow idle, or the test fails here.
    Flow.Launch("XML/TestFlow", firstView, false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView != null));
  }

  /// <summary>Triggers the action and runs frames until its view is displayed.</summary>
  static bool Go(string action, Dictionary<string, object> parameters = null)
  {
    bool displayed = false;
    // A refused or unknown action returns false at once without running frames, so callers can
    // assert the refusal. The callback only marks the view as displayed.
    if (!Flow.TriggerAction(action, parameters, () => displayed = true)) return false;
    Assert.True(Wiring.RunUntil(() => displayed && !Flow.IsBusy));
    return true;
  }

  [Fact]
  public void Start_launches_the_flow_on_the_new_game_view()
  {
    new GameObject("AppLauncher").AddComponent<AppLauncher>();
    Frames(5);
    Assert.True(AppLauncher.IsNewGame);
    Assert.True(SceneManager.GetSceneByName("MainMenuView").isLoaded);
    Assert.False(Flow.IsBusy);
  }

  [Fact]
  public void Flow_xml_reads_base_views_parameters_and_depths()
  {
    Launch("B");
    ViewNode b = Flow.CurrentViewNode;
    Assert.Equal("View", b.Name);
    Assert.Equal("GO_TO_B", b.DefaultAction);
    Assert.Equal("local", b.Parameters["Mode"]);
    Assert.NotNull(b.GetAction("RELOAD"));
    Assert.Equal("POPUP_2", b.GetAction("GO_TO_POPUP").View);

    Go("GO_TO_POPUP");
    Assert.Equal("POPUP_2", Top);
    // Popups take their depth from the flow XML, and POPUP_2 sits at z -12.
    Assert.Equal(-12f, Flow.CurrentView.transform.localPosition.z);
  }

  [Fact]
  public void Actions_stack_popups_unstack_and_reload()
  {
    Launch();
    Assert.True(Go("GO_TO_DIALOG_PROMPT"));
    // The prompt opens over A without unloading it, so two views exist.
    Assert.Equal(2, Object.FindObjectsOfType<View>().Length);
    Assert.True(Go("GO_TO_POPUP_2"));
    Assert.Equal("POPUP_2", Top);
    // Going from the prompt to POPUP_2 replaces the prompt on the stack, while A stays beneath.
    Assert.False(Flow.IsViewOnTheStack("DIALOG_PROMPT"));
    Assert.True(Flow.IsViewOnTheStack("A"));

    Go("CLOSE");
    Go("GO_TO_B");
    View first = Flow.CurrentView;
    Assert.True(Go("RELOAD"));
    Assert.Equal("B", Top);
    Assert.True(Go("RELOAD")); // of the two scenes of one name, the first loaded goes
    Assert.Equal("B", Top);
    // first == null uses Unity's equality, which is true for a destroyed object, so the reload
    // destroyed the old B.
    Assert.NotSame(first, Flow.CurrentView);
    Assert.True(first == null);
    Assert.False(Go("NOT_AN_ACTION"));
  }

  [Fact]
  public void Parameters_reach_the_view_and_a_view_can_veto()
  {
    Launch();
    Go("GO_TO_DIALOG_PROMPT", new Dictionary<string, object> { { "Extra", 7 } });
    // Get reads the private field by name. The flow adds FROM, the key of the view the action came
    // from, next to the caller's own Extra.
    var loaded = (Dictionary<string, object>)Flow.CurrentView.Get("m_Parameters");
    Assert.Equal("A", loaded["FROM"]);
    Assert.Equal(7, loaded["Extra"]);

    Go("CLOSE");
    VetoView veto = Flow.CurrentView.gameObject.AddComponent<VetoView>();
    veto.Key = "A";
    // Pushing the veto view onto the private stack makes it the current view, so the next trigger
    // asks it first.
    Flow.Get("m_ViewStack").GetType().GetMethod("Push").Invoke(Flow.Get("m_ViewStack"), new object[] { veto });
    veto.Refuse = true;
    Assert.False(Go("GO_TO_DIALOG_PROMPT"));
    veto.Refuse = false;
    Assert.True(Flow.TriggerAction("GO_TO_DIALOG_PROMPT"));
    // The same action triggered again before the first has finished is refused.
    Assert.False(Flow.TriggerAction("GO_TO_DIALOG_PROMPT"));
  }

  [Fact]
  public void Close_and_back_return_to_the_view_below()
  {
    Launch();
    Go("GO_TO_POPUP");
    View below = Object.FindObjectsOfType<View>().First(v => v.Key == "A");
    Go("CLOSE");
    Assert.Equal("A", Top);
    // CLOSE shows the very same A instance, not a reloaded one.
    Assert.Same(below, Flow.CurrentView);

    // Escape acts as back, and from A it leads to B.
    Input.Press(KeyCode.Escape);
    Assert.True(Wiring.RunUntil(() => Top == "B" && !Flow.IsBusy));
  }

  [Fact]
  public void Loading_actions_show_and_hide_the_loading_screen()
  {
    Flow.LoadingScreenPrefab = Resources.Load<GameObject>("Prefabs/Flow/LoadingScreen").GetComponent<LoadingScreen>();
    int shown = 0, hidden = 0;
    Flow.OnLoadingScreenShown = () => shown++;
    Flow.OnLoadingScreenHidden = () => hidden++;
    Launch();
    Go("GO_TO_B");
    Assert.Equal("B", Top);
    // One loading action shows the loading screen once, hides it once and leaves it inactive.
    Assert.Equal(1, shown);
    Assert.Equal(1, hidden);
    Assert.False(Flow.LoadingScreen.gameObject.activeSelf);
  }

  [Fact]
  public void Message_boxes_open_the_dialog_prompt_and_its_buttons_close_it()
  {
    Launch();
    bool confirmed = false, closed = false;
    Flow.ShowMessageBox("Sure?", "Yes", "No", "Title", () => confirmed = true, () => closed = true);
    Wiring.RunUntil(() => !Flow.IsBusy);
    Assert.Equal("DIALOG_PROMPT", Top);
    ((DialogPromptView)Flow.CurrentView).OnConfirmButton();
    Wiring.RunUntil(() => !Flow.IsBusy);
    // The confirm button runs both the confirm and the close callbacks and pops back to A.
    Assert.True(confirmed);
    Assert.True(closed);
    Assert.Equal("A", Top);

    Flow.ShowYesNoMessageBox("Again?");
    Wiring.RunUntil(() => !Flow.IsBusy);
    ((DialogPromptView)Flow.CurrentView).OnCancelButton();
    Wiring.RunUntil(() => !Flow.IsBusy);
    Assert.Equal("A", Top);

    // With no network the age gate is replaced by the dialog prompt. Reachability is restored
    // before any assert, so a failure leaves it on for later tests.
    Application.internetReachability = NetworkReachability.NotReachable;
    Flow.TryTriggerAgeGate("GO_TO_AGE_GATE");
    Wiring.RunUntil(() => !Flow.IsBusy);
    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    Assert.Equal("DIALOG_PROMPT", Top);
    Go("CLOSE");
    Flow.TryTriggerAgeGate("GO_TO_AGE_GATE");
    Wiring.RunUntil(() => !Flow.IsBusy);
    // With the network back, the same call opens the POPUP view.
    Assert.Equal("POPUP", Top);
  }

  [Fact]
  public void Upsell_takes_a_screenshot_and_opens_the_upsell_popup()
  {
    Launch();
    Flow.TriggerUpsell(PocketPonies.Upsell.UpsellView.eUpsellType.INSUFFICIENT_GEMS);
    Wiring.RunUntil(() => !Flow.IsBusy);
    Assert.Equal("POPUP", Top);
    // The upsell keeps a screenshot under this key and passes its type under the parameter key as
    // spelled.
    Assert.True(Flow.SavedScreenshots.ContainsKey("UPSELL_SCREENSHOT"));
    var parameters = (Dictionary<string, object>)Flow.CurrentView.Get("m_Parameters");
    Assert.Equal(PocketPonies.Upsell.UpsellView.eUpsellType.INSUFFICIENT_GEMS, parameters["PARAMTER_UPSELL_TYPE"]);

    Go("CLOSE");
    Flow.TriggerUpsell(PocketPonies.Upsell.UpsellView.eUpsellType.BOOST_UPSELL_TIMED);
    Wiring.RunUntil(() => !Flow.IsBusy);
    // Which popup opens depends on the upsell type, and this type opens POPUP_2.
    Assert.Equal("POPUP_2", Top);
  }
}
