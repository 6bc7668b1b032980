using PocketPonies.Upsell;

/// <summary>
/// A button that spends gems: enabled while the gems are enough for its cost. Short of gems it still
/// fires, to its redirect: by default the insufficient-gems upsell.
/// </summary>
public class GemUIButton : PurchasingUIButton
{
    public override void Refresh(bool forceEnabled = false)
    {
        SetEnabled(forceEnabled || GemCurrencyManager.GetFundsAmount() >= m_Cost);
    }

    protected override void RedirectToStore()
    {
        FlowManager.Instance.TriggerUpsell(UpsellView.eUpsellType.INSUFFICIENT_GEMS);
    }
}
