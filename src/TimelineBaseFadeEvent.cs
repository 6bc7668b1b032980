/*
 * Base for timeline events that fade an alpha between m_AlphaRange.Min and Max and hand each value
 * to the subclass through OnFadeUpdate. The base event drives the first fade through OnUpdate and
 * OnDone. FADE_IN_OUT and FADE_OUT_IN add a second, reversed fade, timed here in frames by
 * m_SecondFadeFrames and advanced in OnTimelineUpdated. OnFadeDone comes at the end of the first
 * fade for single fades and at the end of the second for double ones.
 */
using UnityEngine;

public abstract class TimelineBaseFadeEvent : TimelineBaseEvent
{
    public enum eFadeType
    {
        FADE_IN,
        FADE_OUT,
        FADE_IN_OUT,
        FADE_OUT_IN,
    }

    [SerializeField]
    [Header("Fading")]
    protected eFadeType m_FadeType;

    private float m_SecondFrameCounter;
    private float m_Ratio2;

    [SerializeField] protected MinMaxFloat m_AlphaRange = new MinMaxFloat(0.0f, 1.0f);
    [SerializeField] private MinMaxInt m_SecondFadeFrames = new MinMaxInt(0, 1);

    #region Unity Methods
    protected TimelineBaseFadeEvent() { }
    #endregion

    #region Base Overrides
    public override void RefreshFrameCounter(float time)
    {
        base.RefreshFrameCounter(time);
        m_SecondFrameCounter = m_FrameRate * time;
    }

    public override void OnTimelineUpdated(float time)
    {
        base.OnTimelineUpdated(time);

        if (m_FadeType == eFadeType.FADE_IN || m_FadeType == eFadeType.FADE_OUT)
            return;

        // Once the counter reaches Max, later updates do nothing, so OnFadeDone fires once unless
        // RefreshFrameCounter sets the counter back.
        if (m_SecondFrameCounter >= m_SecondFadeFrames.Max)
            return;

        m_SecondFrameCounter = m_FrameRate * time;
        if (m_SecondFrameCounter >= m_SecondFadeFrames.Min)
        {
            // Ratio of frames into the window: rate 30, Min 15, Max 45 and time 1.25 give counter
            // 37.5 and ratio 22.5 / 30 = 0.75, so FADE_IN_OUT sets alpha at 0.25 of the range.
            m_Ratio2 = Mathf.Clamp01((m_SecondFrameCounter - m_SecondFadeFrames.Min) / (m_SecondFadeFrames.Max - m_SecondFadeFrames.Min));
            OnUpdateSecondFade(m_Ratio2);
        }

        if (m_SecondFrameCounter >= m_SecondFadeFrames.Max)
        {
            OnFadeDone();
        }
    }
    #endregion

    #region Public Methods
    public void SetTimeFrame(float secondFadeTime, float secondFadeStartTime, float firstFadeTime, float firstFadeStartTime = 0.0f)
    {
        SetTimeFrame(firstFadeTime, firstFadeStartTime);
        // Seconds become frames, rounded up: a start of 1.01 s at 30 fps gives Min 31, and a 0.5 s
        // fade gives Max 46.
        m_SecondFadeFrames.Min = Mathf.CeilToInt(secondFadeStartTime * m_FrameRate);
        m_SecondFadeFrames.Max = m_SecondFadeFrames.Min + Mathf.CeilToInt(secondFadeTime * m_FrameRate);
    }

    /// <summary>
    /// Applies the first fade at the given ratio without going through the timeline.
    /// </summary>
    public void IndependentUpdate(float ratio)
    {
        OnUpdate(ratio);
    }
    #endregion

    #region Base Event Overrides
    protected override void Initialize()
    {
        base.Initialize();

        // Enforces 0 <= Min < Max: Min 5 and Max 5 become Min 4, and a Max of 0 becomes 1.
        m_SecondFadeFrames.Min = Mathf.Max(0, m_SecondFadeFrames.Min);
        m_SecondFadeFrames.Max = Mathf.Max(1, m_SecondFadeFrames.Max);

        if (m_SecondFadeFrames.Min >= m_SecondFadeFrames.Max)
        {
            m_SecondFadeFrames.Min = m_SecondFadeFrames.Max - 1;
        }

        m_SecondFrameCounter = 0;
    }

    protected sealed override void OnUpdate(float ratio)
    {
        switch (m_FadeType)
        {
            case eFadeType.FADE_IN:
            case eFadeType.FADE_IN_OUT:
                LerpAlpha(ratio);
                break;
            case eFadeType.FADE_OUT:
            case eFadeType.FADE_OUT_IN:
                LerpAlpha(1.0f - ratio);
                break;
        }
    }

    protected sealed override void OnDone()
    {
        base.OnDone();

        switch (m_FadeType)
        {
            case eFadeType.FADE_IN:
            case eFadeType.FADE_OUT:
                OnFadeDone();
                break;
        }
    }
    #endregion

    #region Inherited class methods
    protected void OnUpdateSecondFade(float ratio)
    {
        switch (m_FadeType)
        {
            case eFadeType.FADE_IN_OUT:
                LerpAlpha(1.0f - ratio);
                break;
            case eFadeType.FADE_OUT_IN:
                LerpAlpha(ratio);
                break;
        }
    }

    protected void LerpAlpha(float ratio)
    {
        // Unclamped, so a ratio outside 0 to 1 gives an alpha beyond the range.
        OnFadeUpdate(Mathf.LerpUnclamped(m_AlphaRange.Min, m_AlphaRange.Max, ratio));
    }

    protected abstract void OnFadeUpdate(float alpha);

    protected virtual void OnFadeDone() { }
    #endregion
}
