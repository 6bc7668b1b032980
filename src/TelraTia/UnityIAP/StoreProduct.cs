using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// A product of the store: one entry of the catalogue and what the billing service says of it.
  /// </summary>
  public class StoreProduct
  {
    public enum eType
    {
      Consumable,
      NonConsumable,
      Subscription
    }

    private bool m_IsOnSale;
    private bool m_ShouldDisplayDiscounts;

    protected StoreProduct(Hashtable entry)
    {
      string id = string.Empty;
      int type = 0;
      entry.TryGetValue("id", ref id);
      entry.TryGetValue("type", ref type);
      entry.TryGetValue("IsOnSale", ref m_IsOnSale);
      entry.TryGetValue("ShouldDisplayDiscounts", ref m_ShouldDisplayDiscounts);
      Product = new Product(id, (ProductType)type);
    }

    /// <summary>
    /// The product of a catalogue entry; a non-consumable one is a NonConsumableStoreProduct.
    /// </summary>
    public static StoreProduct Create(Hashtable entry)
    {
      int type = 0;
      entry.TryGetValue("type", ref type);
      return (ProductType)type == ProductType.NonConsumable ? new NonConsumableStoreProduct(entry) : new StoreProduct(entry);
    }

    public Product Product { get; private set; }

    public string ID { get { return Product.id; } }

    public eType Type { get { return (eType)Product.type; } }

    /// <summary>
    /// Owned by the player: the billing service holds its receipt.
    /// </summary>
    public bool IsPurchased { get { return Product.hasReceipt; } }

    public bool IsOnSale { get { return m_IsOnSale; } }

    public bool ShouldDisplayDiscounts { get { return m_ShouldDisplayDiscounts; } }
  }
}
