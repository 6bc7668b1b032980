using PocketPonies.Upsell;

/// <summary>
/// A button that spends bits: enabled while the bits are enough for its cost. Short of bits it still
/// fires, to its redirect: by default the insufficient-bits upsell.
/// </summary>
public class BitUIButton : PurchasingUIButton
{
    public override void Refresh(bool forceEnabled = false)
    {
        SetEnabled(forceEnabled || BitCurrencyManager.GetFundsAmount() >= m_Cost);
    }

    protected override void RedirectToStore()
    {
        FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_BITS);
    }
}
