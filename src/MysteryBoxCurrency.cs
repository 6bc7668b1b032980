/*
 * Treats mystery boxes as virtual currencies. Each box type maps to its own empty ICurrency
 * subclass, and every static helper turns a box type into that Type before calling
 * PocketPonyCurrencyManager.Instance. Box types missing from CURRENCY_DICTIONARY, such as NONE,
 * make the getters return 0 and make set, spend and give calls do nothing. GetBoxTypeForCurrency
 * walks the same map in reverse.
 */
using TelraTia.VirtualCurrencies;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The subclasses carry no data and serve only as distinct Type keys. The Type overload of
/// GiveFunds accepts only types that derive from this class.
/// </summary>
public abstract class MysteryBoxCurrency : ICurrency { }

public class MysteryBoxCommonCurrency : MysteryBoxCurrency { }
public class MysteryBoxRareCurrency : MysteryBoxCurrency { }
public class MysteryBoxUltraRareCurrency : MysteryBoxCurrency { }
public class MysteryBoxLegendaryCurrency : MysteryBoxCurrency { }
public class MysteryBoxRainbowCurrency : MysteryBoxCurrency { }
public class MysteryBoxWinterCurrency : MysteryBoxCurrency { }

public static class MysteryBoxCurrencyManager {
    private const string SAVE_KEY_MYSTERY_BOX_CURRENCY = "MysteryBoxCurrency";

    /// <summary>
    /// This map is the only link between box types and currencies. A box type added here becomes
    /// usable by every helper below.
    /// </summary>
    public static readonly Dictionary<eMysteryBoxType, Type> CURRENCY_DICTIONARY = new Dictionary<eMysteryBoxType, System.Type> {
        { eMysteryBoxType.COMMON, typeof(MysteryBoxCommonCurrency)},
        { eMysteryBoxType.RARE, typeof(MysteryBoxRareCurrency)},
        { eMysteryBoxType.ULTRA_RARE, typeof(MysteryBoxUltraRareCurrency)},
        { eMysteryBoxType.LEGENDARY, typeof(MysteryBoxLegendaryCurrency)},
        { eMysteryBoxType.RAINBOW, typeof(MysteryBoxRainbowCurrency)},
        { eMysteryBoxType.WINTER, typeof(MysteryBoxWinterCurrency)},
    };

    /// <summary>
    /// An in-memory static flag; nothing in this class reads it.
    /// </summary>
    private static bool m_HasOpenedMysteryBox = false;
    public static bool HasOpenedMysteryBox {
        get {
            return m_HasOpenedMysteryBox;
        }
        set {
            m_HasOpenedMysteryBox = value;
        }
    }

    /// <summary>
    /// Sums the holdings of every type in eMysteryBoxType.ALL, with unmapped types adding 0. For
    /// example, 3 common and 2 rare boxes give 5.
    /// </summary>
    public static int NumBoxes {
        get {
            int num = 0;
            for (int i = 0; i < eMysteryBoxType.ALL.Count; i++) {
                num += GetFundsAmount(eMysteryBoxType.ALL[i]);
            }
            return num;
        }
    }

    public static int GetPackAmount(string packName, eMysteryBoxType boxType) {

        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            // Asks the currency manager for the amount of this box currency tied to packName.
            return PocketPonyCurrencyManager.Instance.GetCurrencyAmount(packName, CURRENCY_DICTIONARY[boxType]);
        }
        return 0;
    }

    public static int GetCurrencyCost(string packName, eMysteryBoxType boxType, Type currencyToSpend) {
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            return PocketPonyCurrencyManager.Instance.GetCurrencyCost(packName, CURRENCY_DICTIONARY[boxType], currencyToSpend);
        }
        return 0;
    }

    public static void SetTotalFunds(int amount, eMysteryBoxType boxType) {
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            PocketPonyCurrencyManager.Instance.SetTotalFunds(amount, CURRENCY_DICTIONARY[boxType]);
        }
    }

    public static void SpendFunds(string itemPurchased, int amountSpent, int quantityofItemPurchased, eMysteryBoxType boxType) {
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            PocketPonyCurrencyManager.Instance.SpendFunds(itemPurchased, amountSpent, quantityofItemPurchased, CURRENCY_DICTIONARY[boxType]);
        }
    }

    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, string packName, eMysteryBoxType boxType) {
        // The pack size is looked up first. For an unmapped box type it is 0, and the key check
        // below skips the give anyway.
        int amountGiven = MysteryBoxCurrencyManager.GetPackAmount(packName, boxType);
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amountGiven, CURRENCY_DICTIONARY[boxType]);
        }
    }

    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amountGiven, eMysteryBoxType boxType) {
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amountGiven, CURRENCY_DICTIONARY[boxType]);
        }
    }

    public static void GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amountGiven, Type mysteryBoxCurrency) {
        // IsSubclassOf is false for MysteryBoxCurrency itself and for unrelated currencies such as
        // XPCurrency, so calls with those types are ignored.
        if (mysteryBoxCurrency.IsSubclassOf(typeof(MysteryBoxCurrency))) {
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amountGiven, mysteryBoxCurrency);
        }
    }

    public static int GetFundsAmount(eMysteryBoxType boxType) {
        if (CURRENCY_DICTIONARY.ContainsKey(boxType)) {
            return PocketPonyCurrencyManager.Instance.GetFundsAmount(CURRENCY_DICTIONARY[boxType]);
        }
        return 0;
    }

    public static eMysteryBoxType GetBoxTypeForCurrency(Type currencyType) {
        // Scans the six entries and returns the first key whose Type equals currencyType, or NONE
        // if none matches.
        foreach(eMysteryBoxType key in CURRENCY_DICTIONARY.Keys) {
            if(CURRENCY_DICTIONARY[key] == currencyType) {
                return key;
            }
        }
        return eMysteryBoxType.NONE;
    }
}
