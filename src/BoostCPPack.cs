/*
 * Store pack that sells a boost item: buying gives the boost through BoostCurrencyManager, and the
 * pack's price is looked up from the same manager by pack name and boost type. It also animates
 * the purchase button in and out. Initialize must run before Show or PurchasePack, because it
 * stores the SaddlebagBoost that PurchasePack refreshes and decides whether the button may show at
 * all. Show then stops one BouncyScale group, starts the other and reports back through its
 * callback.
 */
using PocketPonies.Upsell;
using System.Collections.Generic;
using UnityEngine;

public class BoostCPPack : StorePackBase
{
  [SerializeField]
  [Header("In / Out")]
  private BouncyScale m_MainBounceIn;
  [SerializeField]
  private List<BouncyScale> m_OtherBounceIn = new List<BouncyScale>();
  [SerializeField]
  private BouncyScale m_MainBounceOut;
  [SerializeField]
  private List<BouncyScale> m_OtherBounceOut = new List<BouncyScale>();
  private const string CONFIG_ID = "BoostPacks";
  private SaddlebagBoost m_BoostItem;
  [SerializeField]
  [TypeSafeEnum(typeof (eBoostType))]
  private string m_BoostType = (string) eBoostType.NONE;
  private bool m_CanShowPurchaseButton = true;
  private bool m_IsShowing = true;

  protected override string ConfigurationId
  {
    get
    {
      return "BoostPacks";
    }
  }

  public bool IsShowingPurchaseButton
  {
    get
    {
      return this.m_IsShowing;
    }
  }

  public void Initialize(SaddlebagBoost boostItem, bool startVisible)
  {
    this.m_BoostItem = boostItem;
    // The assignment runs first: m_CanShowPurchaseButton takes IsShowingPack(), then startVisible
    // is ANDed with it, so a pack that is not showing never starts visible (true & false gives
    // false).
    startVisible &= this.m_CanShowPurchaseButton = this.IsShowingPack();
    // In bouncers get the negated flag and out bouncers the flag itself, the same opposite pairing
    // that Show uses when it stops one group and starts the other.
    this.m_MainBounceIn.Initialize(!startVisible);
    for (int index = 0; index < this.m_OtherBounceIn.Count; ++index)
      this.m_OtherBounceIn[index].Initialize(!startVisible);
    this.m_MainBounceOut.Initialize(startVisible);
    for (int index = 0; index < this.m_OtherBounceOut.Count; ++index)
      this.m_OtherBounceOut[index].Initialize(startVisible);
    this.m_IsShowing = startVisible;
  }

  public void Show(bool isShowing, System.Action onVisibilityChanged)
  {
    // Nothing animates when the requested state already holds or when the button may not show;
    // when the state already holds, the callback is not invoked either.
    if (this.m_IsShowing != isShowing && this.m_CanShowPurchaseButton)
    {
      this.m_IsShowing = isShowing;
      if (isShowing)
      {
        this.m_MainBounceOut.StopBounce(true);
        for (int index = 0; index < this.m_OtherBounceOut.Count; ++index)
          this.m_OtherBounceOut[index].StopBounce(true);
        // Only the main bouncer carries the caller's callback, in the second slot here and in the
        // first slot for the out bounce, so it is passed to one bouncer per change.
        this.m_MainBounceIn.StartBounce((System.Action) null, onVisibilityChanged);
        for (int index = 0; index < this.m_OtherBounceIn.Count; ++index)
          this.m_OtherBounceIn[index].StartBounce((System.Action) null, (System.Action) null);
      }
      else
      {
        this.m_MainBounceIn.StopBounce(true);
        for (int index = 0; index < this.m_OtherBounceIn.Count; ++index)
          this.m_OtherBounceIn[index].StopBounce(true);
        this.m_MainBounceOut.StartBounce(onVisibilityChanged, (System.Action) null);
        for (int index = 0; index < this.m_OtherBounceOut.Count; ++index)
          this.m_OtherBounceOut[index].StartBounce((System.Action) null, (System.Action) null);
      }
    }
    // When the button may not show, the callback runs at once so the caller still gets its
    // visibility notice.
    if (this.m_CanShowPurchaseButton || onVisibilityChanged == null)
      return;
    onVisibilityChanged();
  }

  public override void PurchasePack()
  {
    BoostCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.STORE, this.m_PackName, (eBoostType) this.m_BoostType);
    this.m_BoostItem.RefreshCount(false);
    // RefreshTopHUD is passed to the boost VFX sequence as a callback.
    SingletonComponent<CurrencyVFXManager>.Instance.PlayBoostSequence(this.m_BoostItem.MainAsset.transform, (eBoostType) this.m_BoostType, this.m_BoostItem.MainAsset, new System.Action(this.RefreshTopHUD));
  }

  public override int GetPackAmountOfItems()
  {
    return BoostCurrencyManager.GetPackAmount(this.m_PackName, (eBoostType) this.m_BoostType);
  }

  public override string GetPackContentsTypeString()
  {
    return BoostCurrencyManager.CURRENCY_DICTIONARY[(eBoostType) this.m_BoostType].ToString();
  }

  protected override void RedirectToBitSection()
  {
    FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_BITS);
  }

  protected override void RedirectToGemSection()
  {
    FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_GEMS);
  }

  protected override int GetOriginalPackCost(System.Type currencyType)
  {
    // Price keys are the pack name behind the original or current price prefix, looked up per
    // boost type and currency type.
    return BoostCurrencyManager.GetCurrencyCost(StorePackBase.ORIGINAL_PRICE_PREFIX + this.m_PackName, (eBoostType) this.m_BoostType, currencyType);
  }

  protected override int GetSalePackCost(System.Type currencyType)
  {
    return BoostCurrencyManager.GetCurrencyCost(StorePackBase.CURRENT_PRICE_PREFIX + this.m_PackName, (eBoostType) this.m_BoostType, currencyType);
  }

  private void RefreshTopHUD()
  {
    SingletonComponent<TopHUDController>.Instance.Show(true, TopHUDBackButton.eState.Back, string.Empty, (System.Action) null);
  }
}
