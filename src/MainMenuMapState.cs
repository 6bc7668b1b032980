using UnityEngine;

/*
 * Subclass all Data driven state in the Main Menu main flow 
 */
public class MainMenuMapState : FlowState
{
	#region Private_Attributes
	[HeaderAttribute("State Flow")]
	[TypeSafeEnumAttribute(typeof(eMainMenuMapStateId))]
	[SerializeField] private string m_FlowStateId;
	[TypeSafeEnumAttribute(typeof(eMainMenuMapStateId))]
	[SerializeField] private string m_NextFlowStateId;
	private MainMenuMapContext m_MainMenuMapContext;
	#endregion

	#region Public_Implementation
	/// <summary>
    /// Retrieves context of the state
    /// </summary>
	protected MainMenuMapContext MainMenuMapContext
	{
		get
		{
			return m_MainMenuMapContext;
		}
	}

	/// <summary>
    /// Awake event
    /// </summary>
	protected virtual void Awake()
	{
		// The state id is set on Awake and again when a context is assigned, so it is known both
		// before and after the flow wires the state.
		StateId = m_FlowStateId;
	}

	/// <summary>
    /// Assigns context of the state
    /// </summary>
	public override void AssignContext(Context context)
	{
		// Hard cast: assigning any other Context subtype throws InvalidCastException.
		m_MainMenuMapContext = (MainMenuMapContext)context;
		StateId = m_FlowStateId;
	}

	/// <summary>
    /// Retrieves the next state id
    /// </summary>
	public override string GetNextStateId()
	{
		// The next state is data-driven from the serialized id, so order is set in the inspector.
		return m_NextFlowStateId;
	}
	#endregion
}
