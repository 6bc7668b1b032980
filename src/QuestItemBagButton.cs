using UnityEngine;

/// <summary>
/// The bag button of the quest item tray: each fire opens or closes the bag (IsOpen), then tells its listeners.
/// </summary>
public class QuestItemBagButton : UIButton
{
    [SerializeField]
    private bool m_IsOpen;

    public bool IsOpen { get { return m_IsOpen; } }

    public override void OnButtonFire()
    {
        if (m_IsEnabled)
        {
            m_IsOpen = !m_IsOpen;
        }

        base.OnButtonFire();
    }
}
