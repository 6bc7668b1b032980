/*
 * First time menu tutorial state after a player has successfully inserted a new gem.
 */ 
public class MainMenuMapShowAllLocationFTUXState : MainMenuMapState
{
	// FTUXController that will start the panning effect
	[UnityEngine.SerializeField] PocketPonies.Map.FTUX.MapFTUXController m_MapFTUXController;

	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();
		// Touches stay off for the whole state so the player cannot drag the map during the tour;
		// OnEnd re-enables them.
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

		if (SaveManager.Instance.IsMapFTUXComplete == false)
		{
			// The tour runs only until IsMapFTUXComplete is saved, so it plays once.
			m_MapFTUXController.PlayMapFTUX(OnMapFTUXDone);
		}
		else
		{
			//Continue to mostly end
			m_IsDone = true;
		}
	}

	//! ‎Called when the state ends
	public override void OnEnd()
	{
		base.OnEnd();
		SingletonComponent<TouchManager>.Instance.IsHandlingTouches = true;
	}

	#region Event_Implementation
	//Notified that the map ftux is done. Callback from MapFTUXController
	void OnMapFTUXDone(bool isDone)
	{
		m_IsDone = true;
	}
	#endregion
}
