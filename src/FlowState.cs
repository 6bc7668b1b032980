using System.Collections.Generic;

/// <summary>
/// A state of a FlowContext; told when its view regains focus (as when a popup it opened closes).
/// </summary>
public class FlowState : State
{
  #region Public_Methods
  public virtual void GainFocus(Dictionary<string, object> parameters)
  {
  }
  #endregion
}
