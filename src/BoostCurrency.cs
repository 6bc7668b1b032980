using TelraTia.VirtualCurrencies;

/// <summary>
/// Marker base type, one subclass per boost kind, so boost bottles are held as separate currencies.
/// </summary>
public abstract class BoostCurrency : ICurrency
{
}
