namespace TelraTia.UnityIAP
{
  /// <summary>
  /// A product of the store.
  /// </summary>
  public class StoreProduct
  {
    public bool IsPurchased { get; protected set; }
  }
}
