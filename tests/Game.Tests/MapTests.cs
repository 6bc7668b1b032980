using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests : GameTest
{
  [Fact]
  public void Map_runs_its_arrival_states_to_the_end_state()
  {
    MainMenuMapState end = null;
    System.Action<Scene, LoadSceneMode> wire = (scene, mode) =>
    {
      if (scene.name != "MapView") return;
      GameObject view = scene.GetRootGameObjects()[0];
      GameObject map = new GameObject("Map");
      map.transform.SetParent(view.transform);
      MapCameraScrollController controller = map.AddComponent<MapCameraScrollController>().Set("m_MapCollider", map.AddComponent<MeshRenderer>());
      GameObject states = new GameObject("States");
      states.transform.SetParent(view.transform);
      MainMenuMapContext context = states.AddComponent<MainMenuMapContext>().Set("m_StartStateId", "SHOW_DETECTED_PROGRESSION_STATE");
      AddState<MainMenuMapShowDetectedProgressionPopupState>(states, "SHOW_DETECTED_PROGRESSION_STATE", "SHOW_DAILY_REWARD_STATE");
      AddState<MainMenuMapShowDailyRewardState>(states, "SHOW_DAILY_REWARD_STATE", "SHOW_FINAL_PAYOFF_STATE");
      AddState<MainMenuMapShowFinalPayoffState>(states, "SHOW_FINAL_PAYOFF_STATE", "SHOW_ADVERTISEMENT_STATE");
      AddState<MainMenuMapShowAdvertisement>(states, "SHOW_ADVERTISEMENT_STATE", "END_STATE");
      end = AddState<MainMenuMapEndState>(states, "END_STATE", null);
      view.GetComponent<MapView>().Set("m_MapContext", context).Set("m_MapController", controller);
    };
    SceneManager.sceneLoaded += wire;
    try
    {
      FlowManager.Instance.Launch("XML/Flow", MapView.NAME, false);
      Assert.True(Wiring.RunUntil(() => end != null && end.Equals(end.GetComponentInParent<MainMenuMapContext>().Get("m_CurrentState")), 60));
      Assert.Equal(MapView.NAME, FlowManager.Instance.CurrentView.Key);
    }
    finally { SceneManager.sceneLoaded -= wire; }
  }

  static T AddState<T>(GameObject states, string id, string next) where T : MainMenuMapState
  {
    return states.AddComponent<T>().Set("m_FlowStateId", id).Set("m_NextFlowStateId", next);
  }
}
