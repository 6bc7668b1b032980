using TelraTia.Voiceovers.VoiceoverResources;
using PocketPonies.Overworld;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Map.FTUX
{
	/*
 	* Keeps a list of map locations.
 	*   - automatically animate the map view to the next location
 	*   - location reveals .
 	*/
	public class MapFTUXController : MonoBehaviour
	{
		/// <summary>
		/// Speed factors scale MapCameraScrollController's auto-scroll speed; the return trip is
		/// slower, 0.04 against 0.05.
		/// </summary>
		private const float AUTO_SCROLL_SPEED_FACTOR = 0.05f;
		private const float REVERSE_AUTO_SCROLL_SPEED_FACTOR = 0.04f;
		private const float REVERSE_SCROLL_WAIT_TIME = 1f;
		/// <summary>
		/// Hints show or hide once a leg passes 30% of its eased progress, not on arrival.
		/// </summary>
		private const float SHOW_HIDE_RATIO_PERCENTAGE = 0.3f;

		private const string LOCALIZED_KEY = "FTUX_MAP_ICONS";

		// Map FTUX components
		[SerializeField] private MapCameraScrollController m_MapScroller;
		[SerializeField] private NavigationHintIconController m_NavigationHintController;
		[SerializeField] private BezierPath m_Path;
		[SerializeField] private List<MainMenuMapLocation> m_MapLocations = new List<MainMenuMapLocation>();
		[SerializeField] private List<InterpolateValue.EaseType> m_EaseTypes = new List<InterpolateValue.EaseType>();

		// Timer for reversing the ftux
		private Timer m_ReverseScrollWaitTimer = new Timer(0f, false);

		// Bool to start up FTUX
		private bool m_IsStarted;

		// Map FTUX attributes
		private int m_NextScrollTarget;
		private int m_EaseTypeIndex;
		private bool m_IsReverseScroll;
		private bool m_HasHiddenIcon;

		// Action delegates
		private Action<bool> m_OnFTUXDoneAction;

		void Update()
		{
			if(m_ReverseScrollWaitTimer != null)
			{
				m_ReverseScrollWaitTimer.Update();
			}

			// Activate next icon once MapScroller's ratio reaches a certain percentage
			if (m_IsStarted && m_MapScroller.AutoScrollRatio > SHOW_HIDE_RATIO_PERCENTAGE)
			{
				// Forward
				if (m_IsReverseScroll == false)
				{
					// Called every frame past the threshold; ShowHint only creates an icon when
					// the location has none.
					ShowHint();
				}
				// Else it is reverse
				else
				{
					HideHint();
				}
			}
		}

		public void PlayMapFTUX(Action<bool> onDoneFTUX)
		{
			m_OnFTUXDoneAction = onDoneFTUX;

			// Start FTUX
			m_IsStarted = true;

			// Pre Calculate Points
			m_Path.PreCalculatePoints();

			// Activate first icon hint
			ShowHint();

			// Move towards the first location
			ScrollToNextLocation(m_EaseTypes[m_EaseTypeIndex], ArrivedAtTarget);

			GameEvents.Fire(GameEvent.OnMapFTUXBegin, this);
		}

		private void ScrollToNextLocation(InterpolateValue.EaseType easeType, System.Action onDone)
		{
			if(m_IsReverseScroll)
			{
				m_MapScroller.AutoScrollTo(m_MapLocations[m_NextScrollTarget].ScrollToTarget, onDone, REVERSE_AUTO_SCROLL_SPEED_FACTOR, easeType);
			}
			else
			{
				m_MapScroller.AutoScrollTo(m_MapLocations[m_NextScrollTarget].ScrollToTarget, onDone, AUTO_SCROLL_SPEED_FACTOR, easeType);
			}
		}

		// Once Bezier path has arrived, continue showing all map areas
		private void ArrivedAtTarget()
		{
			// Advanced on every arrival in both directions.
			m_EaseTypeIndex++;

			// Reverse scroll
			if(m_IsReverseScroll)
			{
				// Walks back to index 0, resetting the hidden flag so each location's icon can be
				// hidden once.
				if(m_NextScrollTarget > 0)
				{
					m_NextScrollTarget--;
					m_HasHiddenIcon = false;
					ScrollToNextLocation(m_EaseTypes[m_EaseTypeIndex], ArrivedAtTarget);
				}
				// Start sequence for start area
				else
				{
					StartSequenceForStartArea();
				}
				
			}
			// Forward scroll
			else
			{
				if(m_NextScrollTarget < m_MapLocations.Count - 1)
				{
					m_NextScrollTarget++;
					ScrollToNextLocation(m_EaseTypes[m_EaseTypeIndex], ArrivedAtTarget);
				}
				// After Reaching the end start a stay for a sec and reverse
				else
				{
					// Pauses one second at the last location before the return trip.
					m_ReverseScrollWaitTimer = new Timer(REVERSE_SCROLL_WAIT_TIME, false);
					m_ReverseScrollWaitTimer.m_OnDone = ReverseScroll;
					m_ReverseScrollWaitTimer.Start();
				}
				
			}
		}

		private void ReverseScroll()
		{
			// Hide hint and reverse the scrolling
			m_IsReverseScroll = true;
			// The return leg starts only after the hide animation calls back; at index 0 HideHint
			// does nothing and never calls back.
			HideHint(delegate
			{
				ScrollToNextLocation(m_EaseTypes[m_EaseTypeIndex], ArrivedAtTarget);
			});
		}
		
		// Show any hints
		private void ShowHint()
		{			
			if (m_MapLocations[m_NextScrollTarget].NavHint == null)
			{
				// Let the map location create a hint
				m_MapLocations[m_NextScrollTarget].SetIcon(m_NavigationHintController, true);
			}
		}

		private void HideHint(Action onDone = null)
		{
			// The first location's icon is never hidden, and each icon is hidden at most once per
			// leg.
			if (m_NextScrollTarget > 0 && m_HasHiddenIcon == false)
			{
				// hide icon
				m_MapLocations[m_NextScrollTarget].HideIcon(onDone);
				m_HasHiddenIcon = true;
			}
		}

		private void StartSequenceForStartArea()
		{
			//Start start area sequence
			if (m_MapLocations[0].TryStartReveal(PlayFinalVO) == false)
			{
				PlayFinalVO();
			}
		}

		private void PlayFinalVO()
		{
			Action<VoiceoverResource> doneAction = OnDoneFTUX;
			GameEvents.Fire(GameEvent.OnMapFTUXEnd, this, doneAction);
		}

		private void OnDoneFTUX(VoiceoverResource voResource)
		{
			// Marked complete only after the voiceover finishes.
			SaveManager.Instance.IsMapFTUXComplete = true;
			m_IsStarted = false;
			if (m_OnFTUXDoneAction != null)
			{
				m_OnFTUXDoneAction.Invoke(true);
			}
		}
	}
}
