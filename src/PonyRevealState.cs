/*
 * Base state for the pony reveal flow. AssignContext keeps the context typed as
 * MysteryBoxPonyReveal and takes StateId from the inspector field; StateId is set only there, not
 * in Awake.
 */
using UnityEngine;

public class PonyRevealState : State
{
    // ---------------------------------------------------
    // Public Members
    // ---------------------------------------------------

    [Header("State"), TypeSafeEnum(typeof(ePonyRevealStateId))]
    public string m_PonyRevealState;

    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    protected MysteryBoxPonyReveal m_PonyRevealContext;

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    public override void AssignContext(Context context)
    {
        m_CurrentContext = context;
        // The cast throws InvalidCastException for any other context type.
        m_PonyRevealContext = (MysteryBoxPonyReveal)context;

        StateId = m_PonyRevealState;
    }
}
