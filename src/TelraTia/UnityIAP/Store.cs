using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelraTia.JsonUtilities;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP
{
  /// <summary>
  /// The game's in-app store: the products of the catalogue (Resources/IAPProductCatalog.json,
  /// {"products": [{"id", "type", "IsOnSale", "ShouldDisplayDiscounts", "Price", "OriginalPrice",
  /// "DiscountPercentage"}]}, type as Unity IAP's ProductType), what the player owns, and the purchases
  /// the billing service completes.
  /// </summary>
  public class Store : SingletonComponent<Store>, IStoreListener
  {
    private const string CATALOG_PATH = "IAPProductCatalog";

    private readonly List<StoreProduct> m_Products = new List<StoreProduct>();

    /// <summary>
    /// Raised for each purchase the billing service completes.
    /// </summary>
    public event Action<StoreProduct> PurchaseSucceeded;

    /// <summary>
    /// Raised when the billing service reports, as it connects, products the player already owns.
    /// </summary>
    public event Action PurchaseRestoreSucceeded;

    public IList<StoreProduct> Products { get { return m_Products; } }

    public StoreProduct GetProduct(string id)
    {
      return m_Products.Find(product => product.ID == id);
    }

    public IList<T> GetProductsOfType<T>() where T : StoreProduct
    {
      return m_Products.OfType<T>().ToList();
    }

    protected override void Initialize()
    {
      DontDestroyOnLoad(gameObject);
      TextAsset catalog = Resources.Load<TextAsset>(CATALOG_PATH);
      ArrayList entries = catalog == null ? null : catalog.text.hashtableFromJson()["products"] as ArrayList;
      foreach (Hashtable entry in entries ?? new ArrayList())
      {
        m_Products.Add(StoreProduct.Create(entry));
      }
    }

    /// <summary>
    /// Asks the billing service to sell the product; the purchase succeeds only once the player has paid.
    /// </summary>
    public void Purchase(string id)
    {
      StoreProduct product = GetProduct(id);
      if (product != null)
      {
        UnityPurchasing.InitiatePurchase(product.Product);
      }
    }

    /// <summary>
    /// Connects to the billing service after the start's frame, once the game has joined its callbacks.
    /// </summary>
    private void Start()
    {
      UnityPurchasing.Initialize(this, m_Products.Select(product => product.Product).ToList());
    }

    public void OnInitialized(IList<Product> products)
    {
      if (PurchaseRestoreSucceeded != null && m_Products.Any(product => product.IsPurchased))
      {
        PurchaseRestoreSucceeded();
      }
    }

    public void ProcessPurchase(Product product)
    {
      StoreProduct storeProduct = GetProduct(product.id);
      if (storeProduct == null)
      {
        return;
      }

      storeProduct.PurchaseCount++;
      if (PurchaseSucceeded != null)
      {
        PurchaseSucceeded(storeProduct);
      }
    }
  }
}
