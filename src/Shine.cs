using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A shine swept once across what it lies over: after the delay it moves from m_StartPos to m_EndPos
/// (local positions) in m_TimeToShine seconds, then calls back.
/// </summary>
public class Shine : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_StartPos = Vector3.zero;

    [SerializeField]
    private Vector3 m_EndPos = Vector3.zero;

    [SerializeField]
    private float m_TimeToShine = 1f;

    public void StartShine(float delay, Action onDone = null)
    {
        StopAllCoroutines();
        StartCoroutine(Sweep(delay, onDone));
    }

    private IEnumerator Sweep(float delay, Action onDone)
    {
        transform.localPosition = m_StartPos;
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        for (float time = 0f; time < m_TimeToShine; time += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(m_StartPos, m_EndPos, time / m_TimeToShine);
            yield return null;
        }

        transform.localPosition = m_EndPos;
        if (onDone != null)
        {
            onDone();
        }
    }
}
