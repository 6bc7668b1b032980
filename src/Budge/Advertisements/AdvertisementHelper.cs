using UnityEngine;

namespace Budge.Advertisements
{
  /// <summary>
  /// Stand-in for the game's advertisement service (not rebuilt): no advertisement is ever available here.
  /// </summary>
  public static class AdvertisementHelper
  {
    /// <summary>
    /// Raised when an interstitial request ends (here at once: no advertisement is shown).
    /// </summary>
    public static event System.Action OnAdResult;

    public static void ShowInterstitial(string location, float delay = 0f, string extra = null)
    {
      Debug.Log("Interstitial requested at " + location + " (no advertisements here)");
      if (OnAdResult != null)
      {
        OnAdResult();
      }
    }

    /// <summary>
    /// Asks for an interstitial to be loaded ahead of showing it (none is ever available here).
    /// </summary>
    public static void PreLoadInterstitial(string location)
    {
      Debug.Log("Interstitial preload at " + location + " (no advertisements here)");
    }

    public static bool CanShowAdvertisement(string location)
    {
      return false;
    }

    public static void OnAdPromptShown(string location)
    {
      Debug.Log("Ad prompt shown at " + location + " (no advertisements here)");
    }
  }
}
