using System;
using System.Collections.Generic;
using PocketPonies.Utilities;
using UnityEngine;

/// <summary>
/// The diorama tutorial run after a pony reveal, on the revealed pony's diorama; the ponies screen is
/// told when its steps are over. It is skipped when the reveal completed a diorama.
/// </summary>
public class DioramaPonyFTUXContext : FlowContext
{
    [SerializeField]
    private SaddlebagDioramaController m_SaddlebagDioramaController;

    private Action m_OnFlowDone;
    private bool m_HasCompletedDiorama;

    protected override string StartStateId { get { return eDioramaPonyFTUXStateId.CHEST; } }

    public PonyScrollDataItem SelectedDiorama { get; private set; }

    public DisplayPonyDiorama TargetPony { get; private set; }

    /// <summary>
    /// Once set (the reveal's tutorial over), each diorama the scroller settles on may start the faint
    /// tutorial.
    /// </summary>
    public bool CanStartFlowOnSnap { get; set; }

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

    /// <summary>
    /// Until the faint tutorial is done, a fainted owned pony on the centred diorama starts it.
    /// </summary>
    public void TryStartFaintFtux()
    {
        if (SaveManager.Instance.HasCompletedFaintFtux)
        {
            return;
        }

        DisplayPonyDiorama pony = m_SaddlebagDioramaController.CurrentDiorama.Ponies.Find(
            diorama => StoreUtilities.IsPonyUnlocked(diorama.PonyId) && diorama.RequiresRevive);
        if (pony != null)
        {
            GameEvents.Fire(GameEvent.OnFaintedPonyOnScreen, this, pony);
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (CanStartFlowOnSnap && args is BaseItemController.eNotifyState && (BaseItemController.eNotifyState)args == BaseItemController.eNotifyState.SCROLL_FINISHED)
        {
            TryStartFaintFtux();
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
