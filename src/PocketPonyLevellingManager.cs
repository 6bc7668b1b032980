/*
 * Loads a per-level progression table from JSON, from a bundled file or the data server, for an
 * A/B group read from configuration. It answers level, XP, cost and revive questions from that
 * table. Rows are numbered 1..n in file order and sorted, so row i normally holds level i+1.
 * InitializeLevelCap then works out, for each rarity, the span of levels where it appears and its
 * maximum stats, and per-rarity queries work on the rows inside that span. Pony progressions are
 * read and saved through PocketPonyProgressionManager, and rarities come from
 * PocketPonyDataManager. A reload on Swrve initialisation or a later server reply replaces the
 * table and rebuilds these caches.
 */
using TelraTia.JsonUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PocketPonyLevellingManager : Singleton<PocketPonyLevellingManager> {
    public const string JSON_FILE_NAME = "PocketPoniesProgression";
    /// <summary>
    /// The group suffix is appended here, so group A reads PocketPoniesProgressionA.
    /// </summary>
    private const string JSON_FILE_NAME_FORMAT = "PocketPoniesProgression{0}";
    private const string JSON_FULL_PATH = "Assets/Resources/Configs/PocketPoniesProgression{0}.json";
    private const string CONFIGURATION_MANAGER_AB_TEST_KEY = "ABTestFileExtension_PocketPoniesProgression";

    private const bool IS_HUMAN_READABLE = false;

    private const string JSON_VERSION_KEY = "VERSION";
    private const int SERIALIZATION_VERSION = 0;
    //list of ordered data
    private const string JSON_MAIN_KEY = "ORDERED_LIST";

    /// <summary>
    /// Level rows sorted by level; null until the first load.
    /// </summary>
    private List<PocketPonyLevelProgression> m_OrderedLevelling = null;
    /// <summary>
    /// The A/B group suffix; configuration falls back to "A".
    /// </summary>
    private string m_ABGroup;

    /// <summary>
    /// Maps each rarity to {first level, last level} among rows whose ContainsRarityForLevel is
    /// true. Rarities that never appear have no entry and get the fallback values below.
    /// </summary>
    private readonly Dictionary<ePocketPonyRarity, int[]> m_LevelRange = new Dictionary<ePocketPonyRarity, int[]>();
    /// <summary>
    /// Per rarity, {health, power, projectiles}: the starting maxima plus the increases from every
    /// row in that rarity's span.
    /// </summary>
    private readonly Dictionary<ePocketPonyRarity, int[]> m_MaxStats = new Dictionary<ePocketPonyRarity, int[]>();

    /// <summary>
    /// Returned for any rarity with no entry in m_MaxStats.
    /// </summary>
    private static readonly int[] DEFAULT_MAX_STATS = new int[] { 1, 1, 1 };

    public IList<PocketPonyLevelProgression> GetPonyOrderedLevelling(ePocketPonyId ponyId) {
        PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId);
        return GetPonyOrderedLevelling(ponyData.Rarity);
    }

    public IList<PocketPonyLevelProgression> GetPonyOrderedLevelling(ePocketPonyRarity ponyRarity) {
        if (m_LevelRange.ContainsKey(ponyRarity)) {
            // A span of [3,7] gives minIndex 2 and a count of 7-2=5, which covers the rows for
            // levels 3..7. The second GetRange argument is a count, not an end index.
            int minIndex = (int)m_LevelRange[ponyRarity][0] - 1;
            int maxIndex = (int)m_LevelRange[ponyRarity][1] - minIndex;
            return m_OrderedLevelling.GetRange(minIndex, maxIndex);
        } else {
            // A rarity with no span gets the whole table as a read-only wrapper.
            return m_OrderedLevelling.AsReadOnly();
        }
    }

    public int[] GetMaxStats(ePocketPonyRarity ponyRarity) {
        // The stored array itself is returned, so a caller that writes into it changes the cached
        // maxima.
        if (m_MaxStats.ContainsKey(ponyRarity)) {
            return m_MaxStats[ponyRarity];
        } else {
            return DEFAULT_MAX_STATS;
        }
    }

    /// <summary>
    /// Builds a table from the local file for the given group without touching the singleton's
    /// state. The temporary JSONFile is destroyed before returning.
    /// </summary>
    public static List<PocketPonyLevelProgression> LoadImmediate(string group = "A") {
        List<PocketPonyLevelProgression> levelingList = new List<PocketPonyLevelProgression>();
        JSONFile jsonFile = null;

        string jsonFilePath = JSONFile.DefaultPathWithKey(string.Format(JSON_FILE_NAME_FORMAT, group), true);
        jsonFile = ScriptableObject.CreateInstance<JSONFile>();
        jsonFile.Initialize(jsonFilePath);

        levelingList = LoadFromJsonFile(jsonFile);
        UnityEngine.Object.DestroyImmediate(jsonFile);
        return levelingList;
    }

    public bool IsReadyToLevel(ePocketPonyRarity ponyRarity, PocketPonyProgression progression) {
        // Ready when the total XP maps to a higher level than the stored one.
        int level = GetLevelForXp(ponyRarity, progression.TotalExp);
        return level > progression.Level;
    }

    public int GetLevelForXp(ePocketPonyId ponyId, int xp) {
        return GetLevelForXp(Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId).Rarity, xp);
    }

    public int GetLevelForXp(ePocketPonyRarity ponyRarity, int xp) {
        // Stays 1 when the rarity's first row already needs more XP than xp holds.
        int levelXp = 1;
        IList<PocketPonyLevelProgression> levelProgression = GetPonyOrderedLevelling(ponyRarity);
        if (levelProgression != null) {
            // Keeps the level of the last row whose requirement xp meets. With totals 0, 100 and
            // 250 for levels 1-3, an xp of 180 gives level 2.
            for (int i = 0; i < levelProgression.Count; ++i) {
                if (xp >= levelProgression[i].RequiredTotalXP) {
                    levelXp = levelProgression[i].Level;
                } else {
                    break;
                }
            }
        }
        return levelXp;
    }

    public int GetLevelForXp(int xp) {
        int levelXp = 1;
        // The same walk as above, over the full table instead of one rarity's slice.
        for (int i = 0; i < m_OrderedLevelling.Count; ++i) {
            if (xp >= m_OrderedLevelling[i].RequiredTotalXP) {
                levelXp = m_OrderedLevelling[i].Level;
            } else {
                break;
            }
        }
        return levelXp;
    }

    public int GetXpForLevel(ePocketPonyId ponyId, int xp) {
        // The second argument is passed on as the level.
        return GetXpForLevel(Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId).Rarity, xp);
    }

    public int GetXpForLevel(ePocketPonyRarity ponyRarity, int level) {
        int xp = 0;
        IList<PocketPonyLevelProgression> levelProgression = GetPonyOrderedLevelling(ponyRarity);
        // Returns 0 for level 1 or lower, and for a level missing from the rarity's slice.
        if (levelProgression != null && level > 1) {
            for (int i = 0; i < levelProgression.Count; ++i) {
                if (level == levelProgression[i].Level) {
                    xp = levelProgression[i].RequiredTotalXP;
                    break;
                }
            }
        }
        return xp;
    }

    public int GetXpForLevel(int level) {
        int xp = 0;
        // Indexes directly, relying on row level-1 holding that level. Levels outside 1..Count
        // give 0.
        if (level > 0 && level <= m_OrderedLevelling.Count) {
            xp = m_OrderedLevelling[level - 1].RequiredTotalXP;
        }
        return xp;
    }

    public static int[] GetPonyMaxLevelCount(Dictionary<ePocketPonyId, PocketPonyData> allPonyData = null, List<PocketPonyLevelProgression> orderedLevelling = null) {
        if (allPonyData == null) {
            // When no data is passed in, both the pony data and the table are loaded for group A.
            allPonyData = PocketPonyDataManager.LoadImmediate("A"); //always starting with A group
        }
        if (orderedLevelling == null) {
            orderedLevelling = LoadImmediate("A"); //always starting with A group
        }

        int[] levelingSummary = new int[orderedLevelling.Count];
        foreach (PocketPonyData ponyData in allPonyData.Values) {
            // Entry i counts the ponies whose rarity appears in row i. Two ponies present in rows
            // 0-2 plus one pony only in row 2 give [2,2,3].
            for (int i = 0; i < orderedLevelling.Count; ++i) {
                if (orderedLevelling[i].ContainsRarityForLevel(ponyData.Rarity)) {
                    levelingSummary[i]++;
                }
            }
        }
        return levelingSummary;
    }

    public void SetReviveInfoForProgression(int level, ref Type purchaseCurrency, ref int purchaseCost) {
        // The ref arguments keep their incoming values unless a row supplies new ones.
        string currency = string.Empty;
        int reviveIndex = level - 1;
        // A level outside the table falls back to the first row.
        if (reviveIndex >= 0 && reviveIndex < m_OrderedLevelling.Count) {
            currency = m_OrderedLevelling[reviveIndex].CurrencyToRevive;
            purchaseCost = m_OrderedLevelling[reviveIndex].CostToRevive;
        }
        else if(m_OrderedLevelling.Count > 0)
        {
            currency = m_OrderedLevelling[0].CurrencyToRevive;
            purchaseCost = m_OrderedLevelling[0].CostToRevive;
        }

        if (!string.IsNullOrEmpty(currency)) {
            // Type.GetType returns null for a name it cannot resolve, and that null then
            // overwrites purchaseCurrency.
            purchaseCurrency = Type.GetType(currency);
        }
    }

    public TimeSpan GetReviveTimeForProgression(PocketPonyProgression progression) {
        // Starts as zero, then takes the first row's time, then the pony's own row if its level is
        // in range.
        TimeSpan revivalTime = new TimeSpan();
        if (m_OrderedLevelling.Count > 0)
        {
            revivalTime = m_OrderedLevelling[0].TimeToRevive;
        }

        int reviveIndex = progression.Level - 1;
        if (reviveIndex >= 0 && reviveIndex < m_OrderedLevelling.Count) {
            revivalTime = m_OrderedLevelling[reviveIndex].TimeToRevive;
        }
        return revivalTime;
    }

    public int GetStartLevelForRarity(ePocketPonyRarity rarity) {
        if (m_LevelRange.ContainsKey(rarity)) {
            return m_LevelRange[rarity][0];
        }
        // A rarity with no span defaults to level 1.
        return 1;
    }

    public int GetLevelCapForRarity(ePocketPonyRarity rarity) {
        if (m_LevelRange.ContainsKey(rarity)) {
            return m_LevelRange[rarity][1];
        }
        return 1;
    }

    public int GetCostToLevelUp(ePocketPonyId ponyId, Type currencyType) {
        PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);
        PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId);

        int nextLevel = progression.Level + 1;
        // A pony already at its cap costs 0.
        if (nextLevel <= GetLevelCapForRarity(ponyData.Rarity)) {
            IList<PocketPonyLevelProgression> levelCardUpgrades = GetPonyOrderedLevelling(ponyId);
            int minLevel = GetStartLevelForRarity(ponyData.Rarity);
            // For span [3,7] and a pony at level 4, nextLevel is 5 and the index is 2. Only bit
            // and gem currencies have a cost; any other type falls through to 0.
            if (currencyType == typeof(BitCurrency)) {
                //subtracting the native level of the pony, so that we can index into the upgrade list
                return levelCardUpgrades[nextLevel - minLevel].CostToLevel;
            } else if (currencyType == typeof(GemCurrency)) {
                return levelCardUpgrades[nextLevel - minLevel].GemCostToLevel;
            }
        }

        return 0;
    }

    public void SetPonyLevel(ePocketPonyId ponyId, int level) {
        PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);
        PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId);
        // The level is clamped to the rarity cap. The 0 sits where LevelUpPocketPony passes the
        // carried-over XP.
        progression.SetLevel(Mathf.Min(level, GetLevelCapForRarity(ponyData.Rarity)), 0);
        progression.Save();
    }

    public bool IsPonyMaxLevel(ePocketPonyId ponyID) {
        PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyID);
        PocketPonyData ponyData = Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyID);

        int maxLevel = GetLevelCapForRarity(ponyData.Rarity);
        return progression.Level >= maxLevel;
    }

    public bool LevelUpPocketPony(ePocketPonyId ponyId, bool isCarryingOverXP, bool isDioramaComplete = false) {
        // Looks up the pony's rarity, then levels it up through the overload below.
        return LevelUpPocketPony(ponyId, Singleton<PocketPonyDataManager>.Instance.GetPonyData(ponyId).Rarity, isCarryingOverXP, isDioramaComplete);
    }

    public bool LevelUpPocketPony(ePocketPonyId ponyId, ePocketPonyRarity ponyRarity, bool isCarryingOverXP, bool isDioramaComplete = false) {
        PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyId);

        int levelCap = GetLevelCapForRarity(ponyRarity);
        // At the cap nothing changes and false is returned.
        if (progression.Level < levelCap) {
            int xpCarryOver = 0;
            // No XP is carried into the final level. Level-1 is the row of the current level in
            // the full table.
            if (isCarryingOverXP && progression.Level + 1 < levelCap) {
                xpCarryOver = GetXpCarryOver(progression.Level - 1, progression.TotalExp, isDioramaComplete);
            }
            progression.SetLevel(progression.Level + 1, xpCarryOver);
            progression.Save();
            return true;
        }
        return false;
    }

    public void GiveCompletedDioramaPonyRewards(eSaddlebagDiorama diorama) {
        List<ePocketPonyId> ponyIdsList = Singleton<PocketPonyDataManager>.Instance.GetAllPoniesFromDiorama(diorama);
        for(int i = 0; i < ponyIdsList.Count; ++i) {
            // The diorama flag makes XP carry over even when it already meets the next level's
            // requirement.
            LevelUpPocketPony(ponyIdsList[i], true, true);//if more stats are earned after diorama completion they should be added here
            PocketPonyProgression progression = Singleton<PocketPonyProgressionManager>.Instance.GetPonyProgression(ponyIdsList[i]);
            // The flag is set after the level-up has saved, so the progression is saved a second
            // time.
            progression.EarnsDoubleXP = true;
            progression.Save();
        }
    }
    #region Initialization
    protected override void Initialize() {
        base.Initialize();
        // The group must be read first, because LoadAllLevelStats builds the file name from it.
        m_ABGroup = ConfigurationManager.Instance.GetStringValue(CONFIGURATION_MANAGER_AB_TEST_KEY, "A");
        LoadAllLevelStats();
        // Each Swrve initialisation rereads the group and reloads the table.
        SwrveComponent.m_OnSwrveInitialized += OnSwrveResourceUpdated;
    }

    private void OnSwrveResourceUpdated() {
        m_ABGroup = ConfigurationManager.Instance.GetStringValue(CONFIGURATION_MANAGER_AB_TEST_KEY, "A");
        List<PocketPonyLevelProgression> previousLevelling = m_OrderedLevelling;
        // Cleared so that the null check in LoadAllLevelStats lets a freshly loaded table replace
        // it.
        m_OrderedLevelling = null;
        LoadAllLevelStats();
        // Keep the previous table until a server reply replaces it.
        if (m_OrderedLevelling == null) {
            m_OrderedLevelling = previousLevelling;
        }
    }

    #endregion
    #region Load/parsing
    private void LoadAllLevelStats() {
        JSONFile jsonFile = null;
        string jsonFilePath = string.Format(JSON_FILE_NAME_FORMAT, m_ABGroup);
        // Reads the bundled file when no data server client exists; otherwise asks the server
        // client for the file.
        if (DataServerClient.IsInstanceNull) {
            string jsonFileFullPath = JSONFile.DefaultPathWithKey(jsonFilePath, true);
            jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(jsonFileFullPath);
        } else {
            // OnDataServerClientResponse is the callback. If it later gets data, the table is
            // replaced again.
            jsonFile = DataServerClient.Instance.GetJSONFileForKey(jsonFilePath, OnDataServerClientResponse);
        }

        // Parses only while no table is held, so a table set by a server reply is not overwritten
        // by this result.
        if (jsonFile != null && m_OrderedLevelling == null) {
            m_OrderedLevelling = LoadFromJsonFile(jsonFile);
            InitializeLevelCap();
        }
        // Releases the JSONFile once it has been parsed.
        Destroy(jsonFile);
    }

    private void OnDataServerClientResponse(DataServerRequest request) {
        // Errors and empty replies are ignored, and the current table stays.
        if (request != null && !request.DidError && !String.IsNullOrEmpty(request.Data)) {
            LoadFromJsonString(request.Data);
        }
    }

    private static List<PocketPonyLevelProgression> LoadFromJsonFile(JSONFile jsonFile) {
        // The version defaults to 0 when the file has no VERSION key.
        int version = jsonFile.GetIntValue(JSON_VERSION_KEY, SERIALIZATION_VERSION);

        List<PocketPonyLevelProgression> loadedList = new List<PocketPonyLevelProgression>();
        // "as ArrayList" yields null when the key is missing or not an array, and ParseLevelList
        // then falls back to one default row.
        loadedList = ParseLevelList(jsonFile.GetObjectValue(JSON_MAIN_KEY, null) as ArrayList, version);

        return loadedList;
    }

    /// <summary>
    /// The server text is parsed into a JSONFile set up with the group's path. It then replaces the
    /// table unconditionally and rebuilds the rarity caches.
    /// </summary>
    private void LoadFromJsonString(string jsonString) {
        if (!String.IsNullOrEmpty(jsonString)) {
            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            string jsonFileFullPath = JSONFile.DefaultPathWithKey(string.Format(JSON_FILE_NAME_FORMAT, m_ABGroup), true);
            jsonFile.Initialize(jsonFileFullPath);
            jsonFile.ParseFromString(jsonString);
            m_OrderedLevelling = LoadFromJsonFile(jsonFile);
            InitializeLevelCap();
            Destroy(jsonFile);
        }
    }

    private static List<PocketPonyLevelProgression> ParseLevelList(ArrayList levelStatList, int configVersion) {
        List<PocketPonyLevelProgression> levelUpList = new List<PocketPonyLevelProgression>();
        if (levelStatList != null) {
            // Levels are numbered by position, and null entries are skipped without using a
            // number, so entries [A, null, B] become levels 1 and 2.
            int level = 1;
            foreach (Hashtable table in levelStatList) {
                if (table != null) {
                    levelUpList.Add(new PocketPonyLevelProgression(level, table, configVersion));
                    level++;
                }
            }
        }
        if (levelUpList.Count == 0) {
            //if the json config somehow parses to nothing then add a default level 1 for logic to handle smoothly
            levelUpList.Add(new PocketPonyLevelProgression());
        }
        // Sorted with CompareLevels, so index order follows level order.
        levelUpList.Sort(PocketPonyLevelProgression.CompareLevels);
        return levelUpList;
    }

    private void InitializeLevelCap() {
        // Returns before clearing, so an empty table leaves the earlier caches in place.
        if (m_OrderedLevelling.Count == 0) {
            return;
        }
        int minLevel = m_OrderedLevelling[0].Level;
        int maxLevel = m_OrderedLevelling[m_OrderedLevelling.Count - 1].Level;
        // Cleared so a reload does not add the per-level increases a second time.
        m_LevelRange.Clear();
        m_MaxStats.Clear();
        for (int levelIndex = 0; levelIndex < m_OrderedLevelling.Count; ++levelIndex) {
            for (int rarityIndex = 0; rarityIndex < ePocketPonyRarity.ALL.Count; ++rarityIndex) {
                ePocketPonyRarity rarity = ePocketPonyRarity.ALL[rarityIndex];
                if (m_OrderedLevelling[levelIndex].ContainsRarityForLevel(rarity)) {
                    if (!m_LevelRange.ContainsKey(rarity)) {
                        int[] levelRange = { m_OrderedLevelling[levelIndex].Level, m_OrderedLevelling[levelIndex].Level }; //min / max levels
                        m_LevelRange.Add(rarity, levelRange);
                    }
                    // Each later row containing the rarity raises the span's upper level.
                    m_LevelRange[rarity][1] = Mathf.Max(m_OrderedLevelling[levelIndex].Level, m_LevelRange[rarity][1]);

                    if (!m_MaxStats.ContainsKey(rarity)) {
                        int[] maxStats = { 0, 0, 0 };
                        // The data manager fills the array with the rarity's starting maxima.
                        Singleton<PocketPonyDataManager>.Instance.GetMaxStartingStats(rarity, maxStats);
                        m_MaxStats.Add(rarity, maxStats);
                    }
                    // Starting health 10 with AddedHealth of 2 and 3 in two rows gives 15.
                    m_MaxStats[rarity][0] += m_OrderedLevelling[levelIndex].AddedHealth;
                    m_MaxStats[rarity][1] += m_OrderedLevelling[levelIndex].AddedPower;
                    m_MaxStats[rarity][2] += m_OrderedLevelling[levelIndex].AddedProjectiles;
                }
            }

        }
    }

    private int GetXpCarryOver(int currentLevelIndex, int currentXP, bool isDioramaComplete = false) {
        int carryOver = 0;
        // Needs a valid current row and a next row; otherwise nothing carries over.
        if (currentLevelIndex >= 0 && currentLevelIndex + 1 < m_OrderedLevelling.Count) {
            PocketPonyLevelProgression nextLevelInfo = m_OrderedLevelling[currentLevelIndex + 1];
            // With a current total of 100, a next total of 250 and XP of 180, the carry-over is
            // 80. At 250 or more it is 0 unless the diorama is complete.
            if (currentXP < nextLevelInfo.RequiredTotalXP || isDioramaComplete) {
                //reset the users xp to portion that is left over
                carryOver = currentXP - m_OrderedLevelling[currentLevelIndex].RequiredTotalXP;
            }
        }
        return carryOver;
    }
    #endregion
}
