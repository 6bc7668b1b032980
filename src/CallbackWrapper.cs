using System;

/// <summary>
/// Callbacks handed along the flow as one parameter (PURCHASE_CALLBACK): a purchase confirmation
/// popup returns it when the purchase is confirmed, and the view it returns to triggers it.
/// </summary>
public class CallbackWrapper
{
    public event Action Callback;

    /// <summary>
    /// Calls every callback; with clearCallbacks the wrapper then forgets them.
    /// </summary>
    public void Trigger(bool clearCallbacks)
    {
        if (Callback != null)
        {
            Callback();
        }

        if (clearCallbacks)
        {
            Callback = null;
        }
    }
}
