/*
 * Binds the shared currency display to BitCurrency and to its own give sound, overriding the two
 * hooks the base controller reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class BitUIController : CurrencyUIController {
    private const string GIVE_BITS_SFX = "MLPPP_OW_Coins2Meter";

    protected override System.Type CurrencyType
    {
        get
        {
            return typeof(BitCurrency);
        }
    }

    protected override string GIVE_CURRENCY_SFX
    {
        get
        {
            return GIVE_BITS_SFX;
        }
    }
}
