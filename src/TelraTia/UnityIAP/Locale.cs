using System.Globalization;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// Where the store account is: the region of this machine.
  /// </summary>
  public class Locale
  {
    public string CountryCode { get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; } }
  }
}
