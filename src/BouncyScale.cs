/*
 * Animates a target object's local scale through a serialized list of keyframes, each with a
 * duration, target scale and easing, starting from a fixed start scale. StartBounce resets the
 * scale, then either begins at once or arms a Timer whose completion calls DoStartBounce. From
 * then on Update advances m_Time and UpdateScale finds the active segment. Once the elapsed time
 * passes the sum of all durations, OnBounceDone snaps to the last keyframe and fires the done
 * callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BouncyScale : MonoBehaviour
{
	private Action m_OnBounceStart;
    private Action m_OnBounceDone;

    Timer m_Timer = new Timer(0,false);

    [SerializeField] 
    [Header("Item to Scale")]
    private GameObject m_ItemToScale;

    public GameObject ItemToScale
    {
        get
        {
            return m_ItemToScale;
        }
        set
        {
            m_ItemToScale = value;
        }
    }

    [SerializeField] 
    [Header("Start")]
    [Header("Bounce Properties")]
    private Vector3 m_StartScale;
	
    public Vector3 StartScale {get {return m_StartScale;} }

	[SerializeField]
	private float m_DefaultDelay = 0f;

    [SerializeField] 
    [Header("Dimensions")]
    private bool m_Is2D = true;

    [SerializeField]
    [Header("Bounces")]
	private List<BounceValue> m_BounceValues;

    [SerializeField]
    [Header("Pause Functionality")]
    protected bool m_IsHandlingPauseManager = true;

	private float m_Time = 0.0f;
	
	//------------------------------------------------------------------------------------------------------
	protected virtual void Update()
	{
        // Returning before the timer update freezes both a pending delay and a running bounce
        // while paused.
        if (PauseManager.Instance.IsPaused && m_IsHandlingPauseManager)
        {
            return;
        }

        m_Timer.Update();

        if (m_IsUpdatingBounce)
        {
            m_Time += Time.deltaTime;
            UpdateScale();
        }
    }

	//------------------------------------------------------------------------------------------------------
	public virtual void Initialize(bool initializeScale = false)
	{
        // BounceValue is a class, so forcing Scale.z to 1 here changes the stored list entries and
        // keeps every keyframe's z at 1 for 2D objects.
        if (m_Is2D)
        {
            m_StartScale.z = 1;

            foreach (BounceValue value in m_BounceValues)
            {
                value.Scale.z = 1;
            }
        }

		if(m_ItemToScale != null && initializeScale)
		{
            m_ItemToScale.transform.localScale = m_StartScale;
		}
	}

    //------------------------------------------------------------------------------------------------------
    public virtual void StartBounce(Action onBounceDone = null, Action onBounceStart = null)
    {
        StartBounce(m_DefaultDelay, onBounceDone, onBounceStart);
    }

    //------------------------------------------------------------------------------------------------------
    public virtual void StartBounce(float delay, Action onBounceDone = null, Action onBounceStart = null)
    {
        m_OnBounceDone = onBounceDone;
        m_OnBounceStart = onBounceStart;

        // The scale resets to the start value even when a delay follows, so the object holds its
        // start size while waiting.
        m_ItemToScale.transform.localScale = m_StartScale;
        if (delay <= 0)
        {
            DoStartBounce();
            return;
        }

        // Stops a bounce already running so it doesn't keep animating during the new delay.
        m_IsUpdatingBounce = false;
        m_Timer.m_OnDone = DoStartBounce;
        m_Timer.Start(delay);
    }

    public void StopBounce(bool forceToFinalScale)
    {
        m_Timer.Stop();
        m_IsUpdatingBounce = false;
        m_OnBounceStart = null;
        m_OnBounceDone = null;
        
        if (forceToFinalScale && m_BounceValues.Count > 0)
        {
            m_ItemToScale.transform.localScale = m_BounceValues[m_BounceValues.Count-1].Scale;
        }
    }

    protected virtual void DoStartBounce()
    {
        if (m_OnBounceStart != null)
        {
            m_OnBounceStart();
        }

        m_Time = 0;
        m_IsUpdatingBounce = true;
    }

    //-----------------------------------------------------------------------------
    // Callbacks
    //-----------------------------------------------------------------------------
    protected void OnBounceDone()
    {
        if (m_BounceValues.Count > 0)
        {
            m_ItemToScale.transform.localScale = m_BounceValues[m_BounceValues.Count - 1].Scale;
        }

		m_IsUpdatingBounce = false;

        if (m_OnBounceDone != null)
        {
            // The callback is cleared before it runs, so a callback that starts a new bounce keeps
            // the new done callback it just set.
            Action temp = m_OnBounceDone;
            m_OnBounceDone = null;
            temp();
        }
    }

    private bool m_IsUpdatingBounce = false;
	private float m_TempTime;
	private float m_TempRatio;
	private Vector3 m_PreviousScale = Vector3.zero;
	private void UpdateScale()
	{
        // Each frame rescans the list from the start, and m_TempTime accumulates segment end times
        // until m_Time falls inside one. With durations 0.2 and 0.3 and m_Time 0.35, the first
        // segment is skipped and m_TempTime becomes 0.2. The second segment then uses progress
        // 0.15 / 0.3 = 0.5, eased, to lerp from the first keyframe's scale to the second's.
        m_TempTime = 0;

		m_PreviousScale = m_StartScale;
		for (int i = 0; i < m_BounceValues.Count; i++)
		{
			if (m_Time < m_TempTime + m_BounceValues[i].TimeToBounce)
			{
				m_TempRatio = InterpolateValue.GetValue(m_BounceValues[i].Easing, (m_Time - m_TempTime) / m_BounceValues[i].TimeToBounce, 1, 0);
				m_ItemToScale.transform.localScale = Vector3.Lerp(m_PreviousScale, m_BounceValues[i].Scale, m_TempRatio);
				return;
			}

			m_PreviousScale = m_BounceValues[i].Scale;
            m_TempTime += m_BounceValues[i].TimeToBounce;
		}

        // Reached only when m_Time is past the total duration, or at once when the list is empty.
        OnBounceDone();
    }

    public bool IsUpdating { get { return m_IsUpdatingBounce; } }

    //------------------------------------------------------------------------------------------------------
    // Bounces
    //------------------------------------------------------------------------------------------------------

    [Serializable]
	private class BounceValue
	{
		public float TimeToBounce;
		public Vector3 Scale = Vector3.zero;
		public InterpolateValue.EaseType Easing = InterpolateValue.EaseType.QuadIn;
	}

    public float DefaultDelay { get { return m_DefaultDelay; } }

    /// <summary>
    /// Sum of all segment durations, which is the elapsed time at which UpdateScale ends the
    /// bounce; the start delay isn't included.
    /// </summary>
    public float TotalTime
    {
        get
        {
            float time = 0.0f;

            for(int i = 0; i < m_BounceValues.Count; i++)
            {
                time += m_BounceValues[i].TimeToBounce;
            }

            return time;
        }
    }
}
