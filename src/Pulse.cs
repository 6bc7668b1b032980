using System;
using UnityEngine;

/// <summary>
/// Pulses its object's scale: each pulse grows it by the scale amount and back, one pulse a second at
/// speed 1.
/// </summary>
public class Pulse : MonoBehaviour
{
    [SerializeField] private float m_ScaleAmount = 0.1f;

    private Vector3 m_StartScale;
    private bool m_IsPulsing = false;
    private float m_PulseCount;
    private float m_Speed;
    private float m_Progress;
    private Action m_OnDone;

    /// <summary>
    /// Pulses pulseCount times, then restores the scale and calls onDone.
    /// </summary>
    public void CountedPulse(float pulseCount, Action onDone, float speed = 1f)
    {
        if (!m_IsPulsing)
        {
            m_StartScale = transform.localScale;
        }

        m_IsPulsing = true;
        m_PulseCount = pulseCount;
        m_Speed = speed;
        m_Progress = 0f;
        m_OnDone = onDone;
    }

    /// <summary>
    /// Ends the pulses at once, at the start scale, without calling back.
    /// </summary>
    public void Stop()
    {
        if (m_IsPulsing)
        {
            m_IsPulsing = false;
            transform.localScale = m_StartScale;
        }
    }

    private void Update()
    {
        if (!m_IsPulsing)
        {
            return;
        }

        m_Progress += Time.deltaTime * m_Speed;

        if (m_Progress < m_PulseCount)
        {
            transform.localScale = m_StartScale * (1f + m_ScaleAmount * Mathf.Abs(Mathf.Sin(m_Progress * Mathf.PI)));
            return;
        }

        Stop();

        if (m_OnDone != null)
        {
            m_OnDone();
        }
    }
}
