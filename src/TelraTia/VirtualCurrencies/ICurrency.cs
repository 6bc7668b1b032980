namespace TelraTia.VirtualCurrencies
{
  /// <summary>
  /// Marks a type as a virtual currency; balances and pack contents are keyed by the currency's type.
  /// </summary>
  public interface ICurrency
  {
  }
}
