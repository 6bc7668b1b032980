/// <summary>
/// Bottles of the HP boost.
/// </summary>
public class BoostHPCurrency : BoostCurrency
{
}
