using System;
using System.Collections;
using TelraTia.JsonUtilities;

/// <summary>
/// One row of the levelling table (PocketPoniesProgression{group}.json, ORDERED_LIST): the total XP
/// the level needs, its price in bits and gems, the stats it adds, the revive price and time
/// (TimeToRevive in minutes, CurrencyToRevive a currency type name) and the rarities that have it
/// (Rarities, a list of ePocketPonyRarity names).
/// </summary>
public class PocketPonyLevelProgression
{
    private const string KEY_REQUIRED_TOTAL_XP = "RequiredTotalXP";
    private const string KEY_COST_TO_LEVEL = "CostToLevel";
    private const string KEY_GEM_COST_TO_LEVEL = "GemCostToLevel";
    private const string KEY_ADDED_HEALTH = "AddedHealth";
    private const string KEY_ADDED_POWER = "AddedPower";
    private const string KEY_ADDED_PROJECTILES = "AddedProjectiles";
    private const string KEY_COST_TO_REVIVE = "CostToRevive";
    private const string KEY_CURRENCY_TO_REVIVE = "CurrencyToRevive";
    private const string KEY_TIME_TO_REVIVE = "TimeToRevive";
    private const string KEY_RARITIES = "Rarities";

    private int m_RequiredTotalXP = 0;
    private int m_CostToLevel = 0;
    private int m_GemCostToLevel = 0;
    private int m_AddedHealth = 0;
    private int m_AddedPower = 0;
    private int m_AddedProjectiles = 0;
    private int m_CostToRevive = 0;
    private string m_CurrencyToRevive = string.Empty;
    private int m_MinutesToRevive = 0;
    private ArrayList m_Rarities = new ArrayList();

    /// <summary>
    /// A level 1 row that needs, costs and adds nothing.
    /// </summary>
    public PocketPonyLevelProgression()
    {
        Level = 1;
    }

    public PocketPonyLevelProgression(int level, Hashtable table, int configVersion)
    {
        Level = level;
        table.TryGetValue(KEY_REQUIRED_TOTAL_XP, ref m_RequiredTotalXP);
        table.TryGetValue(KEY_COST_TO_LEVEL, ref m_CostToLevel);
        table.TryGetValue(KEY_GEM_COST_TO_LEVEL, ref m_GemCostToLevel);
        table.TryGetValue(KEY_ADDED_HEALTH, ref m_AddedHealth);
        table.TryGetValue(KEY_ADDED_POWER, ref m_AddedPower);
        table.TryGetValue(KEY_ADDED_PROJECTILES, ref m_AddedProjectiles);
        table.TryGetValue(KEY_COST_TO_REVIVE, ref m_CostToRevive);
        table.TryGetValue(KEY_CURRENCY_TO_REVIVE, ref m_CurrencyToRevive);
        table.TryGetValue(KEY_TIME_TO_REVIVE, ref m_MinutesToRevive);
        table.TryGetValue(KEY_RARITIES, ref m_Rarities);
    }

    #region Properties

    public int Level { get; private set; }

    public int RequiredTotalXP { get { return m_RequiredTotalXP; } }

    /// <summary>
    /// The price in bits to reach this level.
    /// </summary>
    public int CostToLevel { get { return m_CostToLevel; } }

    public int GemCostToLevel { get { return m_GemCostToLevel; } }

    public int AddedHealth { get { return m_AddedHealth; } }

    public int AddedPower { get { return m_AddedPower; } }

    public int AddedProjectiles { get { return m_AddedProjectiles; } }

    public int CostToRevive { get { return m_CostToRevive; } }

    public string CurrencyToRevive { get { return m_CurrencyToRevive; } }

    public TimeSpan TimeToRevive { get { return TimeSpan.FromMinutes(m_MinutesToRevive); } }

    #endregion

    public bool ContainsRarityForLevel(ePocketPonyRarity rarity)
    {
        return m_Rarities.Contains((string)rarity);
    }

    public static int CompareLevels(PocketPonyLevelProgression x, PocketPonyLevelProgression y)
    {
        return x.Level.CompareTo(y.Level);
    }
}
