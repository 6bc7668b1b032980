using System.Collections.Generic;
using UnityEngine;

/*
 * State where the result of a new gem, which may or may not unlock a new location happens after the first time level completion FTUX.
 * This may or may not trigger a new location reveal.
 */ 
public class MainMenuMapShowNewLocationRevealState : MainMenuMapState 
{
	[SerializeField] private List<MainMenuMapLocation> m_MapLocations = new List<MainMenuMapLocation>();

	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

		// Reveals wait until the map tour is complete; the tour handles the start area itself.
		if (SaveManager.Instance.IsMapFTUXComplete)
		{
			PlayReveal();
		}
		else
		{
			//Continue to next state
			m_IsDone = true;
		}
	}

	//! ‎Called when the state ends
	public override void OnEnd()
	{
		base.OnEnd();
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
	}

	void PlayReveal()
	{
		// Try to play reveal from the first location to last
		foreach (MainMenuMapLocation mapLocation in m_MapLocations)
		{
			// Try to Start Reveal, If successful it will callback this reveal function
			if(mapLocation.TryStartReveal(PlayReveal))
			{
				return;
			}
		}
		// No unhidden locations found, go to mostly end
		m_IsDone = true;
	}
}
