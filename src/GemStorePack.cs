/// <summary>
/// A gem pack of the store tab, sold for real money through its BuyButton. The store grants the gems as
/// the billing service completes the purchase; the pack shows them arriving on the top bar.
/// </summary>
public class GemStorePack : SaddleBagStorePack
{
    protected override string ConfigurationId { get { return "GemPacks"; } }

    public override string GetPackContentsTypeString()
    {
        return typeof(GemCurrency).ToString();
    }

    public override void PurchasePack()
    {
        SingletonComponent<TopHUDController>.Instance.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.STORE, m_PackName, false);
    }
}
