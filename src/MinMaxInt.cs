using System;
using UnityEngine;

/// <summary>
/// A range of ints, both ends included, set in the inspector or by code.
/// </summary>
[Serializable]
public class MinMaxInt
{
    [SerializeField]
    private int m_Min;
    [SerializeField]
    private int m_Max;

    public MinMaxInt()
    {
    }

    public MinMaxInt(int min, int max)
    {
        m_Min = min;
        m_Max = max;
    }

    public int Min { get { return m_Min; } set { m_Min = value; } }
    public int Max { get { return m_Max; } set { m_Max = value; } }
}
