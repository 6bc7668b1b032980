using System;

/// <summary>
/// The player's funds in each currency. Only what the brought-in files call so far.
/// </summary>
public class PocketPonyCurrencyManager : Singleton<PocketPonyCurrencyManager>
{
    /// <summary>
    /// Where funds were given or spent (for telemetry).
    /// </summary>
    public enum eCurrencyLocation
    {
        DEBUGGING
    }

    /// <summary>
    /// Adds amount to the saved funds of the currency type.
    /// </summary>
    public void GiveFunds(eCurrencyLocation location, int amount, Type currencyType)
    {
        SaveManager.Instance.Save(currencyType.Name, SaveManager.Instance.Load(currencyType.Name, 0) + amount);
    }
}
