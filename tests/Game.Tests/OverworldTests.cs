using System.Collections.Generic;
using System.Linq;
using PocketPonies.CharacterDialog;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>F13-F15: the overworld, the character dialog and the FTUX helpers, on scenes wired as their files would be.</summary>
public class OverworldTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public OverworldTests()
  {
    SceneManager.sceneLoaded += OverworldScenes.Wire;
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    SaveManager.Instance.Save(AvatarProgression.SAVE_KEY_CHARACTERID, "YONA");
    SaveManager.Instance.Hallway1FTUX = false;
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= OverworldScenes.Wire;
    base.Dispose();
  }

  static T Open<T>(string action, Dictionary<string, object> parameters = null) where T : View
  {
    if (Flow.CurrentView == null) Flow.Launch("XML/Flow", "DETECTED_PROGRESSION_POPUP", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy));
    Assert.True(Flow.TriggerAction(action, parameters));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is T));
    return (T)Flow.CurrentView;
  }

  [Fact]
  public void Explore()
  {
    Flow.Launch("XML/Flow", "OVERWORLD", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is OverworldView));
    OverworldView view = (OverworldView)Flow.CurrentView;
    Frames(60);
    System.Console.Error.WriteLine("player " + ((PlayableCharacterController)view.Get("m_Player")).transform.position + " icons " + view.NavigationHintController.AllNavigationHints.Count);
    Location location = (Location)view.Get("m_Location");
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "RAINBOW_DASH" }, location.AllChallengeEntities.Select(e => (string)e.Data.NPCId));
    ((UIButton)location.AllChallengeEntities[0].Get("m_Button")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is CharacterDialogView, 600));
    Frames(100);
    CharacterDialogContext dialog = Flow.CurrentView.GetComponentInChildren<CharacterDialogContext>();
    System.Console.Error.WriteLine("state " + dialog.Get("m_CurrentState"));
    while (dialog.BubbleController.GetCurrentDialogueBubble() != null)
    {
      System.Console.Error.WriteLine("bubble " + dialog.BubbleController.GetCurrentDialogueBubble().LocalizationKey);
      ((UIButton)dialog.BubbleController.GetCurrentDialogueBubble().BubbleContent.Get("m_NextButton")).OnButtonFire();
      Frames(30);
    }
    Frames(60);
    System.Console.Error.WriteLine("state " + dialog.Get("m_CurrentState") + " selected " + dialog.MissionItemController.SelectedIndex + " items " + dialog.MissionScrollData.MissionItems.Count);
    ((UIButton)dialog.MissionScrollData.MissionItems[0].Panel.Get("m_PlayButton")).OnButtonFire();
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView.Key == "CHALLENGE_PREP", 600));
  }
}
