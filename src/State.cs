using UnityEngine;

/// <summary>
/// A state of a Context: begun and ended by its context, updated each frame while current; it sets
/// m_IsDone when the context may move on to GetNextStateId.
/// </summary>
public class State : MonoBehaviour
{
  #region Protected_Attributes
  protected Context m_CurrentContext;
  protected bool m_IsDone;
  #endregion

  private string m_NextStateId;

  #region Public_Properties
  public string StateId { get; set; }

  public bool IsDone { get { return m_IsDone; } }
  #endregion

  #region Unity_Methods
  /// <summary>
  /// A state knows its context (the one above it) from its start, before the context first changes state.
  /// </summary>
  protected virtual void Start()
  {
    if (m_CurrentContext == null)
    {
      m_CurrentContext = GetComponentInParent<Context>();
    }
  }
  #endregion

  #region Public_Methods
  public virtual void AssignContext(Context context)
  {
    m_CurrentContext = context;
  }

  public virtual void OnBegin()
  {
    m_IsDone = false;
  }

  public virtual void OnEnd()
  {
  }

  public virtual void UpdateState()
  {
  }

  /// <summary>
  /// The state set by GoTo, if any.
  /// </summary>
  public virtual string GetNextStateId()
  {
    return m_NextStateId;
  }
  #endregion

  /// <summary>
  /// The state is done: the context goes on to the named state.
  /// </summary>
  protected void GoTo(string nextStateId)
  {
    m_NextStateId = nextStateId;
    m_IsDone = true;
  }
}
