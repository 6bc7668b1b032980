using System;
using UnityEngine;

/// <summary>
/// A range of floats, set in the inspector.
/// </summary>
[Serializable]
public class MinMaxFloat
{
    [SerializeField]
    private float m_Min;
    [SerializeField]
    private float m_Max;

    public MinMaxFloat(float min, float max)
    {
        m_Min = min;
        m_Max = max;
    }

    public float Min { get { return m_Min; } }
    public float Max { get { return m_Max; } }

    /// <summary>
    /// A random value from Min to Max, both included.
    /// </summary>
    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(m_Min, m_Max);
    }
}
