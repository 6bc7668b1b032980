using System.Collections;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// A product bought once and owned for good (the pony packs).
  /// </summary>
  public class NonConsumableStoreProduct : StoreProduct
  {
    public NonConsumableStoreProduct(Hashtable entry) : base(entry)
    {
    }
  }
}
