using System.Collections.Generic;
using System.Linq;
using PocketPonies.Challenge;
using PocketPonies.Challenge.GamePieces;
using PocketPonies.Challenge.GamePieces.States;
using PocketPonies.Overworld;
using TelraTia.Telemetry;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The challenge: its board opened through the flow, waves and turns, shots, ponies, pieces and specials.</summary>
public class ChallengeTests : GameTest
{
  static FlowManager Flow { get { return FlowManager.Instance; } }

  public ChallengeTests() { SceneManager.sceneLoaded += Wire; EllaRix.Events.Clear(); }

  public override void Dispose() { SceneManager.sceneLoaded -= Wire; base.Dispose(); }

  static void Wire(Scene scene, LoadSceneMode mode)
  {
    if (scene.name == "ChallengeBaseView") ChallengeScene.Build(scene.GetRootGameObjects()[0].GetComponent<ChallengeBaseView>());
  }

  /// <summary>Opens MISSION_1 (Level_1) through the flow with these ponies, and runs until its first player turn.</summary>
  protected static GameBoard OpenFor(params string[] ponies) { return Open(ponies); }

  static GameBoard Open(params string[] ponies)
  {
    List<string> selected = ponies.Concat(Enumerable.Repeat("NONE", 3 - ponies.Length)).ToList();
    ChallengeDefinition challenge = ChallengeDefinition.CreateChallenge(eLocationId.HALLWAY_1, eOverworldNPCId.NONE,
      MissionDataManager.Instance.GetMissionData("MISSION_1"), selected, new List<string> { "NONE", "NONE", "NONE" });
    Flow.Launch("XML/Flow", "DIALOG_PROMPT", false);
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy));
    Assert.True(Flow.TriggerAction("GO_TO_CHALLENGE", new Dictionary<string, object> { { "ChallengeDefinition", challenge } }));
    Assert.True(Wiring.RunUntil(() => !Flow.IsBusy && Flow.CurrentView is ChallengeBaseView && State(Object.FindObjectOfType<TurnContext>()) is PlayerTurnState));
    return Object.FindObjectOfType<GameBoard>();
  }

  protected static void FireAt(GameBoard board, Vector3 target) { Fire(board, target); }

  static void Fire(GameBoard board, Vector3 target)
  {
    TouchHandler handler = board.TurnContext.PonyTouchController.TouchHandler;
    TouchEvent touch = new TouchEvent { position = CameraManager.Instance.MainCamera.WorldToScreenPoint(target) };
    handler.Touchable.OnTouchBegan(touch);
    handler.Touchable.OnTouchEnded(touch);
  }

  protected static State State(TurnContext turns) { return (State)turns.Get("m_CurrentState"); }

  static bool Logged(string name) { return EllaRix.Events.Any(e => e.Name == name); }

  [Fact] // C4 C5 C6: the flow opens the board of a mission, a pony fires through its touch handler, waves come until the game ends
  public void A_challenge_opened_through_the_flow_plays_its_waves_until_it_ends()
  {
    SaveManager.Instance.Hallway1FTUX = false;
    GameBoard board = Open("SCOOTALOO");
    Assert.True(Logged("Challenge.Started"));
    Assert.Equal(3, board.TurnContext.ActiveGamePieces.Count);
    Fire(board, new Vector3(-55, 400, 0));
    Assert.True(Wiring.RunUntil(() => board.TurnContext.ActiveGamePieces.Count == 2, 60));
    Assert.True(Wiring.RunUntil(() => Logged("Challenge.Completed") || Logged("Challenge.Failed"), 4000));
    Assert.True(Logged("Challenge.Failed"));
    Assert.Equal(0, board.PonyControllers[0].CurrentHealth);
  }
}
