using UnityEngine;

/// <summary>
/// The FTUX narrator panel: a narrator with a localized line, shown at a height of the screen.
/// </summary>
public class VisualFtuxPanel : MonoBehaviour
{
    public enum ePanelType
    {
        OTHER
    }

    public enum ePanelNarrator
    {
        TWILIGHT,
        DISCORD
    }

    private ePanelType m_Type;
    private ePanelNarrator m_Narrator;
    private string m_TextKey;

    public void Show(ePanelType type, string textKey, ePanelNarrator narrator, float height)
    {
        m_Type = type;
        m_TextKey = textKey;
        m_Narrator = narrator;
        transform.localPosition = new Vector3(0f, height, 0f);
        gameObject.SetActive(true);
    }
}
