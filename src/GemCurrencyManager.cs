/*
 * Wraps the shared currency manager for gem currency and adds a per-location pool of temporary gem
 * grants, held in a static dictionary. Temporary grants reach the real balance only when
 * ReleaseTemporaryFunds runs. SpendFunds runs it first, so pending gems count toward a purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GemCurrencyManager
{
    private static Dictionary<PocketPonyCurrencyManager.eCurrencyLocation, int> m_TempFunds;

    static GemCurrencyManager()
    {
        m_TempFunds = new Dictionary<PocketPonyCurrencyManager.eCurrencyLocation, int>();
    }

    private static int TotalTempFunds
    {
        get
        {
            int total = 0;

            foreach (int amount in m_TempFunds.Values)
            {
                total += amount;
            }

            return total;
        }
    }

    public static int GetPackAmountCost(string packName)
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyAmount(packName, typeof(GemCurrency));
    }

    public static int GetCurrencyCost(string packName, Type currencyTypeToSpend)
    {
        return PocketPonyCurrencyManager.Instance.GetCurrencyCost(packName, typeof(GemCurrency), currencyTypeToSpend);
    }

    /// <summary>
    /// The check allows spending down to exactly zero: with 10 gems a cost of 10 passes, while 11
    /// fails without spending or telemetry.
    /// </summary>
    public static bool SpendFunds(string itemPurchased, int amountSpent, int quantityOfItemPurchased)
    {
        ReleaseTemporaryFunds();

        int amountOfFunds = GetFundsAmount();
        if ((amountOfFunds - amountSpent) >= 0)
        {
            PocketPonyCurrencyManager.Instance.SpendFunds(itemPurchased, amountSpent, quantityOfItemPurchased, typeof(GemCurrency));
            
            SingletonComponent<CustomTelemetryEvents>.Instance.IncreaseSoftIAPCount();
            return true;
        }

        return false;
    }

    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amount, bool temporary = false)
    {
        if (temporary == true)
        {
            if (m_TempFunds.ContainsKey(giveLocation) == false)
            {
                m_TempFunds.Add(giveLocation, 0);
            }

            // Repeated grants to the same location add up, so 5 then 3 leaves 8 pending.
            m_TempFunds[giveLocation] += amount;
        }
        else
        {
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amount, typeof(GemCurrency));
        }
    }

    public static int GetFundsAmount()
    {
        return PocketPonyCurrencyManager.Instance.GetFundsAmount(typeof(GemCurrency));
    }

    public static void ReleaseTemporaryFunds()
    {
        // GiveFunds with temporary false doesn't modify the dictionary, so the key enumeration
        // stays valid; the clear afterwards drops the released amounts.
        foreach (PocketPonyCurrencyManager.eCurrencyLocation location in m_TempFunds.Keys)
        {
            GiveFunds(location, m_TempFunds[location], false);
        }

        m_TempFunds.Clear();
    }
}
