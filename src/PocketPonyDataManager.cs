/*
 * Loads every pony's data from a JSON config chosen by an A/B group, and indexes it by pony id, by
 * element and by mystery-box rarity. Initialize reads the group and purchase mode from
 * ConfigurationManager, loads the file locally or through DataServerClient, and subscribes to the
 * Swrve initialized callback to reload with fresh config. A server reply arrives later through
 * OnDataServerClientResponse, which replaces the data and rebuilds the index dictionaries. Diorama
 * queries combine the static diorama content lists with the loaded rarities, split into classic
 * and rainbow sets, and take unlock state from StoreUtilities. Most queries read m_PoniesData
 * directly, so a load must have completed first.
 */
using UnityEngine;
using System.Collections.Generic;
using PocketPonies.Utilities;
using TelraTia.JsonUtilities;
using System;
using System.Collections;

public class PocketPonyDataManager : Singleton<PocketPonyDataManager>
{
    public const string JSON_FILE_NAME = "PocketPoniesData";
    private const string JSON_FILE_NAME_FORMAT = "PocketPoniesData{0}";
    private const string JSON_FULL_PATH_FORMAT = "Assets/Resources/Configs/PocketPoniesData{0}.json";
    /// <summary>
    /// Config key whose string value is appended to the file name: group "A" formats
    /// PocketPoniesData{0} into PocketPoniesDataA.
    /// </summary>
    private const string CONFIGURATION_MANAGER_AB_TEST_KEY = "ABTestFileExtension_PocketPoniesData";
    private const bool IS_HUMAN_READABLE = false;
    private const bool SORT_ALPHABETICALLY = true;
    private const string JSON_VERSION_KEY = "VERSION";
    /// <summary>
    /// Version used when the JSON has no VERSION entry; it is passed on to each PocketPonyData.
    /// </summary>
    private const int SERIALIZATION_VERSION = 0;

    private const string CONFIG_KEY_PURCHASE_OPTION = "PurchaseOption_UseMysteryBoxes";
    private const bool DEFAULT_PURCHASING = true;

    /// <summary>
    /// Null until the first load; each pony id maps to one PocketPonyData instance, which the two
    /// index dictionaries share.
    /// </summary>
    private Dictionary<ePocketPonyId, PocketPonyData> m_PoniesData = null;
    /// <summary>
    /// Both index dictionaries are rebuilt by InitializePonyDictionaries and hold only ponies in
    /// ALL_AVAILABLE.
    /// </summary>
    private Dictionary<eMysteryBoxType, List<PocketPonyData>> m_RarityDictionary = new Dictionary<eMysteryBoxType, List<PocketPonyData>>();
    private Dictionary<eElementId, List<PocketPonyData>> m_ElementDictionary = new Dictionary<eElementId, List<PocketPonyData>>();
    /// <summary>
    /// Cache of GetDioramaForPony results keyed by pony id, filled lazily and never cleared, since
    /// diorama content comes from static lists rather than the loaded data.
    /// </summary>
    private Hashtable m_PocketPonyDiorama = new Hashtable();

    private string m_ABGroup = null;
    private bool m_RequiresMysteryBoxPurchase = true;

    public bool RequiresMysteryBoxPurchase { get { return m_RequiresMysteryBoxPurchase; } }

    /// <summary>
    /// Where a pony sits: its diorama and its index in that diorama's content list, or NONE and -1
    /// when no diorama lists it.
    /// </summary>
    public struct sPonyDioramaWrapper
    {
        public eSaddlebagDiorama DioramaId;
        public int OrderIndex;
    }

    /// <summary>
    /// Returns null for an id with no loaded data; m_PoniesData must already be loaded.
    /// </summary>
    public PocketPonyData GetPonyData(ePocketPonyId ponyId)
    {
        if (m_PoniesData.ContainsKey(ponyId))
        {
            return m_PoniesData[ponyId];
        }

        return null;
    }

    /// <summary>
    /// The data of the pony of that index in ePocketPonyId.ALL (a pony id as an int); null for NONE's -1.
    /// </summary>
    public PocketPonyData GetPonyData(int ponyIndex)
    {
        return ponyIndex < 0 ? null : GetPonyData(ePocketPonyId.ALL[ponyIndex]);
    }

    /// <summary>
    /// Loads a group's file into a new dictionary without touching this instance's state, always
    /// from the local path; DestroyImmediate frees the temporary JSONFile at once.
    /// </summary>
    public static Dictionary<ePocketPonyId, PocketPonyData> LoadImmediate(string group = "A")
    {
        string fullPath = JSONFile.DefaultPathWithKey(string.Format(JSON_FILE_NAME_FORMAT, (object)group), true);
        JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();

        jsonFile.Initialize(fullPath);
        Dictionary<ePocketPonyId, PocketPonyData> ponyData = LoadFromJsonFile(jsonFile);
        DestroyImmediate(jsonFile);

        return ponyData;
    }

	/// <summary>
	/// The purchase mode and A/B group are read before LoadAllPonies, because the group decides
	/// which file it reads.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

        m_RequiresMysteryBoxPurchase = ConfigurationManager.Instance.GetBoolValue(CONFIG_KEY_PURCHASE_OPTION, DEFAULT_PURCHASING);
        m_ABGroup = ConfigurationManager.Instance.GetStringValue(CONFIGURATION_MANAGER_AB_TEST_KEY, "A");
        LoadAllPonies();

        // Setup callback for asynchronous load
        SwrveComponent.m_OnSwrveInitialized += OnSwrveResourceUpdated;
	}

    /// <summary>
    /// Clears m_PoniesData so the null guard in LoadAllPonies lets it reload. If no file comes
    /// back, as while a server reply is pending, the old data is restored; the index dictionaries
    /// were not cleared, so they still match it.
    /// </summary>
    private void OnSwrveResourceUpdated()
    {
        m_ABGroup = ConfigurationManager.Instance.GetStringValue(CONFIGURATION_MANAGER_AB_TEST_KEY, "A");
        m_RequiresMysteryBoxPurchase = ConfigurationManager.Instance.GetBoolValue(CONFIG_KEY_PURCHASE_OPTION, DEFAULT_PURCHASING);
        Dictionary<ePocketPonyId, PocketPonyData> previousData = m_PoniesData;
        m_PoniesData = null;
        LoadAllPonies();
        // Keep the previous data until a server reply replaces it.
        if (m_PoniesData == null)
        {
            m_PoniesData = previousData;
        }
    }

    /// <summary>
    /// Reads the file locally when no DataServerClient exists; otherwise asks the server client,
    /// whose result may be null, with OnDataServerClientResponse handling a later reply.
    /// </summary>
    private void LoadAllPonies()
    {
        JSONFile jsonFile = null;
        string jsonFileName = string.Format(JSON_FILE_NAME_FORMAT, m_ABGroup);

        // Without a data server client, load the file locally.
        if(DataServerClient.IsInstanceNull)
        {
            string fullPath = JSONFile.DefaultPathWithKey(jsonFileName, true);
            jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(fullPath);
        }
        else
        {
            jsonFile = DataServerClient.Instance.GetJSONFileForKey(jsonFileName, OnDataServerClientResponse);
        }


        // Loads only when nothing is loaded yet, so a file returned here never overwrites existing
        // data.
        if(jsonFile != null && m_PoniesData == null)
        {
            m_PoniesData = LoadFromJsonFile(jsonFile);
            InitializePonyDictionaries();
        }

        // Destroy is used only in play mode, since Unity requires DestroyImmediate outside it; in
        // edit mode the instance is left alive.
        if(Application.isPlaying)
        {
            Destroy(jsonFile);
        }
    }

    /// <summary>
    /// Null, failed or empty replies are ignored and the current data stays; any other reply
    /// replaces it.
    /// </summary>
    private void OnDataServerClientResponse(DataServerRequest request)
    {
        if(request != null
            && request.DidError == false
            && !string.IsNullOrEmpty(request.Data))
        {
            LoadFromJsonString(request.Data);
        }
    }

    /// <summary>
    /// Returns a read-only copy so callers can't change the cached list, and returns null with a
    /// warning, not an empty list, when no available pony has that box type.
    /// </summary>
    public IList<PocketPonyData> GetPoniesForBoxType(eMysteryBoxType boxType)
    {
        if (!m_RarityDictionary.ContainsKey(boxType) || m_RarityDictionary[boxType].Count == 0)
        {
            Debug.LogWarning("No pocket ponies for rarity selected");
            return null;
        }

        return new List<PocketPonyData>(m_RarityDictionary[boxType]).AsReadOnly();
    }

    /// <summary>
    /// Same contract as GetPoniesForBoxType: a read-only copy, or null with a warning when the
    /// element has no available ponies.
    /// </summary>
    public IList<PocketPonyData> GetPoniesForElement(eElementId element)
    {
        if(!m_ElementDictionary.ContainsKey(element) || m_ElementDictionary[element].Count == 0)
        {
            Debug.LogWarning("No pocket ponies for element selected");
            return null;
        }

        return new List<PocketPonyData>(m_ElementDictionary[element]).AsReadOnly();
    }

    /// <summary>
    /// Copy of the diorama's full content, classic and rainbow, in content order, or an empty list
    /// for an unknown diorama; GetDioramaForPony takes OrderIndex from this order.
    /// </summary>
    public List<ePocketPonyId> GetAllPoniesFromDiorama(eSaddlebagDiorama dioramaId)
    {
        if (eSaddlebagDiorama.DIORAMA_CONTENT.ContainsKey(dioramaId))
        {
            return new List<ePocketPonyId>((List<ePocketPonyId>)eSaddlebagDiorama.DIORAMA_CONTENT[dioramaId]);
        }

        return new List<ePocketPonyId>();
    }

    /// <summary>
    /// Removes rainbow ponies by each pony's derived Rarity; every listed pony must have an entry
    /// in m_PoniesData, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public List<ePocketPonyId> GetPoniesFromDiorama(eSaddlebagDiorama dioramaId)
    {
        if (eSaddlebagDiorama.DIORAMA_CONTENT.ContainsKey(dioramaId))
        {
            List<ePocketPonyId> ponies = new List<ePocketPonyId>((List<ePocketPonyId>)eSaddlebagDiorama.DIORAMA_CONTENT[dioramaId]);
            ponies.RemoveAll(x => m_PoniesData[x].Rarity == ePocketPonyRarity.RAINBOW);

            return ponies;
        }

        return new List<ePocketPonyId>();
    }

    /// <summary>
    /// The opposite filter: keeps only ponies whose Rarity is RAINBOW.
    /// </summary>
    public List<ePocketPonyId> GetRainbowPoniesFromDiorama(eSaddlebagDiorama dioramaId)
    {
        if (eSaddlebagDiorama.DIORAMA_CONTENT.ContainsKey(dioramaId))
        {
            List<ePocketPonyId> ponies = new List<ePocketPonyId>((List<ePocketPonyId>)eSaddlebagDiorama.DIORAMA_CONTENT[dioramaId]);
            ponies.RemoveAll(x => m_PoniesData[x].Rarity != ePocketPonyRarity.RAINBOW);

            return ponies;
        }

        return new List<ePocketPonyId>();
    }

    /// <summary>
    /// Scans dioramas in DIORAMA_ORDER_LIST order and caches the answer, a not-found result
    /// included, so each pony is searched only once.
    /// </summary>
    public sPonyDioramaWrapper GetDioramaForPony(ePocketPonyId ponyId)
    {
        if (m_PocketPonyDiorama.ContainsKey(ponyId) == false)
        {
            // Find the pony in the eSaddlebagDiorama.DIORAMA_CONTENT and return the diorama it's in...
            int i = 0, j = 0;
            List<ePocketPonyId> poniesInCollection = null;

            sPonyDioramaWrapper ponyDioramaWrapper = new sPonyDioramaWrapper();
            ponyDioramaWrapper.DioramaId = eSaddlebagDiorama.NONE;
            ponyDioramaWrapper.OrderIndex = -1;

            for (i = 0; i < eSaddlebagDiorama.DIORAMA_ORDER_LIST.Count; ++i)
            {
                poniesInCollection = GetAllPoniesFromDiorama((eSaddlebagDiorama)eSaddlebagDiorama.DIORAMA_ORDER_LIST[i]);
                for (j = 0; j < poniesInCollection.Count; ++j)
                {
                    if (poniesInCollection[j] == ponyId)
                    {
                        ponyDioramaWrapper.DioramaId = (eSaddlebagDiorama)eSaddlebagDiorama.DIORAMA_ORDER_LIST[i];
                        ponyDioramaWrapper.OrderIndex = j;
                        // break leaves only the inner loop and the outer scan goes on, so if a
                        // pony appeared in two dioramas, the later one in order would be cached.
                        break;
                    }
                }
            }

            m_PocketPonyDiorama.Add(ponyId, ponyDioramaWrapper);
        }

        // The struct is boxed in the Hashtable, so callers get a copy and can't change the cached
        // entry through it.
        return (sPonyDioramaWrapper)m_PocketPonyDiorama[ponyId];
    }

    /// <summary>
    /// Averages over unlocked ponies that have progression; integer division truncates, so levels
    /// 3, 4 and 4 give 11 / 3 = 3, and the result is 0 when no pony qualifies.
    /// </summary>
    public int GetAveragePonyLevel()
    {
        int totalPonies = 0;
        int totalLevels = 0;
        PocketPonyProgression ponyProgression = null;

        foreach (PocketPonyData data in m_PoniesData.Values)
        {
            if (StoreUtilities.IsPonyUnlocked(data.PonyId))
            {
                ponyProgression = PocketPonyProgressionManager.Instance.GetPonyProgression(data.PonyId);

                if (ponyProgression != null)
                {
                    totalPonies++;
                    totalLevels += ponyProgression.Level;
                }
            }
        }
        
        return totalPonies > 0 ? totalLevels / totalPonies : 0;
    }

    /// <summary>
    /// Checks classic ponies only; an unknown diorama or an empty list gives true, since no pony
    /// fails the check.
    /// </summary>
    public bool IsDioramaCompleted(eSaddlebagDiorama diorama)
    {
        List<ePocketPonyId> ponies = GetPoniesFromDiorama(diorama);
        for (int i = 0; i < ponies.Count; ++i)
        {
            if (StoreUtilities.IsPonyUnlocked(ponies[i]) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The same check over the diorama's rainbow ponies only.
    /// </summary>
    public bool IsRainbowDioramaCompleted(eSaddlebagDiorama diorama)
    {
        List<ePocketPonyId> ponies = GetRainbowPoniesFromDiorama(diorama);
        for (int i = 0; i < ponies.Count; ++i)
        {
            if (StoreUtilities.IsPonyUnlocked(ponies[i]) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks the set by the pony's own rarity: a rainbow pony asks whether all rainbow ponies of
    /// its diorama are unlocked, any other pony whether all classic ones are.
    /// </summary>
    public bool IsDioramaCompleted(ePocketPonyId ponyId)
    {
        eSaddlebagDiorama diorama = GetDioramaForPony(ponyId).DioramaId;
        
        if (m_PoniesData[ponyId].Rarity == ePocketPonyRarity.RAINBOW)
        {
            return IsRainbowDioramaCompleted(diorama);
        }
        
        return IsDioramaCompleted(diorama);
    }

    /// <summary>
    /// Counts unlocked classic ponies only; rainbow ponies of the diorama are not counted.
    /// </summary>
    public int GetNbPoniesUnlockedForDiorama(eSaddlebagDiorama diorama)
    {
        int nbUnlocked = 0;
        List<ePocketPonyId> ponies = GetPoniesFromDiorama(diorama);
        for (int i = 0; i < ponies.Count; ++i)
        {
            if (StoreUtilities.IsPonyUnlocked(ponies[i]))
            {
                ++nbUnlocked;
            }
        }

        return nbUnlocked;
    }

    public int GetNbPoniesUnlockedForDiorama(ePocketPonyId ponyId)
    {
        return GetNbPoniesUnlockedForDiorama(GetDioramaForPony(ponyId).DioramaId);
    }

    /// <summary>
    /// Raises each entry of the caller's maxStats to the highest HP, power and projectile count
    /// among ponies whose derived Rarity matches. Higher existing values are kept, so the caller
    /// seeds the array, which must be long enough for the three stat indices.
    /// </summary>
    public void GetMaxStartingStats(ePocketPonyRarity rarity, int[] maxStats)
    {
        foreach (PocketPonyData data in m_PoniesData.Values)
        {
            if (data.Rarity == rarity)
            {
                maxStats[(int)ePocketPonyStats.QUALITY_HP] = Mathf.Max(maxStats[(int)ePocketPonyStats.QUALITY_HP], data.HP);
                maxStats[(int)ePocketPonyStats.QUALITY_POWER] = Mathf.Max(maxStats[(int)ePocketPonyStats.QUALITY_POWER], data.Power);
                maxStats[(int)ePocketPonyStats.QUALITY_PROJECTILES] = Mathf.Max(maxStats[(int)ePocketPonyStats.QUALITY_PROJECTILES], data.NumberOfProjectiles);
            }
        }
    }

    #region Custom Methods

    /// <summary>
    /// First adds one entry for each pony key in the JSON. It then gives default data to missing
    /// classic ponies and copies the counterpart's data for missing rainbow ponies.
    /// </summary>
    private static Dictionary<ePocketPonyId, PocketPonyData> LoadFromJsonFile(JSONFile jsonFile)
    {
        // Read once before the loop, so every pony gets the same version.
        int serializationVersion = jsonFile.GetIntValue(JSON_VERSION_KEY, SERIALIZATION_VERSION);
        Dictionary<ePocketPonyId, PocketPonyData> ponyDataDictionary = new Dictionary<ePocketPonyId, PocketPonyData>();

        Hashtable json = jsonFile.Values;
        ePocketPonyId ponyId = ePocketPonyId.NONE;

        // Load data for all pones that we have data for...
        foreach (DictionaryEntry entry in json)
        {
            // A value that isn't a Hashtable, such as a plain number, throws InvalidCastException
            // at the cast and is skipped; other exception types still propagate.
            try
            {
                ponyId = (ePocketPonyId)entry.Key.ToString();

                ponyDataDictionary.Add(ponyId,
                                       new PocketPonyData(ponyId,
                                                          (Hashtable)entry.Value,
                                                          serializationVersion));
            }
            catch (InvalidCastException)
            {
                // We can expect the JSON dump to have data we don't care about written into it,
                // just ignore...
            }
        }

        // For earh pony we don't have data for, use a default...
        for(int i = 0; i < ePocketPonyId.ALL.Count; ++i)
        {
            // Runs after the JSON loop, so only ponies missing from the file get filled in.
            ponyId = (ePocketPonyId)ePocketPonyId.ALL[i];

            if(!ponyDataDictionary.ContainsKey(ponyId))
            {
                // Ids in ALL that are in neither ALL_CLASSIC nor ALL_RAINBOW get no entry, so
                // GetPonyData returns null for them.
                if(ePocketPonyId.ALL_CLASSIC.Contains(ponyId))
                {
                    // A missing classic pony gets the constructor defaults: 1 HP, 1 power, 1
                    // projectile, cost 0 in BitCurrency.
                    ponyDataDictionary.Add(ponyId, new PocketPonyData(ponyId));
                }
                else if(ePocketPonyId.ALL_RAINBOW.Contains(ponyId))
                {
                    // The counterpart is found only if it came from the JSON or was added earlier
                    // in this loop; otherwise the template is null and the rainbow pony gets
                    // default stats, still with RAINBOW rarity.
                    string strippedPonyIdString = ePocketPonyId.StrippedPonyId(ponyId);
                    // Assign data to the existing data of the counterpart
                    // Note : Crash when querying ponies that are out of bound of the logical range
                    PocketPonyData template = ponyDataDictionary.ContainsKey((ePocketPonyId)strippedPonyIdString) ? ponyDataDictionary[(ePocketPonyId)strippedPonyIdString] : null;
                        
                    ponyDataDictionary.Add(ponyId, new PocketPonyData(ponyId, template));
                }
            }
        }

        return ponyDataDictionary;
    }

    /// <summary>
    /// Parses the reply into a temporary JSONFile set up with the current group's path, then
    /// replaces m_PoniesData without the null guard that LoadAllPonies uses, and rebuilds the
    /// indexes.
    /// </summary>
    private void LoadFromJsonString(string jsonString)
    {
        if(!string.IsNullOrEmpty(jsonString))
        {
            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            string fullPath = JSONFile.DefaultPathWithKey(string.Format(JSON_FILE_NAME_FORMAT, m_ABGroup), true);
            jsonFile.Initialize(fullPath);
            jsonFile.ParseFromString(jsonString);
            m_PoniesData = LoadFromJsonFile(jsonFile);
            InitializePonyDictionaries();
            Destroy(jsonFile);
        }
    }

    /// <summary>
    /// Clears before rebuilding so a reload leaves no entries from old data; ponies are grouped by
    /// MysteryBoxRarity, the raw rarity, not by the derived Rarity.
    /// </summary>
    private void InitializePonyDictionaries()
    {
        m_RarityDictionary.Clear();
        m_ElementDictionary.Clear();

        foreach (PocketPonyData data in m_PoniesData.Values)
        {
            // Only add not hidden ponies to the dictionary.
            if (!ePocketPonyId.ALL_AVAILABLE.Contains(data.PonyId))
            {
                continue;
            }

            if(!m_ElementDictionary.ContainsKey(data.Element))
            {
                m_ElementDictionary.Add(data.Element, new List<PocketPonyData>());
            }

            m_ElementDictionary[data.Element].Add(data);

            if(!m_RarityDictionary.ContainsKey(data.MysteryBoxRarity))
            {
                m_RarityDictionary.Add(data.MysteryBoxRarity, new List<PocketPonyData>());
            }

            m_RarityDictionary[data.MysteryBoxRarity].Add(data);
        }
    }
    #endregion
}
