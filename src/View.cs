using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen of the flow, found by FlowManager in the scene it loads. Each open, close and focus
/// sequence reports back to FlowManager when it is done: opening and gaining focus through
/// OnViewOpenedOrFocusGained, closing and losing focus through OnViewClosedOrFocusLost. The
/// ViewComponents below the view run their own opening and closing sequences alongside.
/// </summary>
public class View : SubjectObserver
{
  /// <summary>
  /// The answer a popup hands back when it closes over the view (an AgeGate.eResult).
  /// </summary>
  public const string PARAM_RESULT = "RESULT";

  /// <summary>
  /// The parameters the view was loaded with.
  /// </summary>
  protected Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

  private Dictionary<string, object> m_ClosingParameters;

  #region Properties
  /// <summary>
  /// The key of the view in the flow.
  /// </summary>
  public string Key { get; set; }

  /// <summary>
  /// While true, FlowManager waits before opening the view.
  /// </summary>
  public bool IsLoading { get; protected set; }
  #endregion

  #region Messages
  protected virtual void Awake()
  {
  }

  protected virtual void Start()
  {
  }

  protected virtual void OnDestroy()
  {
  }
  #endregion

  #region Flow
  /// <summary>
  /// Called once the scene is loaded, before the view opens.
  /// </summary>
  public virtual void OnViewLoaded(Dictionary<string, object> parameters)
  {
    m_Parameters = parameters ?? new Dictionary<string, object>();

    foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>())
    {
      component.OnViewLoaded(m_Parameters);
    }
  }

  public virtual void OpenView(Dictionary<string, object> parameters)
  {
    StartOpeningSequence();
  }

  public virtual void CloseView(Dictionary<string, object> parameters)
  {
    m_ClosingParameters = parameters;
    StartClosingSequence();
  }

  public virtual void LoseFocus(Dictionary<string, object> parameters)
  {
    m_ClosingParameters = parameters;
    StartFocusLosingSequence();
  }

  /// <summary>
  /// The view reads the answer of the popup it comes back from with its own parameters; an answer
  /// counts for this return only.
  /// </summary>
  public virtual void GainFocus(Dictionary<string, object> parameters)
  {
    m_Parameters.Remove(PARAM_RESULT);
    if (parameters != null && parameters.ContainsKey(PARAM_RESULT))
    {
      m_Parameters.Add(PARAM_RESULT, parameters[PARAM_RESULT]);
    }

    StartFocusGainingSequence();
  }

  /// <summary>
  /// An action that targets the view already on top.
  /// </summary>
  public virtual void HandleAction(string actionKey, Dictionary<string, object> parameters)
  {
  }

  /// <summary>
  /// Lets the top view veto an action by returning false.
  /// </summary>
  public virtual bool OnTriggerAction(string actionKey, Dictionary<string, object> parameters)
  {
    return true;
  }
  #endregion

  #region Sequences
  protected virtual void StartOpeningSequence()
  {
    foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>())
    {
      component.StartOpeningSequence();
    }

    OnViewOpened();
  }

  protected virtual void StartClosingSequence()
  {
    foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>())
    {
      component.StartClosingSequence();
    }

    OnViewClosed();
  }

  protected virtual void StartFocusLosingSequence()
  {
    OnFocusLost();
  }

  protected virtual void StartFocusGainingSequence()
  {
    OnFocusGain();
  }

  protected virtual void OnViewOpened()
  {
    FlowManager.Instance.OnViewOpenedOrFocusGained();
  }

  protected virtual void OnViewClosed()
  {
    FlowManager.Instance.OnViewClosedOrFocusLost(m_ClosingParameters);
  }

  protected virtual void OnFocusLost()
  {
    FlowManager.Instance.OnViewClosedOrFocusLost(m_ClosingParameters);
  }

  protected virtual void OnFocusGain()
  {
    FlowManager.Instance.OnViewOpenedOrFocusGained();
  }
  #endregion
}
