using UnityEngine;

/// <summary>
/// A boost pack of the store tab, paid in bits: the boosts of its bottle's kind. Granted, the bottle
/// counts them and the boost flies to it (the boost purchase sequence).
/// </summary>
public class BoostStorePack : SaddleBagStorePack
{
    [SerializeField]
    private SaddlebagBoost m_BoostItem;

    /// <summary>
    /// Whether the store shows its boost packs at a discount; the store tab's packs set it as they load their prices.
    /// </summary>
    public static bool AreOnSale { get; set; }

    protected override string ConfigurationId { get { return "BoostPacks"; } }

    protected override void Start()
    {
        base.Start();
        AreOnSale = IsDiscountActive;
    }

    public override string GetPackContentsTypeString()
    {
        return BoostCurrencyManager.CURRENCY_DICTIONARY[m_BoostItem.Key].ToString();
    }

    public override void PurchasePack()
    {
        BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, m_PackName, m_BoostItem.Key);
        m_BoostItem.RefreshCount(false);
        SingletonComponent<CurrencyVFXManager>.Instance.PlayBoostSequence(m_BoostItem.MainAsset.transform, m_BoostItem.Key, m_BoostItem.MainAsset);
    }
}
