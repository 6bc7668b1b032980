using UnityEngine;

/// <summary>
/// Base for the diorama pony reveal steps: the state id and the next one come from the inspector;
/// Initialize readies the step when its context is initialized, before the reveal starts.
/// </summary>
public class DioramaPonyRevealState : State
{
    [Header("States")]
    [TypeSafeEnum(typeof(eDioramaPonyRevealStateId))]
    public string m_DioramaPonyRevealStateId;

    [SerializeField]
    [TypeSafeEnum(typeof(eDioramaPonyRevealStateId))]
    protected string m_NextDioramaPonyRevealStateId;

    protected DioramaPonyRevealContext m_DioramaPonyRevealContext;

    public override void AssignContext(Context context)
    {
        m_CurrentContext = context;
        // The cast throws if the state is given any other context type.
        m_DioramaPonyRevealContext = (DioramaPonyRevealContext)context;
        StateId = m_DioramaPonyRevealStateId;
    }

    public virtual void Initialize()
    {
    }

    public override string GetNextStateId()
    {
        return m_NextDioramaPonyRevealStateId;
    }

    protected virtual void OnDestroy()
    {
    }
}
