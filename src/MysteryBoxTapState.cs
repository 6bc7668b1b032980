/*
 * Waits for one tap on a button or a back-button press, then notifies the context and marks itself
 * done. The inactivity timer restarts both when the state begins and when the tap arrives.
 * Subclasses can override RegisterTap to change what ends the state.
 */
using UnityEngine;

public class MysteryBoxTapState : MysterBoxRevealState
{
    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    [SerializeField, Header("Tap")]
    private UIButton m_TapButton;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    public override void OnBegin()
    {
        base.OnBegin();

        RegisterTap();

        // Inactivty restarts when tap state begins. 
        m_MysterBoxRevealContext.RestartInactivityTimer();
    }

    // ---------------------------------------------------
    // Protected / Private Methods
    // ---------------------------------------------------

    protected virtual void RegisterTap()
    {
        // Removing before adding keeps a single subscription even if the state begins more than
        // once.
        m_TapButton.ButtonFiredResponse -= OnTap;
        m_TapButton.ButtonFiredResponse += OnTap;

        FlowManager.Instance.OnBackButtonPressed = null;
        FlowManager.Instance.OnBackButtonPressed = OnTap;
    }

    private void OnTap()
    {
        // Both sources are unhooked first, so only the first tap or back press counts.
        m_TapButton.ButtonFiredResponse -= OnTap;
        FlowManager.Instance.OnBackButtonPressed = null;

        // Inactivty restarts when tap state ends.
        m_MysterBoxRevealContext.RestartInactivityTimer();
        m_MysterBoxRevealContext.MysteryboxTapped();

        m_IsDone = true;
    }
}
