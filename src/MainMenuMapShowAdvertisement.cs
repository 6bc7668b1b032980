using Budge.Advertisements;
using System.Collections.Generic;

/*
 * Shows Intitial adsment or ads depending of which actions are associated with the previous state
 */ 
public class MainMenuMapShowAdvertisement : MainMenuMapState
{
	//! ‎Called when the state begins
	public override void OnBegin()
	{
		base.OnBegin();

		// Subscribed before the ad is requested so a result raised during the call is not missed;
		// OnEnd removes it.
		AdvertisementHelper.OnAdResult += AdsFinished;

		if(string.Compare(FlowManager.Instance.LastActiveViewKey, "OVERWORLD") == 0)
		{
			// Recently came back from the Overworld, show location button ad
			AdvertisementHelper.ShowInterstitial("HomeButton", 0f, string.Empty);
		}
		else if (string.Compare(FlowManager.Instance.LastActiveViewKey, "SADDLEBAG_PONIES") == 0)
		{
			// Showed saddle bag, show Main Menu ad
			AdvertisementHelper.ShowInterstitial("MainMenu", 0f, string.Empty);
		}
		else if (string.Compare(FlowManager.Instance.LastActiveViewKey, "ADVERTISEMENT_WARNING") == 0
			|| string.Compare(FlowManager.Instance.LastActiveViewKey, "UPSELL_BANNER_POPUP") == 0)
		{
			// First time after warning
			AdvertisementHelper.ShowInterstitial("Launch", 0f, string.Empty);
		}
		else
		{
			// No matching previous view means no ad, so the state finishes at once.
			m_IsDone = true;
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();

		AdvertisementHelper.OnAdResult -= AdsFinished;

	}

	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);
		// Regaining focus also counts as finished, in case the ad closes without raising
		// OnAdResult.
		AdsFinished();
	}

	private void AdsFinished()
	{
		// Ad interstitial is done.
		m_IsDone = true;
	}
}
