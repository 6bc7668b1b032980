using System;

/// <summary>
/// A real-money bundle of bits and gems (the offer banner's, or a timed pack of the store tab). The store
/// grants it as the billing service completes the purchase; the pack shows the bits and gems arriving on
/// the top bar, and its purchase sequence is done when the gem tally ends. The current limited-time
/// offer, when it is this pack's bundle, gives the amounts.
/// </summary>
public class BitsAndGemsStorePack : SaddleBagStorePack
{
    #region Constants

    private const string TIMED_STORE_PACK_PURCHASE_SEQUENCE_DONE = "TIMED_STORE_PACK_PURCHASE_SEQUENCE_DONE";

    #endregion

    #region Fields

    public Action OnPurchase;

    public Action OnPurchaseSequenceDone;

    private LimitedTimeOfferData m_LimitedTimeOffer;

    #endregion

    #region Properties

    protected override string ConfigurationId { get { return "BitsAndGemsPacks"; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// Takes the current limited-time offer's amounts when the offer's bundle is this pack.
    /// </summary>
    public void SetCurrentLimitedTimeOffer()
    {
        LimitedTimeOfferData offer = Singleton<LimitedTimeOfferManager>.Instance.GetCurrentLimitedTimeOffer();
        m_LimitedTimeOffer = (offer != null && offer.BundleID == m_PackName) ? offer : null;
    }

    public override string GetPackContentsTypeString()
    {
        return typeof(GemCurrency).ToString();
    }

    public override void PurchasePack()
    {
        int bits = m_LimitedTimeOffer != null ? m_LimitedTimeOffer.BitAmount : PocketPonyCurrencyManager.Instance.GetCurrencyAmount(m_PackName, typeof(BitCurrency));
        int gems = m_LimitedTimeOffer != null ? m_LimitedTimeOffer.GemAmount : GetPackAmountOfItems();

        TopHUDController hud = SingletonComponent<TopHUDController>.Instance;
        hud.GemUIController.OnTallyComplete += OnGemTallyComplete;
        hud.BitUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.STORE, bits, false);
        hud.GemUIController.GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation.STORE, gems, false);

        if (OnPurchase != null)
        {
            OnPurchase();
        }
    }

    #endregion

    #region Private Methods

    private void OnGemTallyComplete()
    {
        SingletonComponent<TopHUDController>.Instance.GemUIController.OnTallyComplete -= OnGemTallyComplete;

        if (m_LimitedTimeOffer != null)
        {
            NotifyObservers(TIMED_STORE_PACK_PURCHASE_SEQUENCE_DONE);
        }

        if (OnPurchaseSequenceDone != null)
        {
            OnPurchaseSequenceDone();
        }
    }

    #endregion
}
