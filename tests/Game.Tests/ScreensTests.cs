using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.CallForBackup;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Overworld;
using PocketPonies.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The screens after a pony faints or the challenge ends: the call for backup, the revive popup, the payoffs.</summary>
public class ScreensTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public ScreensTests()
  {
    SceneManager.sceneLoaded += Wire;
    ChallengeBaseView.RemoveSave();
    eSaddlebagDiorama.Initialize();
    StoreUtilities.InitializePonyLockState();
    Object.Instantiate(Resources.Load<GameObject>("Prefabs/HUD/TopHUD"));
    foreach (string cached in new[] { "m_UpsellTypeLocked", "m_UpsellTypeUnlocked" }) typeof(CallForBackupView).GetField(cached, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
  }

  public override void Dispose() { SceneManager.sceneLoaded -= Wire; base.Dispose(); }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    GameObject root = scene.GetRootGameObjects()[0];
    switch (scene.name)
    {
      case "ChallengeBaseView": ChallengeScene.Build(root.GetComponent<ChallengeBaseView>()); break;
      case "CallForBackupView": ScreensScene.Backup(root.GetComponent<CallForBackupView>()); break;
    }
  }

  static bool Settled(System.Func<bool> condition = null, int frames = 300) { return Wiring.RunUntil(() => !Flow.IsBusy && (condition == null || condition()), frames); }

  /// <summary>Opens MISSION_1 through the flow with these ponies, until the board plays.</summary>
  static GameBoard Open(params string[] ponies)
  {
    SaveManager.Instance.Hallway1FTUX = false;
    List<string> selected = ponies.Concat(Enumerable.Repeat("NONE", 3 - ponies.Length)).ToList();
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.TWILIGHT_SPARKLE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), selected, Enumerable.Repeat("NONE", 3).ToList());
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Settled());
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Settled(() => Flow.CurrentView is ChallengeBaseView && Object.FindObjectOfType<TurnContext>().Get("m_CurrentState") is PlayerTurnState));
    return Object.FindObjectOfType<GameBoard>();
  }

  [Fact] // C13: a fainted pony's revive button calls for backup; the owned pony picked for free takes the fainted one's slot
  public void A_fainted_pony_calls_for_backup_and_the_pony_picked_takes_its_slot()
  {
    StoreUtilities.UnlockPony(ePocketPonyId.TWILIGHT_SPARKLE);
    GameBoard board = Open("SCOOTALOO", "FLUTTERSHY");
    PonyController pony = board.PonyControllers[0];
    pony.Damage(eElementId.POWER, 99);
    Assert.True(Wiring.RunUntil(() => pony.ReviveButton.gameObject.activeSelf, 20));
    ((UIButton)pony.ReviveButton.Get("m_Button")).OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is CallForBackupView));

    List<BackupPanel> panels = (List<BackupPanel>)Flow.CurrentView.Get("m_BackupPanels");
    Assert.Equal(new[] { "TWILIGHT_SPARKLE", "WINTER_SCOOTALOO", "SPIKE" }, panels.Select(panel => (string)panel.PonyId));
    Assert.Equal(-1, panels[0].ReviveCost);
    Assert.True(panels[0].GoButton.gameObject.activeSelf);
    panels[0].GoButton.OnButtonFire();
    Assert.True(Settled(() => Flow.CurrentView is ChallengeBaseView));
    Assert.Equal("TWILIGHT_SPARKLE", (string)pony.PonyId);
    Assert.Equal(new[] { "SCOOTALOO", "TWILIGHT_SPARKLE" }, ChallengeBaseView.SaveState.Ponies[0].PonySlot.PonyIds);
  }
}
