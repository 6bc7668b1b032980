using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// A product of the store: one entry of the catalogue (id, type, sale, prices) and what the billing
  /// service says of it.
  /// </summary>
  public class StoreProduct
  {
    public enum eType
    {
      Consumable,
      NonConsumable,
      Subscription
    }

    private static readonly Locale s_Locale = new Locale();

    private bool m_IsOnSale;
    private bool m_ShouldDisplayDiscounts;
    private string m_PriceString = string.Empty;
    private string m_OriginalPriceString = string.Empty;
    private int m_DiscountPercentage;

    protected StoreProduct(Hashtable entry)
    {
      string id = string.Empty;
      int type = 0;
      entry.TryGetValue("id", ref id);
      entry.TryGetValue("type", ref type);
      entry.TryGetValue("IsOnSale", ref m_IsOnSale);
      entry.TryGetValue("ShouldDisplayDiscounts", ref m_ShouldDisplayDiscounts);
      entry.TryGetValue("Price", ref m_PriceString);
      entry.TryGetValue("OriginalPrice", ref m_OriginalPriceString);
      entry.TryGetValue("DiscountPercentage", ref m_DiscountPercentage);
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

    /// <summary>
    /// The id the billing service knows the product by (the same id here).
    /// </summary>
    public string StoreSpecificID { get { return Product.id; } }

    public eType Type { get { return (eType)Product.type; } }

    /// <summary>
    /// Owned by the player: the billing service holds its receipt.
    /// </summary>
    public bool IsPurchased { get { return Product.hasReceipt; } }

    /// <summary>
    /// Whether it can be bought now: a consumable always, another product while not owned.
    /// </summary>
    public bool IsPurchasable { get { return Type == eType.Consumable || !IsPurchased; } }

    /// <summary>
    /// The purchases of it the billing service completed since the start.
    /// </summary>
    public int PurchaseCount { get; internal set; }

    public bool IsOnSale { get { return m_IsOnSale; } }

    public bool ShouldDisplayDiscounts { get { return m_ShouldDisplayDiscounts; } }

    public int DiscountPercentage { get { return m_DiscountPercentage; } }

    /// <summary>
    /// The price the store shows (the catalogue's "Price").
    /// </summary>
    public string PriceString { get { return m_PriceString; } }

    /// <summary>
    /// The price before the sale (the catalogue's "OriginalPrice").
    /// </summary>
    public string OriginalPriceString { get { return m_OriginalPriceString; } }

    public Locale Locale { get { return s_Locale; } }
  }
}
