using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine run on its owner that the holder can stop, whether or not it has finished.
/// </summary>
public class StoppableCoroutine
{
    private readonly MonoBehaviour m_Owner;
    private readonly Coroutine m_Coroutine;

    /// <summary>
    /// Starts the routine on the owner at once.
    /// </summary>
    public StoppableCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        m_Owner = owner;
        m_Coroutine = owner.StartCoroutine(routine);
    }

    /// <summary>
    /// Starts the routine on the owner, at once or (startNow false) from the next frame.
    /// </summary>
    public StoppableCoroutine(MonoBehaviour owner, IEnumerator routine, bool startNow) : this(owner, startNow ? routine : StartNextFrame(routine))
    {
    }

    private static IEnumerator StartNextFrame(IEnumerator routine)
    {
        yield return null;
        yield return routine;
    }

    /// <summary>
    /// Stops the routine; a routine already finished, or an owner already destroyed, is left as it is.
    /// </summary>
    public void Stop()
    {
        if (m_Owner != null && m_Coroutine != null)
        {
            m_Owner.StopCoroutine(m_Coroutine);
        }
    }
}
