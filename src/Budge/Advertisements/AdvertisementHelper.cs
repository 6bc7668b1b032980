using UnityEngine;

namespace Budge.Advertisements
{
  /// <summary>
  /// Stand-in for the game's advertisement service (not rebuilt): no advertisement is ever available here.
  /// </summary>
  public static class AdvertisementHelper
  {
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
