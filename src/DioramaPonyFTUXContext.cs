using System;
using System.Collections.Generic;

/// <summary>
/// The diorama tutorial run after a pony reveal, on the revealed pony's diorama; the ponies screen is
/// told when its steps are over. It is skipped when the reveal completed a diorama.
/// </summary>
public class DioramaPonyFTUXContext : FlowContext
{
    private Action m_OnFlowDone;
    private bool m_HasCompletedDiorama;

    protected override string StartStateId { get { return eDioramaPonyFTUXStateId.CHEST; } }

    public PonyScrollDataItem SelectedDiorama { get; private set; }

    public DisplayPonyDiorama TargetPony { get; private set; }

    public void Initialize(Action onFlowDone, PonyScrollDataItem selectedDiorama, DisplayPonyDiorama targetPony, bool hasCompletedDiorama)
    {
        m_OnFlowDone = onFlowDone;
        SelectedDiorama = selectedDiorama;
        TargetPony = targetPony;
        m_HasCompletedDiorama = hasCompletedDiorama;

        foreach (DioramaPonyFTUXState state in GetComponentsInChildren<DioramaPonyFTUXState>(true))
        {
            state.AssignContext(this);
            state.Initialize();
        }
    }

    public override void StartFlow()
    {
        SetCurrentState(m_HasCompletedDiorama ? null : StartStateId);
    }

    public void OnContextGainFocus(Dictionary<string, object> parameters)
    {
        DioramaPonyFTUXState state = m_CurrentState as DioramaPonyFTUXState;
        if (state != null)
        {
            state.OnStateFocusGain(parameters);
        }
    }

    public override void SetCurrentState(string stateId)
    {
        base.SetCurrentState(stateId);

        if (m_CurrentState == null && m_OnFlowDone != null)
        {
            Action onFlowDone = m_OnFlowDone;
            m_OnFlowDone = null;
            SelectedDiorama = null;
            onFlowDone();
        }
    }
}
