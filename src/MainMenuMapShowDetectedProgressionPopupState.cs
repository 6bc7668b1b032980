using System.Collections.Generic;

/*
 * Shows the detected progression popup.
 */ 
public class MainMenuMapShowDetectedProgressionPopupState : MainMenuMapState 
{
	private const string GO_TO_DETECTED_PROGRESSION_POPUP = "GO_TO_DETECTED_PROGRESSION_POPUP";
	
	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();

		// Only on initial launch with completed levels, which implies progress detected before
		// this launch.
		if(SaveManager.Instance.IsInitialLaunch && Singleton<AvatarProgression>.Instance.NumCompletedLevels > 0)
		{
			FlowManager.Instance.TriggerAction(GO_TO_DETECTED_PROGRESSION_POPUP, null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
		else
		{
			//Continue to next state
			m_IsDone = true;
		}
	}

	//! ‎Triggered when the context gains control of the state
	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);

		// Any return of focus ends the state, whichever view closed.
		m_IsDone = true;
	}
}
