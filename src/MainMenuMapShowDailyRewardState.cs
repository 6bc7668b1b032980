using System.Collections.Generic;
using PocketPonies.Utilities;

/*
 * The first time daily reward popup state.
 */ 
public class MainMenuMapShowDailyRewardState : MainMenuMapState
{
	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();

		// Shown once, and only when enabled in config and Hallway 1 is not running.
		if (SaveManager.Instance.Hallway1FTUX == false
			&& ConfigurationManager.Instance.GetBoolValue("DailyReward_IsEnabled", false) == true
			&& SaveManager.Instance.HasSeenDailyBonusFTUX == false)
		{
			MainMenuMapContext.HasShownPopup = true;
			SaveManager.Instance.HasSeenDailyBonusFTUX = true;
			// Loaded additively; focus returns when the daily bonus view closes.
			FlowManager.Instance.TriggerAction("GO_TO_DAILY_BONUS", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
		else
		{
			// Continue to mostly end
			m_IsDone = true;
		}
	} 

	//! ‎Triggered when the context gains control of the state
	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);

		//Exiting daily bonus, go to mostly end state
		if (FlowManager.Instance.LastActiveViewKey == "DAILY_BONUS")
		{
			m_IsDone = true;
		}
	}
}
