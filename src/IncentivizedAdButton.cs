using System;
using Budge.Advertisements;

/// <summary>
/// A button that shows a rewarded advertisement: OnSuccessCallback once one was watched, OnFailCallback
/// when none can be shown.
/// </summary>
public class IncentivizedAdButton : UIButton
{
  [UnityEngine.SerializeField]
  private string m_AdLocation = string.Empty;

  public event Action OnSuccessCallback;
  public event Action OnFailCallback;

  public string AdLocation { get { return m_AdLocation; } }

  public override void OnButtonFire()
  {
    if (!AdvertisementHelper.CanShowAdvertisement(m_AdLocation))
    {
      if (OnFailCallback != null)
      {
        OnFailCallback();
      }
      return;
    }

    base.OnButtonFire();
  }
}
