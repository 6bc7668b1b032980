using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.Payoff;
using PocketPonies.CharacterDialog;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using TelraTia.Voiceovers;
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
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    SaveManager.Instance.Save(AvatarProgression.SAVE_KEY_CHARACTERID, "YONA");
    SaveManager.Instance.Hallway1FTUX = false;
  }

  public override void Dispose()
  {
    SceneManager.sceneLoaded -= OverworldScenes.Wire;
    if (!Singleton<AvatarProgression>.IsInstanceNull) AvatarProgression.Instance.Clear();
    base.Dispose();
  }

  static bool Settled(System.Func<bool> condition, int frames = 300) { return Wiring.RunUntil(() => !Flow.IsBusy && condition(), frames); }

  /// <summary>The view on top once shown (the flow takes no action while it loads, nor while the loading screen goes).</summary>
  static T Top<T>() where T : View
  {
    Assert.True(Settled(() => Flow.CurrentView is T));
    Frames(10);
    Assert.True(Settled(() => Flow.CurrentView is T));
    return (T)Flow.CurrentView;
  }

  /// <summary>The first hallway's tutorial dialogs already played.</summary>
  static void PastTutorialDialogs() { SaveManager.Instance.TwilightSparkleChallengeDialogFTUX = SaveManager.Instance.TwilightSparklePostChallengeFTUX = false; }

  static T Open<T>(string action, Dictionary<string, object> parameters = null) where T : View
  {
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled(() => true));
    Assert.True(Flow.TriggerAction(action, parameters));
    return Top<T>();
  }

  static CharacterDialogView OpenDialog() { return Open<CharacterDialogView>("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", "TWILIGHT_SPARKLE" } }); }

  static Location Location(OverworldView view) { return (Location)view.Get("m_Location"); }

  static void Tap(Component owner, string button = "m_Button") { ((UIButton)owner.Get(button)).OnButtonFire(); }

  /// <summary>The lines of the dialog, each one's next button pressed once it can fire.</summary>
  static List<string> ReadLines(CharacterDialogContext dialog)
  {
    List<string> lines = new List<string>();
    for (DialogBubble bubble; (bubble = dialog.BubbleController.GetCurrentDialogueBubble()) != null;)
    {
      lines.Add(bubble.LocalizationKey);
      Assert.True(Wiring.RunUntil(() => bubble.BubbleContent.CanFireNextButton, 60));
      Tap(bubble.BubbleContent, "m_NextButton");
    }
    return lines;
  }

  [Fact] // F13: the overworld (the first view) places the location's characters in order and the player at its start, the next
  // mission's character followed by an icon (none for a character whose missions the player's ponies cannot do); a tap on a character walks the player there and opens its dialog
  public void The_overworld_places_the_location_and_a_tap_on_a_character_opens_its_dialog()
  {
    PastTutorialDialogs();
    Flow.Launch("XML/Flow", "OVERWORLD", false);
    OverworldView view = Top<OverworldView>();
    Location location = Location(view);
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "RAINBOW_DASH" }, location.AllChallengeEntities.Select(entity => (string)entity.Data.NPCId));
    Assert.Equal(new[] { 0f, 600f }, location.AllChallengeEntities.Select(entity => entity.transform.localPosition.x));
    Assert.Equal(new Vector3(-600, 0, 0), AvatarProgression.Instance.Position);
    HintIcon icon = Assert.Single(view.NavigationHintController.OffscreenNavigationHints);
    Assert.Same(location.AllChallengeEntities[0], icon.Entity);
    Assert.Same(icon, Assert.Single(view.NavigationHintController.AllNavigationHints));

    Tap(location.AllChallengeEntities[0]);
    Frames(1);
    Assert.True(location.Player.transform.position.x > -600);
    CharacterDialogView dialog = Top<CharacterDialogView>();
    Assert.Equal("TWILIGHT_SPARKLE", dialog.GetComponentInChildren<CharacterDialogContext>().NPCId);
    Assert.Equal(Vector3.zero, AvatarProgression.Instance.Position);
  }

  [Fact] // F13: the location's tutorial characters are there only during its tutorial (no icons then); after it, with no pony to
  // play the next mission's character's missions, the grinding tutorial moves to its locked mission step
  public void Tutorial_characters_and_icons_follow_the_progression()
  {
    Flow.Launch("XML/Flow", "OVERWORLD", false);
    OverworldView view = Top<OverworldView>();
    Assert.Equal(3, Location(view).AllChallengeEntities.Count);
    Assert.Empty(view.NavigationHintController.AllNavigationHints);

    PastTutorialDialogs();
    Assert.True(Flow.TriggerAction("GO_TO_CHARACTER_DIALOG", new Dictionary<string, object> { { "LocationId", "HALLWAY_1" }, { "NPCId", "RAINBOW_DASH" } }));
    Top<CharacterDialogView>();
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    view = Top<OverworldView>();
    Assert.Equal(2, Location(view).AllChallengeEntities.Count);
    Assert.Equal((int)SaveManager.eGrindingFTUXSteps.PLAY_LOCKED_MISSION_CIRCLE_HINT, SaveManager.Instance.GrindingFTUXCount);
  }

  [Fact] // F13: with a payoff pending the overworld goes to the mission's dialog; once that is seen, the rank card comes over the
  // overworld and ends the payoff; mystery boxes then open the saddlebag
  public void A_pending_payoff_goes_to_the_dialog_then_the_rank_card()
  {
    PastTutorialDialogs();
    StoreUtilities.UnlockPony(ePocketPonyId.FLUTTERSHY);
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsCompleted = true;
    MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted = true;
    PayoffWrapper.Instance.OnMissionCompleted("MISSION_1", true, new List<PonySlot>(), eOverworldNPCId.TWILIGHT_SPARKLE);
    Open<CharacterDialogView>("GO_TO_OVERWORLD");
    Assert.Equal("GO_TO_CHARACTER_DIALOG", Flow.LastUsedActionKey);

    PayoffWrapper.Instance.HasSeenDialog = true;
    MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, 1, eMysteryBoxType.COMMON);
    Assert.True(Flow.TriggerAction("GO_TO_OVERWORLD"));
    RankUpPayoffView rank = Top<RankUpPayoffView>();
    Assert.False(PayoffWrapper.Instance.HasPayoff);
    Assert.False(MissionProgressionManager.Instance.GetMissionProgression("MISSION_1").IsNewlyCompleted);

    Tap(rank, "m_NextButton");
    Assert.True(Wiring.RunUntil(() => Flow.LastUsedActionKey == "OPEN_SADDLEBAG_PONIES"));
  }
}
