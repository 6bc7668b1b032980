/// <summary>
/// Bottles of the POWER boost.
/// </summary>
public class BoostPowerCurrency : BoostCurrency
{
}
