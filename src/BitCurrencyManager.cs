/// <summary>
/// Bits: the balance and pack amounts, held by PocketPonyCurrencyManager under BitCurrency.
/// </summary>
public static class BitCurrencyManager
{
    public static int GetPackAmountCost(string packName)
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyAmount(packName, typeof(BitCurrency));
    }

    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amount)
    {
        PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amount, typeof(BitCurrency));
    }

    public static int GetFundsAmount()
    {
        return PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(BitCurrency));
    }
}
