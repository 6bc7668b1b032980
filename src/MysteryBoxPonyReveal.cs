using System;
using UnityEngine;

/// <summary>
/// The reveal of a pony won from a mystery box: the pony and its rarity plate show, then (for a
/// duplicate) the duplicate step follows; the caller is told when the reveal ends.
/// </summary>
public class MysteryBoxPonyReveal : Context
{
    [SerializeField]
    private MysteryBoxPonyAsset m_Pony;
    [SerializeField]
    private MysteryBoxRarityPlate m_RarityPlate;

    private Action m_OnRevealDone;
    private bool m_IsInitialized;

    public MysteryBoxPonyAsset Pony { get { return m_Pony; } }

    public MysteryBoxRarityPlate RarityPlate { get { return m_RarityPlate; } }

    public bool IsDuplicatePony { get; private set; }

    public void Reveal(ePocketPonyId ponyId, bool isDuplicatePony, Action onRevealDone)
    {
        if (!m_IsInitialized)
        {
            m_Pony.Initialize();
            m_RarityPlate.Initialize();
            m_IsInitialized = true;
        }

        IsDuplicatePony = isDuplicatePony;
        m_OnRevealDone = onRevealDone;
        m_Pony.Setup(ponyId);
        m_RarityPlate.Setup(m_Pony.Rarity, ponyId);
        SetCurrentState(ePonyRevealStateId.DISPLAY_REWARD);
    }

    public override void SetCurrentState(string stateId)
    {
        base.SetCurrentState(stateId);

        if (m_CurrentState == null && m_OnRevealDone != null)
        {
            Action onRevealDone = m_OnRevealDone;
            m_OnRevealDone = null;
            onRevealDone();
        }
    }
}
