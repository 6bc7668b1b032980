using UnityEngine;

/// <summary>
/// Item manager for the stat scroller that also tells observers when a scroll has settled.
/// </summary>
public class StatPageItemManager : ItemManager
{
    // Pocket Ponies Update: Added SCROLL_STATE_END, when scrolling to a new item is finished
    public const string SCROLL_STATE_END = "ScrollEnded";

    // Pocket Ponies Update: Override that just sends a simple notice that the scrolling has finished, without sending any data
	protected override void OnScrollFinished() {
		base.OnScrollFinished();
		// Sent after the base handling, with no data; observers read the centred item themselves.
		NotifyObservers( SCROLL_STATE_END );
	}
}
