/// <summary>
/// A bit pack of the store tab, sold for real money through its BuyButton. Bit packs are consumable
/// products, for which the store grants no bits itself, so the pack gives its bits as it is granted.
/// </summary>
public class BitStorePack : SaddleBagStorePack
{
    /// <summary>
    /// Whether the store shows its bit packs at a discount; the store tab's packs set it as they load their prices.
    /// </summary>
    public static bool AreOnSale { get; set; }

    protected override string ConfigurationId { get { return "BitPacks"; } }

    protected override void Start()
    {
        base.Start();
        AreOnSale = IsDiscountActive;
    }

    public override string GetPackContentsTypeString()
    {
        return typeof(BitCurrency).ToString();
    }

    public override void PurchasePack()
    {
        SingletonComponent<TopHUDController>.Instance.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.STORE, m_PackName);
    }
}
