using UnityEngine;

/// <summary>
/// A timeline event that moves a float of its renderers' materials (the shader property named
/// m_PropertyName) from m_Range.Min to m_Range.Max over the event's frames.
/// </summary>
public class TimelineShaderFloatEvent : TimelineBaseEvent
{
    [SerializeField]
    private string m_PropertyName;

    [SerializeField]
    private MinMaxFloat m_Range = new MinMaxFloat(0f, 1f);

    [SerializeField]
    private Renderer[] m_Renderers;

    protected override void OnUpdate(float ratio)
    {
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_Renderers[i].material.SetFloat(m_PropertyName, Mathf.Lerp(m_Range.Min, m_Range.Max, ratio));
        }
    }
}
