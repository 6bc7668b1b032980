using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The completion sequence of a diorama the revealed ponies completed: the currency reward, then the
/// double XP reveal; the caller is told when it ends.
/// </summary>
public class DioramaCompleteContext : Context
{
    [SerializeField]
    private List<WhiteOutBounce> m_CrystalWhiteOutBounces;

    private Action m_OnComplete;

    public PonyScrollDataItem CurrentDiorama { get; private set; }

    /// <summary>
    /// The ponies just revealed on the diorama (their won pictures stand in for them).
    /// </summary>
    public List<ePocketPonyId> RevealedPonyIds { get; private set; }

    public List<WhiteOutBounce> CrystalWhiteOutBounces { get { return m_CrystalWhiteOutBounces; } }

    public void StartContext(PonyScrollDataItem diorama, List<ePocketPonyId> revealedPonyIds, Action onComplete)
    {
        CurrentDiorama = diorama;
        RevealedPonyIds = revealedPonyIds;
        m_OnComplete = onComplete;
        SetCurrentState(eDioramaCompleteStateId.CURRENCY_STATE);
    }

    public override void SetCurrentState(string stateId)
    {
        base.SetCurrentState(stateId);

        if (m_CurrentState == null && m_OnComplete != null)
        {
            Action onComplete = m_OnComplete;
            m_OnComplete = null;
            onComplete();
        }
    }
}
