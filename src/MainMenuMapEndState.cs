/*
 * The cleanup end state for the main menu
 */
public class MainMenuMapEndState : MainMenuMapState
{
	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();
		// Ends the whole main menu context when this cleanup state begins.
		MainMenuMapContext.OnEndContext();
	}
}
