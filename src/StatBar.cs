/*
 * Extends the progress bar so a stat's bar length reflects its maximum relative to the highest
 * attainable value. Child elements tagged Element get a red channel proportional to the current
 * value. A counter shows the value in a colour that switches when the bar is full. Initialize must
 * run before value updates, since it collects the tinted elements and the counter's text mesh.
 */
using System;
using System.Collections.Generic;

using UnityCommon.Tools;

using UnityEngine;

public class StatBar : ProgressBar
{
    [SerializeField]
    [Header("Max Bar")]
    private Transform m_EmptyBar;
    private float m_InitialScale_EmptyBar;
    private float m_InitialScale_CentreBar;
    private bool m_AreInitialized;

    [Header("Value Counter")]
    [SerializeField]
    protected BoundedText m_StatCounter;
    protected TextMesh m_CounterMesh;

    protected readonly Color32 MAX_VALUE_COLOR = new Color32(247, 232, 91, 255);
    protected Color m_DefaultCounterColor = Color.white;

    private List<AlriLix> m_ColourRampedSprites = new List<AlriLix>();
    private Color m_TempColour;
    private float m_MaxAttainable;

    public void Initialize(int maxValue, int currentValue, int maxAttainable, Action onTargetReached = null)
    {
        m_MaxAttainable = maxAttainable;

        if(m_EmptyBar != null)
        {
            // The original widths are captured once, so repeated Initialize calls scale from them
            // rather than compounding.
            if (!m_AreInitialized)
            {
                m_InitialScale_EmptyBar = m_EmptyBar.localScale.x;
                m_InitialScale_CentreBar = m_Centre.localScale.x;
                m_AreInitialized = true;
            }

            // For example, maxValue 50 and maxAttainable 100 give a ratio of 0.5, halving both
            // widths.
            var ratio = (maxValue / (float)maxAttainable);
            var scale = m_EmptyBar.localScale;
            scale.x = m_InitialScale_EmptyBar * ratio;
            m_EmptyBar.localScale = scale;

            scale = m_Centre.localScale;
            scale.x = m_InitialScale_CentreBar * ratio;
            m_Centre.localScale = scale;

            Reinitialize();
        }

        GetComponentsInChildren<AlriLix>(true, m_ColourRampedSprites);
        // Only children tagged Element, inactive ones included, are tinted.
        m_ColourRampedSprites.RemoveAll(x => !x.gameObject.CompareTag("Element"));
        m_CounterMesh = m_StatCounter.GetComponent<TextMesh>();

        Initialize(maxValue, onTargetReached, currentValue);
    }

    protected override void OnValueUpdated(float currentRatio)
    {
        base.OnValueUpdated(currentRatio);

        for (int i = 0; i < m_ColourRampedSprites.Count; i++)
        {
            // our red value is a direct lerp between current sp and max attainable sp
            m_TempColour = m_ColourRampedSprites[i].color;
            // For example, CurrentValue 30 with m_MaxAttainable 100 sets red to 0.3.
            m_TempColour.r = CurrentValue / m_MaxAttainable;
            m_ColourRampedSprites[i].color = m_TempColour;
        }

        UpdateCounter(currentRatio);
        UpdateCounterColor();
    }

    protected virtual void UpdateCounter(float currentRatio)
    {
        m_StatCounter.UpdateText(CurrentValue.ToString());
    }

    protected void UpdateCounterColor()
    {
        // Full bars use MAX_VALUE_COLOR; other bars use the default colour, which subclasses may
        // change.
        m_CounterMesh.color = IsFull ? MAX_VALUE_COLOR : m_DefaultCounterColor;
    }
}
