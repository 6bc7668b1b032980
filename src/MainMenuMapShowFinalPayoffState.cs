using System.Collections.Generic;

/*
 * Shows the first time final payoff state when first entering the map after completion.
 */ 
public class MainMenuMapShowFinalPayoffState : MainMenuMapState 
{
	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();

		//If tapping on final payoff button, go into popup
		if(FlowManager.Instance.LastUsedActionKey == "GO_TO_MAP_FINAL_PAYOFF_POPUP")
		{
			FlowManager.Instance.TriggerAction("GO_TO_FINAL_PAYOFF_POPUP", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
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

		//Exiting final payoff popup, go to mostly end state
		m_IsDone = true;
	}
}
