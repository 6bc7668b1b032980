using UnityEngine;

/// <summary>
/// Shakes an object about its place at m_Magnitude for a time, or until told to stop; the object is
/// put back where it was.
/// </summary>
public class ShakeTransform : MonoBehaviour
{
    [SerializeField]
    private float m_Magnitude = 2f;

    [SerializeField]
    private float m_ShakeTime = 0.5f;

    private Transform m_Target;
    private Vector3 m_RestPosition;
    private float m_TimeLeft;

    public void Shake(GameObject target, float time)
    {
        StopShaking();
        m_Target = target.transform;
        m_RestPosition = m_Target.localPosition;
        m_TimeLeft = time;
    }

    /// <summary>
    /// Shakes this object for m_ShakeTime.
    /// </summary>
    public void Shake()
    {
        Shake(gameObject, m_ShakeTime);
    }

    public void StopShaking()
    {
        if (m_Target != null)
        {
            m_Target.localPosition = m_RestPosition;
            m_Target = null;
        }
        m_TimeLeft = 0f;
    }

    private void Update()
    {
        if (m_Target == null)
        {
            return;
        }

        m_TimeLeft -= Time.deltaTime;
        if (m_TimeLeft <= 0f)
        {
            StopShaking();
            return;
        }

        m_Target.localPosition = m_RestPosition + (Vector3)(Random.insideUnitCircle * m_Magnitude);
    }
}
