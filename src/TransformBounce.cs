/*
 * Moves an object through a list of local positions, one eased segment after another, after an
 * optional delay. StartBounce places the object at the start position and either begins at once or
 * arms a timer. Update then advances the elapsed time, and UpdatePosition finds the current
 * segment and interpolates within it. When the last segment ends, the object snaps to the final
 * position and the done callback runs once. While PauseManager reports paused, both the delay and
 * the motion stop unless pause handling is turned off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransformBounce : MonoBehaviour {
	
	private Timer m_Timer = new Timer(0, false);
	private Action m_OnBounceStart = null;
	private Action m_OnBounceDone = null;

	#region EXPOSED VARIABLES

	[Header("Item to Move")]
	[SerializeField] private GameObject m_ItemToMove;
	public GameObject ItemToMove {
		get { return m_ItemToMove; }
		set { m_ItemToMove = value; }
	}

	[Header("Bounce Properties")]
	
	[Header("Start")]
	[SerializeField] private Vector3 m_StartPosition;
	public Vector3 StartPosition { get {
		return m_StartPosition; } }
	[SerializeField] private float m_DefaultDelay;

	[Header("Bounces")]
	[SerializeField] private List<BounceValue> m_BounceValues = null; 

	[Header("Pause Functionality")]
	[SerializeField] private bool m_IsHandlingPauseManager = true;

	#endregion

	#region PRIVATE VARIABLES

	/// <summary>
	/// Seconds since the motion began; the start delay is not counted.
	/// </summary>
	private float m_Time = 0f;
	private bool m_IsUpdatingBounce = false;

	#endregion

	#region PROPERTIES

	public bool IsUpdating
	{
		get { return m_IsUpdatingBounce; }
	}

	/// <summary>
	/// Sum of the segment durations, excluding any start delay.
	/// </summary>
	public float TotalTime
	{
		get
		{
			float totalBounceTime = 0f;

			for (int n = 0; n < m_BounceValues.Count; ++n) {
				totalBounceTime += m_BounceValues [n].TimeToBounce;
			}

			return totalBounceTime;
		}
	}

	#endregion

	#region INITIALIZATION

	protected virtual void Update()
	{
		// Returning before m_Timer.Update also freezes a pending start delay while paused.
		if(PauseManager.Instance.IsPaused && m_IsHandlingPauseManager)
			return;
		
		m_Timer.Update ();

		if (m_IsUpdatingBounce == false)
			return;

		m_Time += Time.deltaTime;
		UpdatePosition ();
	}

	public virtual void Initialize() 
	{
		if (m_ItemToMove != null)
			m_ItemToMove.transform.localPosition = m_StartPosition;
	}

	/// <summary>
	/// Moves the start point without repositioning the object. With adjustFirstBounceTime the first
	/// segment's duration scales by the ratio of distances, so its speed stays the same: for
	/// example, 0.4 s over 8 units becomes 0.2 s from a start 4 units away. The scaled value is
	/// written back into the list, so it carries into later calls.
	/// </summary>
	public virtual void Initialize(Vector3 startPosition, bool adjustFirstBounceTime) 
	{
		if(adjustFirstBounceTime)	m_BounceValues[0].TimeToBounce *= (Vector3.Distance(startPosition, m_BounceValues[0].Position)/ (Vector3.Distance(m_StartPosition, m_BounceValues[0].Position)));
		m_StartPosition = startPosition;
		
		
	}

	#endregion
	
	#region UPDATERS

	public virtual void StartBounce(Action onBounceDone = null, Action onBounceStart = null)
	{
		StartBounce(m_DefaultDelay, onBounceDone, onBounceStart);
	}

	public virtual void StartBounce(float delay, Action onBounceDone = null, Action onBounceStart = null)
	{
		m_OnBounceDone = onBounceDone;
		m_OnBounceStart = onBounceStart;

		// Set before any delay so the object waits at the start point.
		m_ItemToMove.transform.localPosition = m_StartPosition;

		if (delay <= 0f) {
			DoStartBounce ();
		} else {
			m_IsUpdatingBounce = false;
			m_Timer.m_OnDone = DoStartBounce;

			m_Timer.Start (delay);
		}
	}

	/// <summary>
	/// Clears both callbacks, so a stopped bounce never reports done.
	/// </summary>
	public void StopBounce(bool forceToFinalPosition)
	{
		m_Timer.Stop ();
		m_IsUpdatingBounce = false;

		m_OnBounceStart = null;
		m_OnBounceDone = null;

		if (forceToFinalPosition && m_BounceValues.Count > 0)
			m_ItemToMove.transform.localPosition = m_BounceValues [m_BounceValues.Count - 1].Position;
	}

	protected void OnBounceDone()
	{
		if (m_BounceValues.Count > 0)
			m_ItemToMove.transform.localPosition = m_BounceValues [m_BounceValues.Count - 1].Position;

		m_IsUpdatingBounce = false;

		// The callback is cleared before it is invoked, so a handler that starts another bounce
		// keeps its new callback.
		if (m_OnBounceDone != null) {
			var handler = m_OnBounceDone;
			m_OnBounceDone = null;
			handler ();
		}
	}

	//Private Functions
	private void DoStartBounce()
	{
		if (m_OnBounceStart != null) {
			m_OnBounceStart ();
		}

		m_Time = 0;
		m_IsUpdatingBounce = true;
	}

	private Vector3 m_PreviousPosition = Vector3.zero;
	private float m_TempTime;
	private float m_TempRatio;
	/// <summary>
	/// Walks the segments while summing their durations. For example, durations 0.2 and 0.3 with
	/// m_Time 0.35 skip the first segment and land in the second at (0.35 - 0.2) / 0.3 = 0.5. That
	/// ratio is eased by the segment's Easing and used to lerp between the first and second
	/// positions. Past the last segment, or with an empty list, the bounce finishes.
	/// </summary>
	private void UpdatePosition()
	{
		m_TempTime = 0f;
		m_PreviousPosition = m_StartPosition;

		for (int n = 0; n < m_BounceValues.Count; ++n) {
			if (m_Time < m_TempTime + m_BounceValues [n].TimeToBounce) {
				m_TempRatio = InterpolateValue.GetValue (m_BounceValues [n].Easing, (m_Time - m_TempTime) / m_BounceValues [n].TimeToBounce, 1, 0);

				m_ItemToMove.transform.localPosition = Vector3.Lerp (m_PreviousPosition, m_BounceValues [n].Position, m_TempRatio);
				return;
			} else {
				m_PreviousPosition = m_BounceValues [n].Position;
				m_TempTime += m_BounceValues [n].TimeToBounce;
			}
		}

		OnBounceDone ();
	}

	#endregion

	/// <summary>
	/// One segment: its duration, its target local position, and its ease type, which defaults to
	/// QuadIn.
	/// </summary>
	[System.Serializable]
	private class BounceValue
	{
		public float TimeToBounce;
		public Vector3 Position = Vector3.zero;
		public InterpolateValue.EaseType Easing = InterpolateValue.EaseType.QuadIn;
	}
}
