/*
 * Base for diorama-complete states: assigning a context stores it both as the generic context and
 * cast to DioramaCompleteContext, then sets StateId from the inspector value.
 */
using UnityEngine;

public class DioramaCompleteState : State
{
    #region Inspector Variables

    [TypeSafeEnum(typeof(eDioramaCompleteStateId))]
    [Header("States")]
    public string m_DioramaCompleteStateId;

    #endregion

    #region Variables

    protected DioramaCompleteContext m_DioramaCompleteContext;

    #endregion

    #region Methods

    public override void AssignContext(Context context)
    {
        m_CurrentContext = context;
        m_DioramaCompleteContext = (DioramaCompleteContext)context;

        StateId = m_DioramaCompleteStateId;
    }

    #endregion
}
