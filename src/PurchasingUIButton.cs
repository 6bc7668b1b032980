/*
 * Base for buttons that show a price and either run a purchase flow or, when the purchase isn't
 * possible, run a redirect instead. Initialize stores the redirect action when m_RedirectToStore
 * is set, writes the cost into the child BoundedText and calls the subclass's Refresh. While a
 * redirect action exists, SetEnabled never disables the button; it only sets m_TriggerRedirect, so
 * a press runs the redirect instead of the flow action.
 */
using System;
using UnityEngine;
using PocketPonies.Utilities;

public abstract class PurchasingUIButton : TwoSpriteUIButton
{
    [SerializeField]
    [Header("Redirect")]
    protected bool m_RedirectToStore = true;

    protected BoundedText m_CostBoundedText = null;
    protected int m_Cost = 0;
    protected bool m_TriggerRedirect = false;

    protected System.Action m_FlowAction = null;
    protected System.Action m_RedirectAction = null;

    public bool WillTriggerRedirect
    {
        get
        {
            return m_TriggerRedirect;
        }
    }

    /// <summary>
    /// Removes before adding, so subscribing the same handler twice still runs it once per fire.
    /// </summary>
    public event System.Action FlowAction
    {
        add
        {
            m_FlowAction -= value;
            m_FlowAction += value;
        }
        remove
        {
            m_FlowAction -= value;
        }
    }

    public int Cost
    {
        get
        {
            return m_Cost;
        }
    }

    /// <summary>
    /// The redirect action is set before SetPurchaseCost because that call ends in Refresh, and a
    /// Refresh that calls SetEnabled takes the redirect path only if the action is already set.
    /// </summary>
    public virtual void Initialize(int cost)
    {
        if (m_RedirectToStore)
        {
            m_RedirectAction = RedirectToStore;
        }

        SetPurchaseCost(cost);
    }

    public override void SetEnabled(bool isEnabled)
    {
        if (m_RedirectAction == null)
        {
            base.SetEnabled(isEnabled);
            m_TriggerRedirect = false;
        }
        else
        {
            m_TriggerRedirect = !isEnabled;
        }
    }

    /// <summary>
    /// Base handling runs first; then an enabled button runs the flow action and a disabled one
    /// runs the redirect.
    /// </summary>
    public override void OnButtonFire()
    {
        base.OnButtonFire();

        if (!m_TriggerRedirect)
        {
            TriggerFlowAction();
        } 
        else if(m_TriggerRedirect && m_RedirectAction != null)
        {
            m_RedirectAction();
        }
    }

    /// <summary>
    /// Shows or hides the button's art and cost while the button keeps running, so its cost text still
    /// updates while hidden.
    /// </summary>
    public void SetActive(bool isActive)
    {
        foreach (Renderer buttonRenderer in GetComponentsInChildren<Renderer>(true))
        {
            buttonRenderer.enabled = isActive;
        }
    }

    /// <summary>
    /// After this, the next SetEnabled call goes through the base path and truly disables the
    /// button.
    /// </summary>
    public void ClearRedirectAction()
    {
        m_RedirectAction = null;
    }

    /// <summary>
    /// Looks up the BoundedText on every call, inactive children included; one must exist under the
    /// button.
    /// </summary>
    protected void SetPurchaseCost(int cost)
    {
        m_Cost = cost;

        m_CostBoundedText = GetComponentInChildren<BoundedText>(true);
        m_CostBoundedText.UpdateText(m_Cost.ToString());

        Refresh();
    }

    public abstract void Refresh(bool forceEnabled = false);

    protected virtual void TriggerFlowAction()
    {
        if (m_FlowAction != null)
        {
            m_FlowAction();
        }
    }

    /// <summary>
    /// Does nothing by default; subclasses provide the redirect.
    /// </summary>
    protected virtual void RedirectToStore()
    {
    }
}
