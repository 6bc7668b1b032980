/*
 * Plays the "UPSELL_COLLECTION_2" voiceover when the themed-event button FTUX game event fires,
 * subscribing to it in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class EventQuestsVOEventHandler : VoiceoverEventHandler {

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		GameEvents.Register (GameEvent.FTUX_ThemedEventButtonFired, this);
	} 
	
	protected void OnDestroy()
	{
		GameEvents.Unregister (GameEvent.FTUX_ThemedEventButtonFired, this);
	}

	private void FTUX_ThemedEventButtonFired(object sender, params object[] args)
	{
		PlayVO(GetVoiceoverResource("UPSELL_COLLECTION_2"));
	}
}
