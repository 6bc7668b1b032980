using UnityEngine;

/// <summary>
/// Flashes its renderer white and back: after the delay, the white-out ratio of its material rises
/// to 1 over half the time and falls back to 0 over the other half.
/// </summary>
public class WhiteOutBounce : MonoBehaviour
{
    private const string WHITE_OUT_SHADER_PROPERTY = "_LerpRatio";

    [SerializeField]
    private Renderer m_Renderer;

    private Timer m_DelayTimer = new Timer();
    private Timer m_WhiteOutTimer = new Timer();

    private void Update()
    {
        m_DelayTimer.Update();
        if (m_WhiteOutTimer.IsStarted)
        {
            m_WhiteOutTimer.Update();
            m_Renderer.material.SetFloat(WHITE_OUT_SHADER_PROPERTY, 1f - Mathf.Abs(2f * m_WhiteOutTimer.Ratio - 1f));
        }
    }

    public void Start(float duration, float delay)
    {
        m_WhiteOutTimer.Reset();
        m_WhiteOutTimer.StartTime = duration;
        m_DelayTimer.m_OnDone = m_WhiteOutTimer.Start;
        m_DelayTimer.Start(delay);
    }
}
