using System.Linq;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// Store questions asked across the game.
  /// </summary>
  public static class StoreUtility
  {
    /// <summary>
    /// Whether the player owns any of the store's products (a paid user).
    /// </summary>
    public static bool IsAnyProductPurchased()
    {
      return SingletonComponent<Store>.Instance.Products.Any(product => product.IsPurchased);
    }
  }
}
