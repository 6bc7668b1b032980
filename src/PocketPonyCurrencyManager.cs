using System;
using System.Collections;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// Holds every currency balance (bits, gems, boosts, mystery boxes...), keyed by the currency's type
/// and saved through SaveManager, and answers what each pack holds and costs. Pack data comes from
/// Resources/Configs/CurrencyPacks.json: a pack name maps to {currency type: amount}; a price key
/// (StorePackBase's price prefix + pack name) maps to {content type: {currency spent: cost}}.
/// </summary>
public class PocketPonyCurrencyManager : Singleton<PocketPonyCurrencyManager>
{
    #region Nested Types

    /// <summary>
    /// Where in the game currency was given from.
    /// </summary>
    public enum eCurrencyLocation
    {
        PonyPurchase,
        STORE,
        DioramaReward,
        QuestReward,
        ThemedEventQuestReward,
        DiscordChallengeReward,
        ChallengePayoff,
        ReviveFTUX,
        CallForBackup,
        DEBUGGING,
    }

    #endregion

    #region Constants

    private const string PACKS_PATH = "Configs/CurrencyPacks";
    private const string SAVE_KEY_PREFIX = "Currency_";

    #endregion

    #region Fields

    private Hashtable m_Packs;

    #endregion

    #region Public Methods

    /// <summary>
    /// How much of the currency the pack holds; 0 for an unknown pack or a currency it lacks.
    /// </summary>
    public int GetCurrencyAmount(string packName, Type currencyType)
    {
        int amount = 0;
        (m_Packs[packName] as Hashtable).TryGetValue(currencyType.Name, ref amount);
        return amount;
    }

    /// <summary>
    /// What the pack's content of one currency costs in another; 0 when there is no such price.
    /// </summary>
    public int GetCurrencyCost(string packName, Type currencyContent, Type currencyToSpend)
    {
        int cost = 0;
        Hashtable prices = m_Packs[packName] as Hashtable;
        if (prices != null)
        {
            (prices[currencyContent.Name] as Hashtable).TryGetValue(currencyToSpend.Name, ref cost);
        }
        return cost;
    }

    public int GetFundsAmount(Type currencyType)
    {
        return SaveManager.Instance.Load(SaveKey(currencyType), 0);
    }

    public void GiveFunds(eCurrencyLocation giveLocation, int amount, Type currencyType)
    {
        SetTotalFunds(GetFundsAmount(currencyType) + amount, currencyType);
    }

    /// <summary>
    /// Takes the amount off the balance; callers check the balance first where a purchase may be refused.
    /// </summary>
    public void SpendFunds(string itemPurchased, int amountSpent, int quantityOfItemPurchased, Type currencyType)
    {
        SetTotalFunds(GetFundsAmount(currencyType) - amountSpent, currencyType);
    }

    public void SetTotalFunds(int amount, Type currencyType)
    {
        SaveManager.Instance.Save(SaveKey(currencyType), amount);
    }

    #endregion

    #region Protected Methods

    protected override void Initialize()
    {
        TextAsset packs = Resources.Load<TextAsset>(PACKS_PATH);
        m_Packs = (packs == null ? null : packs.text.hashtableFromJson()) ?? new Hashtable();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Balances are encrypted cloud keys, registered before each use as the other savers do.
    /// </summary>
    private static string SaveKey(Type currencyType)
    {
        string key = SAVE_KEY_PREFIX + currencyType.Name;
        SaveManager.Instance.AddCloudKey(key, true);
        return key;
    }

    #endregion
}
