// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: outside code, not rebuilt.
// Nothing is paid here: the account owns nothing and no purchase completes unless a test calls
// CompletePurchase itself. A non-consumable bought so stays owned for this data folder (the store
// account) in this stand-in's memory only, and the next Initialize in the same process reports it with a
// receipt; no file is read, so none can make an owner.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
  public enum ProductType { Consumable, NonConsumable, Subscription }

  /// <summary>A product the store sells; hasReceipt once the account owns it.</summary>
  public class Product
  {
    public Product(string id, ProductType type) { this.id = id; this.type = type; }

    public string id { get; }
    public ProductType type { get; }
    public bool hasReceipt { get; internal set; }
  }

  /// <summary>What the game's store hears from the billing service.</summary>
  public interface IStoreListener
  {
    void OnInitialized(IList<Product> products);
    void ProcessPurchase(Product product);
  }

  public static class UnityPurchasing
  {
    private static IStoreListener s_Listener;
    private static IList<Product> s_Products = new List<Product>();

    /// <summary>The non-consumables CompletePurchase bought, by data folder (the store account).</summary>
    private static readonly Dictionary<string, HashSet<string>> s_Owned = new Dictionary<string, HashSet<string>>();

    private static HashSet<string> Owned
    {
      get
      {
        if (!s_Owned.TryGetValue(Application.persistentDataPath, out HashSet<string> owned)) s_Owned[Application.persistentDataPath] = owned = new HashSet<string>();
        return owned;
      }
    }

    /// <summary>Connects the listener; the products the account owns come back with a receipt.</summary>
    public static void Initialize(IStoreListener listener, IList<Product> products)
    {
      s_Listener = listener;
      s_Products = products;
      foreach (Product product in products) product.hasReceipt = Owned.Contains(product.id);
      listener.OnInitialized(products);
    }

    /// <summary>The billing service's purchase screen: nobody pays here, so the purchase stays unpaid and the listener hears nothing.</summary>
    public static void InitiatePurchase(Product product)
    {
    }

    /// <summary>Test only (the game never calls it): the player pays for the product.</summary>
    public static void CompletePurchase(string productId)
    {
      foreach (Product product in s_Products)
      {
        if (product.id != productId) continue;
        if (product.type != ProductType.Consumable)
        {
          product.hasReceipt = true;
          Owned.Add(productId);
        }
        s_Listener.ProcessPurchase(product);
      }
    }
  }
}
