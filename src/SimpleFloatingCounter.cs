/*
 * Shows a signed amount in m_Text, then a coroutine moves the object from its resting local
 * position up by m_Rise over m_Duration seconds and hides it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A number that shows a change ("+3", "-2"), floats up by m_Rise over m_Duration seconds and hides.
/// </summary>
public class SimpleFloatingCounter : MonoBehaviour
{
    [SerializeField]
    private BoundedText m_Text;

    [SerializeField]
    private Vector3 m_Rise = new Vector3(0f, 20f, 0f);

    [SerializeField]
    private float m_Duration = 1f;

    private Vector3 m_StartPosition;
    private Coroutine m_Floating;

    public void Play(int amount)
    {
        // A call made mid-float stops the old run and snaps back first, so the new start is the
        // resting spot and not a half-risen one.
        if (m_Floating != null)
        {
            StopCoroutine(m_Floating);
            transform.localPosition = m_StartPosition;
        }

        m_StartPosition = transform.localPosition;
        m_Text.UpdateText(amount < 0 ? amount.ToString() : "+" + amount);
        gameObject.SetActive(true);
        m_Floating = StartCoroutine(Float());
    }

    private IEnumerator Float()
    {
        // With an m_Duration of 0 or less the loop never runs and the counter hides at once.
        for (float time = 0f; time < m_Duration; time += Time.deltaTime)
        {
            transform.localPosition = m_StartPosition + m_Rise * (time / m_Duration);
            yield return null;
        }

        transform.localPosition = m_StartPosition;
        m_Floating = null;
        gameObject.SetActive(false);
    }
}
