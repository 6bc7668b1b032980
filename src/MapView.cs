using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's view: on open it initializes the map's arrival context with the map camera and runs its
/// states (popups, tours, reveals, ads) through to the end state; focus returns reach the current state.
/// It shows the top bar as it opens and gets the focus back, its Home button running no action here (the map is
/// where Home leads).
/// </summary>
public class MapView : View
{
  public const string NAME = "MAP";

  [SerializeField] private MainMenuMapContext m_MapContext = null;
  [SerializeField] private MapCameraScrollController m_MapController = null;

  public override void OnViewLoaded(Dictionary<string, object> parameters)
  {
    base.OnViewLoaded(parameters);

    m_MapController.Initialize();
    Dictionary<string, object> contextParameters = new Dictionary<string, object>(m_Parameters);
    contextParameters[MainMenuMapContext.MAP_CONTROLLER_KEY] = m_MapController;
    m_MapContext.Initialize(contextParameters);
  }

  protected override void OnViewOpened()
  {
    base.OnViewOpened();
    TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home);
    m_MapContext.StartFlow(OnMapFlowDone);
  }

  public override void LoseFocus(Dictionary<string, object> parameters)
  {
    base.LoseFocus(parameters);
    m_MapContext.LoseFocus(parameters);
  }

  public override void GainFocus(Dictionary<string, object> parameters)
  {
    base.GainFocus(parameters);
    TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home);
    m_MapContext.GainFocus(parameters);
  }

  private void OnMapFlowDone()
  {
    Debug.Log("Map arrival flow done");
  }
}
