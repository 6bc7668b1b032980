using System.Collections.Generic;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// The game's in-app store: its products and what the player owns.
  /// </summary>
  public class Store : SingletonComponent<Store>
  {
    private readonly List<StoreProduct> m_Products = new List<StoreProduct>();

    public IList<StoreProduct> Products { get { return m_Products; } }
  }
}
