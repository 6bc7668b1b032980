using UnityEngine;
using System.Collections.Generic;
using System;
using TelraTia;
using TelraTia.Economy;
using TelraTia.Events;
using TelraTia.GUIControl;
using TelraTia.Purchasing;
using TelraTia.Utilities;
using PocketPonies.Utilities;

/// <summary>
/// Creates and updates 2 buttons, one for Gem purchase, and another for Coin
/// purchase for reviving. The clicking behaviours are handled in this class,
/// either to trigger an action back to save when a purchase is successful or
/// to call a custom action and opens up a popup.
/// </summary>
public class ReviveButton : ReviveEffectController
{
    /// <summary>
    /// Reference to Purchasing UI Button for Gem purchase.
    /// </summary>
    private PurchasingUIButton m_GemButton;
    /// <summary>
    /// Reference to Purchasing UI Button for Bit purchase.
    /// </summary>
    private PurchasingUIButton m_BitButton;
    /// <summary>
    /// Current Active Button (either GemButton or BitButton)
    /// </summary>
    protected PurchasingUIButton m_ActiveButton;
    /// <summary>
    /// Type of the current Currency used for Revive.
    /// </summary>
    protected System.Type m_CurrencyType;
    /// <summary>
    /// Cost of the Revive for the active currency.
    /// </summary>
    protected int m_Cost;
    /// <summary>
    /// Action to execute when a purchase was successful.
    /// </summary>
    protected System.Action m_FlowAction;

    /// <summary>
    /// Return the Touch Handler of the active button.
    /// </summary>
    public TouchHandler TouchHandler => null == m_ActiveButton ? null : m_ActiveButton.TouchHandler;

    /// <summary>
    /// Creates a Gameplay Event to know how many Revives per Pony.
    /// </summary>
    /// <returns>Dictionary containing a Pony Id.</returns>
    public Dictionary<string, object> GetReviveParameters()
    {
        // PonyId, currency and cost of the current setup, passed to the confirmation popup.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("PonyId", m_Progression.PonyId);
        parameters.Add("ReviveCurrency", m_CurrencyType);
        parameters.Add("ReviveCost", m_Cost);

        return parameters;
    }

    /// <summary>
    /// Sends an event back to the button whenever it has been clicked.
    /// </summary>
    public event UIButtonResponse ButtonFiredResponse
    {
        add
        {
            if (null != m_ActiveButton)
            {
                // Removing first keeps a handler from being added twice; handlers go only to the
                // button active now and are lost if it changes.
                m_ActiveButton.ButtonFiredResponse -= value;
                m_ActiveButton.ButtonFiredResponse += value;
            }
        }
        remove
        {
            if (null != m_ActiveButton)
            {
                m_ActiveButton.ButtonFiredResponse -= value;
            }
        }
    }

    /// <summary>
    /// Toggles the input of the Active Button.
    /// </summary>
    /// <param name="isEnabled">Whether the input should be enabled or
    /// disabled.</param>
    public void SetEnabled(bool isEnabled)
    {
        if (null != m_ActiveButton)
        {
            m_ActiveButton.SetEnabled(isEnabled);
        }
    }

    /// <summary>
    /// Displays all the references relevant to this Revive Button.
    /// </summary>
    public override void Show()
    {
        base.Show();

        if (null != m_ActiveButton)
        {
            // A forced fatigue hides the purchase button but still shows the timer.
            m_ActiveButton.SetActive(!m_Progression.ForceFatigue);
            m_ActiveButton.Refresh(false);
        }

        UpdateTimeText();
    }

    /// <summary>
    /// Hides all the references this Revive Button uses.
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        if (null != m_ActiveButton)
        {
            // Don't disable here since we need the text to update.
            m_ActiveButton.SetActive(false);
        }
    }


    /// <summary>
    /// Clears the state of the initialization.
    /// </summary>
    protected override void ResetInitialization()
    {
        base.ResetInitialization();

        m_ActiveButton = null; 
        m_CurrencyType = null;
        m_Cost = 0;
    }

    /// <summary>
    /// Initialize the button to use for the appropriate currency use for revive.
    /// </summary>
    protected override void InitializeActiveButton()
    {   
        base.InitializeActiveButton();

        // The pony level decides currency and cost, both written back by reference.
        PocketPonyLevellingManager.Instance.SetReviveInfoForProgression(
            m_Progression.Level,
            ref m_CurrencyType,
            ref m_Cost);

        if (null == m_GemButton)
        {
            m_GemButton = GetComponentInChildren<GemUIButton>(true);
        }

        if (null == m_BitButton)
        {
            m_BitButton = GetComponentInChildren<BitUIButton>(true);
        }

        // Only one currency button stays shown; if the currency is neither type, no active button
        // is set and the controller stays uninitialized, so no revive animation runs.
        if (m_CurrencyType == typeof(GemCurrency))
        {
            m_BitButton.gameObject.SetActive(false);

            m_ActiveButton = m_GemButton;
        }
        else if (m_CurrencyType == typeof(BitCurrency))
        {
            m_GemButton.gameObject.SetActive(false);

            m_ActiveButton = m_BitButton;
        }

        if (null != m_ActiveButton)
        {
            if (!m_ActiveButton.gameObject.activeSelf)
            {
                m_ActiveButton.gameObject.SetActive(true);
            }

            m_ActiveButton.Initialize(m_Cost);
            // Subscribed on each setup.
            m_ActiveButton.FlowAction += TriggerFlowAction;

            m_IsInitialized = true;
        }
    }

    /// <summary>
    /// Updates the time left on the fatigue currency.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Redraws the countdown only while it is visible and time is left.
        if (null != m_TimeText &&
            m_TimeText.gameObject.activeSelf &&
            m_Progression.FatigueTimeLeft > TimeSpan.Zero)
        {
             UpdateTimeText();
        }
    }



    /// <summary>
    /// Triggers the revive flow action back to Save.
    /// </summary>
    protected void TriggerFlowAction()
    {
        // Before the faint tutorial is done, revive requests are ignored entirely.
        if (!SaveManager.Instance.HasCompletedFaintFtux)
        {
            // Prevent revive in the face of FTUX.
            return;
        }
        
        if (null != m_FlowAction)
        {
            m_FlowAction();
        }

        GoToRevivePopup();
    }

    protected virtual void GoToRevivePopup()
    {
        FlowManager.Instance.TriggerAction(
            "GO_TO_REVIVE_CONFIRMATION_POPUP",
            GetReviveParameters());
    }



    // Variables ------------------------------------------------------

    /// <summary>
    /// Bounded Text to display the fatigue time.
    /// </summary>
    [SerializeField]
    [Header("Timer Visual")]
    private BoundedText m_TimeText;

    /// <summary>
    /// Previous Time Span, used to only update the Text when it changes.
    /// </summary>
    private TimeSpan m_PreviousTimespan;

    // Revive ---------------------------------------------------------

    /// <summary>
    /// Updates the Time of the Revive Fatigue.
    /// </summary>
    private void UpdateTimeText()
    {
        // Text is redrawn only when ShouldUpdateTime reports a change, to save work every frame.
        if (null != m_TimeText &&
            m_PreviousTimespan.ShouldUpdateTime(m_Progression.FatigueTimeLeft))
        {
            m_PreviousTimespan = m_Progression.FatigueTimeLeft;
            m_TimeText.UpdateText(TimeUtilities.GetTimerString(m_PreviousTimespan));
        }
    }
}
