using UnityEngine;

/// <summary>
/// Measures text as a TextMesh shows it, from the width of its renderer's world bounds, at the
/// TextMesh's current character size and rotation.
/// </summary>
public class TextSizeCalculator
{
    private TextMesh m_TextMesh;

    private Renderer m_Renderer;

    public TextSizeCalculator(TextMesh textMesh)
    {
        m_TextMesh = textMesh;
        m_Renderer = textMesh.GetComponent<Renderer>();
    }

    /// <summary>
    /// Width of the text the TextMesh shows now.
    /// </summary>
    public float Width
    {
        get
        {
            return m_Renderer.bounds.size.x;
        }
    }

    /// <summary>
    /// Width the given text would have; the TextMesh shows it briefly and gets its own text back.
    /// </summary>
    public float GetTextWidth(string text)
    {
        string currentText = m_TextMesh.text;
        m_TextMesh.text = text;
        float width = Width;
        m_TextMesh.text = currentText;
        return width;
    }
}
