using UnityEngine;

/// <summary>
/// A character button of the main menu: it names the character (an eOverworldPlayerId) it selects.
/// </summary>
public class ChooseYourPonyToggle : ButtonComponent
{
    [SerializeField] private string m_Character = string.Empty;

    public string Character { get { return m_Character; } }
}
