/*
 * Maps each boost kind to its currency type and forwards every query or transaction to
 * PocketPonyCurrencyManager.Instance with that type. The methods share only the static map and do
 * no work of their own besides the lookup.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Boost bottles, one currency per boost kind; kinds absent from CURRENCY_DICTIONARY (NONE) read as 0
/// and are ignored when writing.
/// </summary>
public static class BoostCurrencyManager
{
    /// <summary>
    /// Only HP, POWER and PROJECTILE are mapped; every method checks ContainsKey first, so an
    /// unmapped kind never reaches the currency manager and never throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<eBoostType, Type> CURRENCY_DICTIONARY = new Dictionary<eBoostType, Type>
    {
        { eBoostType.HP, typeof(BoostHPCurrency) },
        { eBoostType.POWER, typeof(BoostPowerCurrency) },
        { eBoostType.PROJECTILE, typeof(BoostProjectileCurrency) },
    };

    public static int GetPackAmount(string packName, eBoostType boostType)
    {
        if (CURRENCY_DICTIONARY.ContainsKey(boostType))
        {
            return PocketPonyCurrencyManager.Instance.GetCurrencyAmount(packName, CURRENCY_DICTIONARY[boostType]);
        }
        return 0;
    }

    public static int GetCurrencyCost(string packName, eBoostType boostType, Type currencyToSpend)
    {
        if (CURRENCY_DICTIONARY.ContainsKey(boostType))
        {
            return PocketPonyCurrencyManager.Instance.GetCurrencyCost(packName, CURRENCY_DICTIONARY[boostType], currencyToSpend);
        }
        return 0;
    }

    /// <summary>
    /// Does nothing for an unmapped kind, so a purchase of it spends nothing.
    /// </summary>
    public static void SpendFunds(string itemPurchased, int amountSpent, int quantityOfItemPurchased, eBoostType boostType)
    {
        if (CURRENCY_DICTIONARY.ContainsKey(boostType))
        {
            PocketPonyCurrencyManager.Instance.SpendFunds(itemPurchased, amountSpent, quantityOfItemPurchased, CURRENCY_DICTIONARY[boostType]);
        }
    }

    /// <summary>
    /// Gives the amount of this boost that the pack holds.
    /// </summary>
    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, string packName, eBoostType boostType)
    {
        if (CURRENCY_DICTIONARY.ContainsKey(boostType))
        {
            // The amount comes from GetPackAmount, which repeats the same map lookup; it cannot
            // fall to 0 here because the kind was just found.
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, GetPackAmount(packName, boostType), CURRENCY_DICTIONARY[boostType]);
        }
    }

    public static int GetFundsAmount(eBoostType boostType)
    {
        if (CURRENCY_DICTIONARY.ContainsKey(boostType))
        {
            // Returns the player's held amount of the mapped currency, and 0 for an unmapped kind.
            return PocketPonyCurrencyManager.Instance.GetFundsAmount(CURRENCY_DICTIONARY[boostType]);
        }
        return 0;
    }
}
