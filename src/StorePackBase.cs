using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pack sold for in-game currency. Its prices are the currency packs' price entries: the prefix
/// ORIGINAL_PRICE_ or CURRENT_PRICE_ and the pack name; a sale price under the original one is a
/// discount. Its bit button (when it has one) sends the purchase through the confirmation popup with
/// the pack's PurchaseCallback, which grants the pack (PurchasePack) once the purchase is confirmed.
/// The configuration's list under ConfigurationId names the packs on show; without one every pack shows.
/// </summary>
public abstract class StorePackBase : Subject
{
    #region Constants

    public const string ORIGINAL_PRICE_PREFIX = "ORIGINAL_PRICE_";
    public const string CURRENT_PRICE_PREFIX = "CURRENT_PRICE_";

    #endregion

    #region Unity Members

    [SerializeField]
    protected string m_PackName = string.Empty;

    [SerializeField]
    protected BitPurchaseButton m_BitButton;

    #endregion

    #region Fields

    private CallbackWrapper m_PurchaseCallback = new CallbackWrapper();

    #endregion

    #region Properties

    public string PackName
    {
        get { return m_PackName; }
        set { m_PackName = value; }
    }

    public CallbackWrapper PurchaseCallback { get { return m_PurchaseCallback; } }

    protected abstract string ConfigurationId { get; }

    #endregion

    #region Unity Methods

    protected virtual void Awake()
    {
        m_PurchaseCallback.Callback += PurchasePack;
    }

    protected virtual void Start()
    {
        InitializePurchaseButton();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_BitButton != null)
        {
            m_BitButton.Clean();
        }
    }

    #endregion

    #region Public Methods

    public virtual bool IsShowingPack()
    {
        ArrayList shownPacks = ConfigurationManager.Instance.GetValue<ArrayList>(ConfigurationId, null);
        return shownPacks == null || shownPacks.Contains(m_PackName);
    }

    /// <summary>
    /// Shows again what a purchase may have changed: whether the bits are enough for the pack.
    /// </summary>
    public void OnPurchaseRefresh()
    {
        if (m_BitButton != null)
        {
            m_BitButton.Refresh();
        }
    }

    /// <summary>
    /// Grants what the pack holds.
    /// </summary>
    public abstract void PurchasePack();

    public abstract int GetPackAmountOfItems();

    /// <summary>
    /// The type name of the currency the pack holds.
    /// </summary>
    public abstract string GetPackContentsTypeString();

    #endregion

    #region Protected Methods

    /// <summary>
    /// Sets the bit button up with the pack's sale price in bits; short of bits, it redirects to the bit section.
    /// </summary>
    protected void InitializePurchaseButton()
    {
        if (m_BitButton != null)
        {
            m_BitButton.Clean();
            m_BitButton.Initialize(this, GetSalePackCost(typeof(BitCurrency)), RedirectToBitSection);
        }
    }

    protected abstract void RedirectToBitSection();

    protected abstract void RedirectToGemSection();

    protected abstract int GetOriginalPackCost(Type currencyType);

    protected abstract int GetSalePackCost(Type currencyType);

    #endregion
}
