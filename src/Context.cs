using UnityEngine;

/// <summary>
/// A state machine: its states are the State components under it. The current state is updated each
/// frame and, once done, is followed by the state named by its GetNextStateId; an unknown id leaves
/// no current state.
/// </summary>
public class Context : SubjectObserver
{
  #region Protected_Attributes
  protected State m_CurrentState;
  protected string m_PreviousStateId;
  #endregion

  #region Unity_Methods
  protected virtual void Awake()
  {
  }

  protected virtual void Update()
  {
    if (m_CurrentState != null)
    {
      m_CurrentState.UpdateState();

      if (m_CurrentState.IsDone)
      {
        SetCurrentState(m_CurrentState.GetNextStateId());
      }
    }
  }

  protected virtual void OnDestroy()
  {
  }
  #endregion

  #region Public_Methods
  /// <summary>
  /// Ends the current state and begins the one with this id (none if no state has it).
  /// </summary>
  public virtual void SetCurrentState(string stateId)
  {
    if (m_CurrentState != null)
    {
      m_PreviousStateId = m_CurrentState.StateId;
      m_CurrentState.OnEnd();
    }

    m_CurrentState = null;
    foreach (State state in GetComponentsInChildren<State>(true))
    {
      state.AssignContext(this);
      if (m_CurrentState == null && !string.IsNullOrEmpty(stateId) && state.StateId == stateId)
      {
        m_CurrentState = state;
      }
    }

    if (m_CurrentState != null)
    {
      m_CurrentState.OnBegin();
    }
  }
  #endregion
}
