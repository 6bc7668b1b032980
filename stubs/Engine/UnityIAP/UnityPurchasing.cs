// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: outside code, not rebuilt.
// Nothing is paid here: the account owns nothing and no purchase completes unless a test calls
// CompletePurchase itself. A non-consumable bought so stays owned on this data folder (the store
// account), and the next Initialize reports it with a receipt, as the real store does after a reinstall.
using System.Collections.Generic;
using System.IO;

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

    private static string ReceiptsPath { get { return Path.Combine(Application.persistentDataPath, "IAPReceipts.txt"); } }

    /// <summary>Connects the listener; the products the account owns come back with a receipt.</summary>
    public static void Initialize(IStoreListener listener, IList<Product> products)
    {
      s_Listener = listener;
      s_Products = products;
      HashSet<string> owned = new HashSet<string>(File.Exists(ReceiptsPath) ? File.ReadAllLines(ReceiptsPath) : new string[0]);
      foreach (Product product in products) product.hasReceipt = owned.Contains(product.id);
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
          File.AppendAllText(ReceiptsPath, productId + "\n");
        }
        s_Listener.ProcessPurchase(product);
      }
    }
  }
}
