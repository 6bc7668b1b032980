/*
 * Delays the odd-indexed samples of each audio block by one block and leaves the even-indexed ones
 * as they are. With two interleaved channels, the second channel lags the first by one buffer.
 * When IsEnabled is false, audio passes through untouched.
 */
using UnityEngine;

public class SimulatedStereoAudio : MonoBehaviour
{
    protected float[] m_Buffer;

    protected float[] m_TempBuffer;

    [SerializeField]
    protected bool m_IsEnabled = true;

    public bool IsEnabled
    {
        get
        {
            return m_IsEnabled;
        }
        set
        {
            m_IsEnabled = value;
        }
    }

    protected void OnAudioFilterRead(float[] data, int channels)
    {
        if (m_IsEnabled)
        {
            // The first enabled call only allocates the buffers, so that block passes through
            // unchanged.
            if (m_Buffer == null)
            {
                m_Buffer = new float[data.Length];
                m_TempBuffer = new float[data.Length];
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    m_TempBuffer[i] = data[i];
                }
                for (int j = 1; j < data.Length; j += 2)
                {
                    data[j] = m_Buffer[j];
                }
                for (int j = 0; j < data.Length; j++)
                {
                    m_Buffer[j] = m_TempBuffer[j];
                }
            }
        }
    }
}
