/*
 * Confirms a purchase in a popup: it reads the cost, currency type and an optional pony id from
 * the opening parameters, waits for one press of the purchase button, and then closes itself
 * through the flow manager. A pony purchase grants a mystery box, records the pony and spends
 * currency at press time. On close, a confirmed popup writes its result, the pony id and any
 * purchase callback into the outgoing parameters. OnViewLoaded must run before the button can
 * fire, since that is where the handler is attached and the fields are filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BasePurchaseConfirmationPopup : PopupView
{
    #region Constants
    public const string CURRENCY_TYPE_KEY = "CURRENCY_TYPE_KEY";
    public const string PURCHASE_COST_KEY = "PURCHASE_COST_KEY";
    public const string SELECTED_PONY_ID_KEY = "PonyId";
    public const string GO_TO_PURCHASE_CONFIRMATION_POPUP = "GO_TO_PURCHASE_CONFIRMATION_POPUP";
    public const string IS_CONFIRMED_KEY = "IS_PURCHASED_CONFIRMED";
    public const string PURCHASE_CALLBACK_KEY = "PURCHASE_CALLBACK";

    protected const string BITCURRENCY_BUTTON_UP = "BuyButtonBits_Large_UP";
    protected const string BITCURRENCY_BUTTON_DOWN = "BuyButtonBits_Large_DOWN";

    protected const string GEMCURRENCY_BUTTON_UP = "BuyButtonGem_Large_UP";
    protected const string GEMCURRENCY_BUTTON_DOWN = "BuyButtonGem_Large_DOWN";
    #endregion

    #region SerializedVariables
    [SerializeField]
    protected TwoSpriteUIButton m_PurchaseButton;
    #endregion

    #region NonSerializedVariables
    /// <summary>
    /// Stays null when no pony id was passed, and that null selects the non-pony path in both the
    /// press handler and CloseView.
    /// </summary>
    protected ePocketPonyId m_PonyId;
    protected bool m_IsConfirmed;
    protected int m_Cost;
    /// <summary>
    /// Resolved from a type name string and stays null if Type.GetType cannot resolve it, in which
    /// case no currency branch matches at press time.
    /// </summary>
    protected Type m_CurrencyType;
    #endregion

    #region MonobehaviorMethods

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_PurchaseButton.ButtonFiredResponse -= OnPurchaseButtonFired;
    }

    #endregion

    #region CustomMethods

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        m_PonyId = m_Parameters.ContainsKey(SELECTED_PONY_ID_KEY) ? (ePocketPonyId)m_Parameters[SELECTED_PONY_ID_KEY].ToString() : null;
        // Cost and currency type use the indexer directly, so a missing key throws
        // KeyNotFoundException; only the pony id is optional.
        m_Cost = Convert.ToInt32(m_Parameters[PURCHASE_COST_KEY]);
        m_CurrencyType = Type.GetType(m_Parameters[CURRENCY_TYPE_KEY].ToString());

        m_PurchaseButton.ButtonFiredResponse += OnPurchaseButtonFired;
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
        // Only a confirmed purchase adds results, otherwise the caller's parameters pass through
        // untouched. Dictionary.Add throws on keys already present, so the incoming dictionary
        // must not hold these keys yet.
        if (m_IsConfirmed)
        {
            if (m_PonyId != null)
            {
                parameters.Add("OPEN_MYSTERY_BOX_POP_UP", null);
                parameters.Add(SELECTED_PONY_ID_KEY, m_PonyId);
            }

            parameters.Add(IS_CONFIRMED_KEY, m_IsConfirmed);
            if (m_Parameters.ContainsKey(PURCHASE_CALLBACK_KEY))
            {
                // The callback object received at open time is handed on as is; this class never
                // invokes it.
                parameters.Add(PURCHASE_CALLBACK_KEY, m_Parameters[PURCHASE_CALLBACK_KEY]);
            }
        }

        base.CloseView(parameters);
    }

    protected override void StartOpeningSequence()
    {
        // Shows the top HUD with its back button state and disables its buttons before the base
        // opening runs.
        SingletonComponent<TopHUDController>.Instance.Show(true, TopHUDBackButton.eState.Back, string.Empty, null);
        SingletonComponent<TopHUDController>.Instance.ToggleButtons(false);

        base.StartOpeningSequence();
    }

    protected override void StartClosingSequence()
    {
        // hacking to attempt to find out where the popup is closed from.
        // sometimes it gets closed because another popup triggered a transition.
        // as such, the appropriate results canot be found in this instance, 
        // and that triggers a NullReferenceException.

        if (FlowManager.Instance.LastUsedActionKey == "CLOSE")
        {
            base.StartClosingSequence();
        }
        else
        {
            OnPopupViewClosed();
        }
    }

    private void OnPurchaseButtonFired()
    {
        // Detaching first makes the handler one-shot, so a second press cannot grant or spend
        // twice.
        m_PurchaseButton.ButtonFiredResponse -= OnPurchaseButtonFired;

        m_IsConfirmed = true;

        if (m_PonyId != null)
        {
            PocketPonyData data = PocketPonyDataManager.Instance.GetPonyData(m_PonyId);

            MysteryBoxCurrencyManager.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.PonyPurchase, 1, data.MysteryBoxRarity);

            SaveManager.Instance.PurchasedPony = (string)m_PonyId;

            // Only BitCurrency and GemCurrency spend; any other or unresolved type grants the box
            // without spending.
            if (m_CurrencyType == typeof(BitCurrency))
            {
                SingletonComponent<TopHUDController>.Instance.BitUIController.SpendCurrency((string)m_PonyId, m_Cost, 1, true);
            }
            else if (m_CurrencyType == typeof(GemCurrency))
            {
                SingletonComponent<TopHUDController>.Instance.GemUIController.SpendCurrency((string)m_PonyId, m_Cost, 1, true);
            }
        }

        // Triggering CLOSE is also what lets StartClosingSequence take its base path.
        FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
    }

    #endregion
}
