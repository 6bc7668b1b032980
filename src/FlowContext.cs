using System.Collections.Generic;

/// <summary>
/// A Context run by a view: initialized with the view's parameters, started on its start state, and
/// told when the view loses or regains focus (the current state hears of the regained focus).
/// </summary>
public class FlowContext : Context
{
  #region Protected_Properties
  protected virtual string StartStateId { get { return null; } }
  #endregion

  #region Public_Methods
  public virtual void Initialize(Dictionary<string, object> parameters)
  {
  }

  public virtual void StartFlow()
  {
    SetCurrentState(StartStateId);
  }

  public virtual void LoseFocus(Dictionary<string, object> parameters)
  {
  }

  public virtual void GainFocus(Dictionary<string, object> parameters)
  {
    FlowState state = m_CurrentState as FlowState;
    if (state != null)
    {
      state.GainFocus(parameters);
    }
  }

  public virtual void OnFocusLost()
  {
  }

  public virtual void OnFocusGain()
  {
  }

  /// <summary>
  /// The view closes: the current state ends and none follows.
  /// </summary>
  public virtual void CloseView(Dictionary<string, object> parameters)
  {
    SetCurrentState(null);
  }
  #endregion
}
