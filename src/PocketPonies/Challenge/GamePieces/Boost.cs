using System.Collections.Generic;

namespace PocketPonies.Challenge.GamePieces
{
    /// <summary>
    /// A bottle of boost to pick up; its kind is that of its currency.
    /// </summary>
    public class Boost : Pickup
    {
        public eBoostType Type
        {
            get
            {
                foreach (KeyValuePair<eBoostType, System.Type> boost in BoostCurrencyManager.CURRENCY_DICTIONARY)
                {
                    if (boost.Value == m_CurrencyType)
                    {
                        return boost.Key;
                    }
                }
                return eBoostType.NONE;
            }
        }
    }
}
