using UnityEngine;

/*
 * Will handle panning/map and limiting the scroll to camera bounds.
 * 
 */
public class MapCameraScrollController : Subject, ITouchable
{
	// Touch components
	private TouchableComponent m_TouchableComponent;

	// Camera view dimensions
	private Vector2 m_CameraDimensions;

	// Scrolling property access
	public bool IsScrolling 
	{
		get
		{
			return m_IsScrolling;
		}
	}

	// Scrolling attributes
	private float IS_SCROLLING_THREASHOLD = 15f;
	[SerializeField] private float m_ScrollSpeed = 300f;
	[SerializeField] private float m_ScrollVelocityDampeningFactor = 0.001f;
	private bool m_UseMomentum;
	private bool m_IsScrolling;

	// Touch attributes
	private Vector3 m_LastTouchPosition;
	private Vector3 m_CurrentTouchPosition;
	private Vector3 m_InitialTouchPosition;
	private Vector3 m_CameraTouchDifference;
	private Vector3 m_ScrollDirection;

	// Camera attributes
	private Vector3 m_NewCameraPosition;
	private Camera m_MainCamera;

	// Scroll velocity touch attributes
	private float m_TouchStartTime;
	private float m_TouchEndTime;
	private float m_ScrollVelocity;

	// Map collider that make focus area on map
	[SerializeField] private MeshRenderer m_MapCollider;

	// Ambience background that needs to follow the camera attributes
	[SerializeField] private GameObject m_Ambience;

	// AutoScroll attributes
	private bool m_IsAutoScrolling;
	private Vector3 m_AutoScrollTargetPosition;
	private System.Action m_OnAutoScrollDone;
	private float m_Time;
	private float m_Ratio;
	[SerializeField] private float m_AutoScrollSpeed = 1000f;
	private float m_AutoScrollSpeedFactor = 1f;
	private Vector3 m_NewCamPosition;
	private InterpolateValue.EaseType m_EasyType;

	// Ambience attributes
	private Vector3 m_NewAmbiencePosition;

	// Public scroll Ratio
	public float AutoScrollRatio
	{
		get
		{
			return m_Ratio;
		}
	}

	// Update()
	void Update()
	{
		// Apply momentum after each drag
		if (m_UseMomentum)
		{
			// Move the camera and apply momentum
			MoveTo(m_LastTouchPosition + m_CameraTouchDifference);
			// Each frame the momentum target advances by the fading velocity along the release
			// direction, so the camera glides and slows to a stop.
			m_LastTouchPosition += m_ScrollDirection * m_ScrollVelocity;
			// Velocity falls linearly by m_ScrollSpeed per second; at the default 300 a velocity
			// of 3 reaches zero after 0.01s.
			m_ScrollVelocity -= m_ScrollSpeed * Time.deltaTime;

			// Turn off scroll when scroll velocity is just 0;
			if (m_ScrollVelocity < 0f)
			{
				m_UseMomentum = false;
			}
		}

		// Animate the camera's auto reveal
		if (m_IsAutoScrolling == true)
		{
			// m_Time reaches 1 after 1 / (m_AutoScrollSpeed * factor) seconds; with the default
			// 1000 and factor 0.05 that is 0.02s.
			m_Time += m_AutoScrollSpeed * m_AutoScrollSpeedFactor * Time.deltaTime;
			m_Ratio = InterpolateValue.GetValue(m_EasyType, Mathf.Clamp01(m_Time), 1f, 0);
			// Lerps from the current camera position, not the start, so each frame closes a
			// further fraction of what remains and the motion eases in on top of the ease curve.
			m_NewCamPosition = Vector2.Lerp(m_MainCamera.transform.position, m_AutoScrollTargetPosition, m_Ratio);
			MoveTo(m_NewCamPosition);

			// Once camera position value has reached its destination, end auto scrolling
			if(m_AutoScrollTargetPosition == m_MainCamera.transform.position)
			{
				OnAutoScrollDone();
			}
		}
	}

	public void Initialize()
	{
		// Create and register touch component
		m_TouchableComponent = new TouchableComponent(this, false);
		// Multiple touches are handled and earlier touches are cancelled so a second finger does
		// not start a competing drag.
		m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface6);
		m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = true;
		m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches = true;

		// Access scene's MainCamera
		m_MainCamera = CameraManager.Instance.MainCamera;

		// Calculate camera space
		m_CameraDimensions = new Vector2(m_MainCamera.orthographicSize * 2 * m_MainCamera.aspect, m_MainCamera.orthographicSize * 2);

		// Make sure camera is snapped back to bounds if outside playable bounds
		MoveTo(Vector3.zero);
	}

	#region ITouchable implementation
	public bool OnTouchBegan(TouchEvent evt)
	{
		// Set values to default for touch
		m_UseMomentum = false;

		// Get position where the touch started
		m_InitialTouchPosition = TouchToWorldPosition(evt);

		// Record the difference between the camera and the touch position
		m_CameraTouchDifference = m_MainCamera.transform.position - m_InitialTouchPosition;

		// Adjust the camera position to the difference when the touch had started
		MoveTo(m_InitialTouchPosition + m_CameraTouchDifference);

		// Return true for touch manager to continue tracking touch movement
		return true;
	}

	public void OnTouchMoved(TouchEvent evt)
	{
		// Get Current Touch Position relative to the initial touch
		m_CurrentTouchPosition = TouchToWorldPosition(evt);
		// The touch is mirrored around the initial touch, so the camera moves opposite to the
		// finger and the map follows it.
		m_CurrentTouchPosition = m_InitialTouchPosition + (m_InitialTouchPosition - m_CurrentTouchPosition);

		// Refreshed on every move, so the velocity is measured only over the time since the last
		// move event, not the whole drag.
		m_TouchStartTime = Time.time;

		// Drag the map behind the touch
		MoveTo(m_CurrentTouchPosition + m_CameraTouchDifference);

		// If touch distance traveled is past a threshold, start scrolling
		if (evt.deltaPosition.magnitude > IS_SCROLLING_THREASHOLD)
		{
			m_IsScrolling = true;
		}
	}

	public void OnTouchEnded(TouchEvent evt)
	{
		// Get Last Touch Position relative to the initial touch
		m_LastTouchPosition = TouchToWorldPosition(evt);
		// Mirrored in the same way as OnTouchMoved so both points share one space.
		m_LastTouchPosition = m_InitialTouchPosition + (m_InitialTouchPosition - m_LastTouchPosition);

		// Calculate touch direction with end touch - last movement touch
		m_ScrollDirection = (m_LastTouchPosition - m_CurrentTouchPosition).normalized;

		// Record end touch time
		m_TouchEndTime = Time.time;

		// Update scroll velocity with dampening factor and touch position
		m_ScrollVelocity = ((m_CurrentTouchPosition - m_LastTouchPosition).magnitude / (m_TouchEndTime - m_TouchStartTime)) * m_ScrollVelocityDampeningFactor;
		m_UseMomentum = true;

		m_IsScrolling = false;
	}
	#endregion

	#region Map interface
	/// <summary>
	/// The target is clamped once here, so a location near an edge scrolls only as far as the
	/// bounds allow.
	/// </summary>
	public void AutoScrollTo(Vector3 position, System.Action onScrollDone, float scrollSpeedFactor = 1f, InterpolateValue.EaseType easeType = InterpolateValue.EaseType.Linear)
	{
		// Stop any touch interference
		m_UseMomentum = false;

		// Set Time
		m_Time = 0f;

		// Auto Scroll
		m_AutoScrollSpeedFactor = scrollSpeedFactor;
		m_EasyType = easeType;
		m_IsAutoScrolling = true;
		// Setting this after m_Time is reset lets Update start the new ease from zero.
		m_AutoScrollTargetPosition = ClampPosition(position);

		// Save off Callback
		m_OnAutoScrollDone = onScrollDone;
	}

	public void SnapTo(Vector3 position)
	{
		MoveTo(position);
	}
	#endregion

	#region Private_Implementation
	private void MoveTo(Vector3 position)
	{
		// Clamp position so that camera does not go outside its bounds
		m_NewCameraPosition = ClampPosition(position);

		// Move main camera
		m_MainCamera.transform.position = m_NewCameraPosition;

		// Scroll the ambience with the main camera
		if (m_Ambience != null)
		{
			m_NewAmbiencePosition = m_NewCameraPosition;

			// Don't touch z coordinate
			m_NewAmbiencePosition.z = m_Ambience.transform.position.z; 

			// set new position
			m_Ambience.transform.position = m_NewAmbiencePosition;
		}
	}

	// Will limit camera position to its bounds
	private Vector3 ClampPosition(Vector3 position)
	{
		// Clamp inside Camera area
		Vector3 clampedPosition = position;
		// Keeps the whole view inside the collider's bounds; if the map is smaller than the view
		// on an axis, min exceeds max and Mathf.Clamp returns the min bound.
		clampedPosition.x = Mathf.Clamp(clampedPosition.x, (m_MapCollider.bounds.min.x + (m_CameraDimensions.x / 2)), (m_MapCollider.bounds.max.x - (m_CameraDimensions.x / 2)));
		clampedPosition.y = Mathf.Clamp(clampedPosition.y, (m_MapCollider.bounds.min.y + (m_CameraDimensions.y / 2)), (m_MapCollider.bounds.max.y - (m_CameraDimensions.y / 2)));
		// Depth is always kept at the camera's current z so moves never change it.
		clampedPosition.z = m_MainCamera.transform.position.z;

		return clampedPosition;
	}

	// Convert touch event position to world position
	private Vector3 TouchToWorldPosition(TouchEvent evt)
	{
		return CameraManager.Instance.GUICamera.ScreenToWorldPoint(evt.position);
	}

	private void OnAutoScrollDone()
	{
		m_IsAutoScrolling = false;

		// Set back to default
		m_Ratio = 0f;

		if (m_OnAutoScrollDone != null)
		{
			m_OnAutoScrollDone();
		}
	}
	#endregion
}
