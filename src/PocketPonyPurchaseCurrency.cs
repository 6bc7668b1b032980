using TelraTia.VirtualCurrencies;

/// <summary>
/// Base of the currencies a pony or a pack can be bought with (bits and gems).
/// </summary>
public abstract class PocketPonyPurchaseCurrency : ICurrency
{
}
