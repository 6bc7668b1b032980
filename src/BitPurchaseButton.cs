/*
 * Bit-priced store button that opens the purchase confirmation popup with the pack's cost,
 * currency type and purchase callback, and spends bits when that callback fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BitPurchaseButton : BitUIButton
{
    private StorePackBase m_Pack;

    public void Initialize(StorePackBase storePack, int bitCost, Action redirectAction)
    {
        m_Pack = storePack;
        // Each Initialize adds a subscription, so Clean must run before the button is reused or
        // the earlier pack keeps its handler.
        m_Pack.PurchaseCallback.Callback += OnPurchase;

        m_RedirectAction = redirectAction;
        SetPurchaseCost(bitCost);
    }

    public void Clean()
    {
        if (m_Pack != null)
        {
            m_Pack.PurchaseCallback.Callback -= OnPurchase;
        }
    }

    protected override void TriggerFlowAction()
    {
        base.TriggerFlowAction();

        Dictionary<string, object> actionParams = new Dictionary<string, object>();
        // The popup turns this type name back into a Type; no pony id is sent, so the popup takes
        // its non-pony path.
        actionParams.Add(BasePurchaseConfirmationPopup.CURRENCY_TYPE_KEY, typeof(BitCurrency).ToString());
        actionParams.Add(BasePurchaseConfirmationPopup.PURCHASE_COST_KEY, m_Cost);
        actionParams.Add(BasePurchaseConfirmationPopup.PURCHASE_CALLBACK_KEY, m_Pack.PurchaseCallback);
        actionParams.Add("CURRENCY_TO_BUY_AMOUNT_KEY", m_Pack.GetPackAmountOfItems());
        actionParams.Add("CURRENCY_TO_BUY_TYPE_KEY", m_Pack.GetPackContentsTypeString());

        FlowManager.Instance.TriggerAction(BasePurchaseConfirmationPopup.GO_TO_PURCHASE_CONFIRMATION_POPUP, actionParams, null, LoadSceneMode.Additive);
    }

    private void OnPurchase()
    {
        // Spends m_Cost bits, labelled with the pack name, once per callback invocation.
        SingletonComponent<TopHUDController>.Instance.BitUIController.SpendCurrency(m_Pack.PackName, m_Cost, 1, true);
    }
}
