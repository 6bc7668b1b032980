using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A panel that slides between its displayed position and its hidden one (the displayed position
/// plus m_HiddenPositionDiff) in m_AnimationDuration seconds, and tells when a slide is done.
/// </summary>
public class UIPanel : MonoBehaviour
{
    public float m_AnimationDuration = 0.3f;

    public Vector3 m_HiddenPositionDiff = Vector3.zero;

    // the answer is true when the panel ends hidden
    public event Action<bool> PanelAnimationComplete;

    public Vector3 DisplayedPosition { get; set; }

    // slides the panel in; resetPosition first puts it at the hidden place
    public void Show(bool isAnimated, bool notify, bool resetPosition)
    {
        Slide(DisplayedPosition + m_HiddenPositionDiff, DisplayedPosition, false, isAnimated, notify, resetPosition);
    }

    // slides the panel out; resetPosition first puts it at the displayed place
    public void Hide(bool isAnimated, bool notify, bool resetPosition)
    {
        Slide(DisplayedPosition, DisplayedPosition + m_HiddenPositionDiff, true, isAnimated, notify, resetPosition);
    }

    private void Slide(Vector3 from, Vector3 to, bool isHidden, bool isAnimated, bool notify, bool resetPosition)
    {
        StopAllCoroutines();
        if (resetPosition)
        {
            transform.position = from;
        }

        if (isAnimated && gameObject.activeInHierarchy)
        {
            StartCoroutine(SlideTo(to, isHidden, notify));
        }
        else
        {
            OnSlideDone(to, isHidden, notify);
        }
    }

    private IEnumerator SlideTo(Vector3 to, bool isHidden, bool notify)
    {
        Vector3 from = transform.position;
        for (float time = 0f; time < m_AnimationDuration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, time / m_AnimationDuration);
            yield return null;
        }

        OnSlideDone(to, isHidden, notify);
    }

    private void OnSlideDone(Vector3 to, bool isHidden, bool notify)
    {
        transform.position = to;
        if (notify && PanelAnimationComplete != null)
        {
            PanelAnimationComplete(isHidden);
        }
    }
}
