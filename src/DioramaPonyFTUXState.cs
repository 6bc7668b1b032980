/*
 * Acts as the base for diorama FTUX flow states. It sets StateId from the serialized
 * m_DioramaPonyFTUXStateId in Awake and again in AssignContext, returns the serialized next id,
 * and keeps a typed copy of the context for subclasses.
 */
using TelraTia.Utility;
using System.Collections.Generic;
using UnityEngine;

public class DioramaPonyFTUXState : FlowState
{
	[Header("States")]
	[TypeSafeEnum(typeof(eDioramaPonyFTUXStateId))]
	public string m_DioramaPonyFTUXStateId;

	[SerializeField]
	[TypeSafeEnum(typeof(eDioramaPonyFTUXStateId))]
	protected string m_NextDioramaPonyFTUXStateId;

	protected DioramaPonyFTUXContext m_DioramaPonyFTUXContext;

	protected virtual void Awake()
	{
		StateId = m_DioramaPonyFTUXStateId;
	}

	public virtual void Initialize()
	{
	}

	public override string GetNextStateId()
	{
		return m_NextDioramaPonyFTUXStateId;
	}

	public override void AssignContext(Context context)
	{
		m_CurrentContext = context;
		// This is a direct cast, so a context of any other type throws InvalidCastException here.
		m_DioramaPonyFTUXContext = (DioramaPonyFTUXContext)context;
		StateId = m_DioramaPonyFTUXStateId;
	}

	/// <summary>
	/// An empty hook that subclasses override to react when the flow returns focus to the state.
	/// </summary>
	public virtual void OnStateFocusGain(Dictionary<string, object> parameters)
	{
	}
}
