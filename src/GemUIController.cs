/*
 * Binds the shared currency UI controller to gem currency and a gem-specific give sound.
 */
using System;

public class GemUIController : CurrencyUIController
{
    private const string GIVE_GEM_SFX = "MLPPP_PO_Gems2Meter";
	protected override Type CurrencyType { get { return typeof(GemCurrency); } }
    protected override string GIVE_CURRENCY_SFX { get { return GIVE_GEM_SFX; } }
}
