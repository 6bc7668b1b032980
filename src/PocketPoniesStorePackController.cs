using UnityEngine;

using TelraTia.StoreFront;
using TelraTia.Swrve;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;

/// <summary>
/// See base class.
/// </summary>
public class PocketPoniesStorePackController : StorePackController
{
    /// <summary>
    /// See base class.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Visuals refresh again once Swrve is ready, since pack data may change after
        // initialization.
        SwrveComponent.m_OnSwrveInitialized += UpdatePackVisual;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribed here so the static event does not keep a destroyed controller.
        SwrveComponent.m_OnSwrveInitialized -= UpdatePackVisual;
    }

    /// <summary>
    /// Initializing a pack. This pack will be associated with the pack name given, and the store front will have the
    /// price updated. If a pack is already present, it will be overwritten and re-initialized.
    /// </summary>
    /// <param name="packName">Pack to link this object to</param>
    public void InitializePack(string packName)
    {
        PackName = packName;

        UpdatePackVisual();
    }

    /// <summary>
    /// Builds a readable multi-line summary of the linked product, or a not found message if the
    /// store doesn't have it.
    /// </summary>
    public string PackInfo()
    {
        StoreProduct storeProduct = SingletonComponent<Store>.Instance.GetProduct(PackName);
        string stringPackInfo = string.Empty;

        // Returns early so the fields below are never read from a missing product.
        if(storeProduct == null)
        {
            stringPackInfo += "Product: " + PackName + " could not be found!";
            return stringPackInfo;
        }

        stringPackInfo += storeProduct.StoreSpecificID;
        stringPackInfo += "\n    - Type: " + storeProduct.Type;
        stringPackInfo += "\n    - Is Purchasable: " + storeProduct.IsPurchasable;
        stringPackInfo += "\n    - Is Purchased: " + storeProduct.IsPurchased;
        stringPackInfo += "\n    - Purchase Count: " + storeProduct.PurchaseCount;
        stringPackInfo += "\n    - Is On Sale: " + storeProduct.IsOnSale;
        stringPackInfo += "\n    - Country Code: " + storeProduct.Locale.CountryCode;
        stringPackInfo += "\n    - Show Discount: " + storeProduct.ShouldDisplayDiscounts;
        stringPackInfo += "\n    - Discount %: " + storeProduct.DiscountPercentage;
        stringPackInfo += "\n    - Original Price: " + storeProduct.OriginalPriceString;
        stringPackInfo += "\n    - Current Price: " + storeProduct.PriceString;

        return stringPackInfo;
    }
}
