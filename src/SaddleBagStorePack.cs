using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pack of the saddlebag store tab. It takes PackSize units of a row (a row holds three) with Padding
/// around it. A pack priced in bits shows its discount tags while its sale price is under the original
/// one; a real-money pack has a BuyButton instead, which shows the product's own sale. Short of bits or
/// gems, it tells its listeners (the store tab) to scroll to that section.
/// </summary>
public abstract class SaddleBagStorePack : StorePackBase
{
    #region Constants

    private const string EVENT_REDIRECT_TO_BITS = "Event_RedirectToBits";
    private const string EVENT_REDIRECT_TO_GEMS = "Event_RedirectToGems";

    #endregion

    #region Unity Members

    [SerializeField]
    private int m_PackSize = 1;

    [SerializeField]
    private Vector3 m_Padding = Vector3.zero;

    [SerializeField]
    private PocketPoniesStorePackController m_BuyButton;

    [SerializeField]
    private Pulse m_BuyButtonPulse;

    [SerializeField]
    private List<GameObject> m_DiscountTags = new List<GameObject>();

    [SerializeField]
    private List<SubjectObserver> m_Listeners = new List<SubjectObserver>();

    #endregion

    #region Properties

    public int PackSize { get { return m_PackSize; } }

    public Vector3 Padding { get { return m_Padding; } }

    public PocketPoniesStorePackController BuyButton { get { return m_BuyButton; } }

    public Pulse BuyButtonPulse { get { return m_BuyButtonPulse; } }

    public bool IsDiscountActive
    {
        get { return GetOriginalPackCost(typeof(BitCurrency)) > GetSalePackCost(typeof(BitCurrency)); }
    }

    #endregion

    #region Unity Methods

    protected override void Start()
    {
        base.Start();

        foreach (SubjectObserver listener in m_Listeners)
        {
            RegisterObserver(listener);
        }

        ToggleDiscountTags(IsDiscountActive);
    }

    #endregion

    #region Public Methods

    public void ToggleDiscountTags(bool isActive)
    {
        foreach (GameObject discountTag in m_DiscountTags)
        {
            discountTag.SetActive(isActive);
        }
    }

    /// <summary>
    /// Shows again what a purchase may have changed: whether the bits are enough, the product's sale.
    /// </summary>
    public void OnPurchaseRefresh()
    {
        if (m_BitButton != null)
        {
            m_BitButton.Refresh();
        }

        if (m_BuyButton != null)
        {
            m_BuyButton.UpdateVisual();
        }
    }

    public void DisableAgeGate()
    {
        if (m_BuyButton != null)
        {
            m_BuyButton.DisableAgeGate();
        }
    }

    public override int GetPackAmountOfItems()
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyAmount(m_PackName, ContentType);
    }

    #endregion

    #region Protected Methods

    protected override void RedirectToBitSection()
    {
        NotifyObservers(EVENT_REDIRECT_TO_BITS);
    }

    protected override void RedirectToGemSection()
    {
        NotifyObservers(EVENT_REDIRECT_TO_GEMS);
    }

    protected override int GetOriginalPackCost(Type currencyType)
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyCost(ORIGINAL_PRICE_PREFIX + m_PackName, ContentType, currencyType);
    }

    protected override int GetSalePackCost(Type currencyType)
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyCost(CURRENT_PRICE_PREFIX + m_PackName, ContentType, currencyType);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The currency the pack holds, named by GetPackContentsTypeString.
    /// </summary>
    private Type ContentType { get { return Type.GetType(GetPackContentsTypeString()); } }

    #endregion
}
