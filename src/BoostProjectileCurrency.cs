/// <summary>
/// Bottles of the PROJECTILE boost.
/// </summary>
public class BoostProjectileCurrency : BoostCurrency
{
}
