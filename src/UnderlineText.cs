/*
 * Draws an underline under a TextMesh using a two-point LineRenderer on the same object. Start
 * caches both components, gives the line its own material and draws it once. Update compares the
 * text each frame and calls SetLine again only when the text has changed.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(LineRenderer))]

public class UnderlineText : MonoBehaviour
{
    public Color m_LineColor;
    public float m_SpaceBetweenLineAndText;
    public float m_LineWidth;

    private TextMesh m_Text;
    private string m_CurrentText;
    private LineRenderer m_LineRenderer;

	
    void Start ()
    {
        m_Text = GetComponent<TextMesh>();
        m_LineRenderer = GetComponent<LineRenderer>();
        m_LineRenderer.material = new Material(Shader.Find("TelraTia/Unlit Transparent"));
        m_CurrentText = m_Text.text;
         
        SetLine();

    }
	
	void Update ()
    {
		if (m_CurrentText != m_Text.text)
        {
            m_CurrentText = m_Text.text;
            SetLine();
        }
	}

    void SetLine()
    {
        m_LineRenderer.positionCount = 2;
        m_LineRenderer.material.color = m_LineColor;
        m_LineRenderer.startWidth = m_LineWidth;
        m_LineRenderer.endWidth = m_LineWidth;
        m_LineRenderer.useWorldSpace = false;

        // Renderer.bounds is a world-space box, and both ends are moved to its bottom minus the
        // gap. With min.y 0, max.y 2 and a gap of 0.1, min.y becomes -0.1 and max.y becomes 2 - (2
        // + 0.1) = -0.1, so the line is level.
        var min = m_Text.GetComponent<Renderer>().bounds.min;
        min.y -= m_SpaceBetweenLineAndText;

        var max = m_Text.GetComponent<Renderer>().bounds.max;
        max.y -= m_Text.GetComponent<Renderer>().bounds.size.y + m_SpaceBetweenLineAndText;

        // The points are converted to the text's local space because useWorldSpace is off.
        m_LineRenderer.SetPosition(0, m_Text.transform.InverseTransformPoint(min));
        m_LineRenderer.SetPosition(1, m_Text.transform.InverseTransformPoint(max));
    }
}
