/*
 * Picks which pony a mystery box yields and keeps the counters that steer that pick. Initialize
 * loads the per-rank attempt table from local JSON or the data server, reads the purchase
 * duplicate limits and duplicate-reward amounts from configuration, then loads the saved
 * progression. GetNextReward seeds Unity's random generator from the attempt count and tries three
 * picks in turn: a ranking-filtered pick, a purchase pick limited to ponies not yet unlocked, and
 * a general pick that avoids the last pony. OnRewardGiven must follow it to consume the pending
 * ranking reward or purchase and advance the attempt count, and each such counter change is
 * written through SaveProgression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.MysteryBoxes.Probabilities {

	/// <summary>
	/// The Mystery Box Probability Manager is used to track probability progression for
	/// chests. As probabilities change, it should be the source for any chest-related
	/// sources; it's meant to abstract the source of chest probabilities from chest data in
	/// '.asset' files.
	/// 
	/// A new Mystery Box Probability Manager should be created on the progression of a player's
	/// persistent data (such as when or how pony data is created).
	/// 
	/// The manager should handle any version progression of probability data.
	/// </summary>
	public class MysteryBoxProbabilityManager : Singleton<MysteryBoxProbabilityManager> {

        const string JSON_FILE_NAME = "MysteryBoxProbabilities";
        const string JSON_FULL_PATH = "Assets/Resources/Configs/MysteryBoxProbabilities.json";
        const bool IS_HUMAN_READABLE = false;
        const string JSON_VERSION_KEY = "VERSION";
        const int SERIALIZATION_VERSION = 0;
        const string JSON_MAIN_KEY = "ATTEMPT_LIST";

        const string SAVE_KEY_PROGRESSION = "MysteryBoxProbabilityProgression";
        const int PROGRESSION_VERSION = 0;
        const string HASH_KEY_VERSION = "Ver";
        const string HASH_KEY_ATTEMPT_COUNT = "MysteryBoxAttemptCount";
        const string HASH_KEY_RANKING_COUNT = "MysteryBoxRankingCount";
        const string HASH_KEY_PENDING_PURCHASES = "PendingPurchases";
        const string HASH_KEY_PURCHASE_COUNT = "PurchaseCount";

        const int FTUX_REWARD_COUNTER = 1;

        const string CONFIG_KEY_DUPLICATE_PURCHASES = "MysteryBoxes_MaxPurchaseDuplicates";
        const string CONFIG_KEY_DUPLICATE_REWARDS = "MysteryBoxes_DuplicateRewards";
        const string CONFIG_KEY_MAX_LEVEL_DUPLICATE_MULTIPLIER = "MysteryBoxes_Max_Level_Duplicate_Reward_Multiplier";

        /// <summary>
        /// Per box type, how many purchased boxes may draw only ponies that are not yet unlocked.
        /// It is filled from config entries pairing a box type with a count and is compared with
        /// m_PurchaseCount.
        /// </summary>
        Dictionary<eMysteryBoxType, int> m_PreventDuplicates = new Dictionary<eMysteryBoxType, int>();
        /// <summary>
        /// Per box type, how many purchased boxes have been given. OnRewardGiven increments it
        /// while pending purchases remain; it is saved under PurchaseCount and cleared by Reset.
        /// </summary>
        Dictionary<eMysteryBoxType, int> m_PurchaseCount = new Dictionary<eMysteryBoxType, int>();

        /// <summary>
        /// Held in memory only and not serialized, so after a restart the first general pick can
        /// repeat the last pony. Only the general pick path sets it; ranking and purchase picks
        /// leave it unchanged.
        /// </summary>
        ePocketPonyId m_LastPonyIdUnboxed = ePocketPonyId.NONE;
        float m_DuplicateRewardMultiplier = 1;
        /// <summary>
        /// Per box type, a map from a resolved Type to an amount, read from config by
        /// LoadDuplicateRewards; GetDuplicateRewards scales it for max-level ponies.
        /// </summary>
        Dictionary<eMysteryBoxType, Dictionary<Type, int>> m_DuplicateRewards = new Dictionary<eMysteryBoxType, Dictionary<Type, int>>();

        /// <summary>
        /// Keyed by MysteryBoxAttempt.AttemptNb and looked up with the current rank number in
        /// GetNextReward. It stays null until a JSON source has been read.
        /// </summary>
        Dictionary<int, MysteryBoxAttempt> m_Attempts;

		int m_MysteryBoxAttemptCount;
        int m_RankingRewards;
        /// <summary>
        /// Not saved. Initialize sets it to the attempt count, each return from GetNextReward sets
        /// it to the attempt count plus one, and it alone drives IsCollectionInFTUX.
        /// </summary>
        int m_RewardCounter;
        /// <summary>
        /// Number of purchased boxes still to be resolved with duplicate prevention.
        /// SetAsPendingPurchase adds to it and each OnRewardGiven removes one.
        /// </summary>
        int m_PendingPurchases;

        /// <summary>
        /// The number of MysteryBoxes the player has attempted to open.
        /// </summary>
        public int MysteryBoxAttemptCount { get { return m_MysteryBoxAttemptCount; } }
        /// <summary>
        /// True while m_RewardCounter is at most 1. The first draw (attempt count 0) sets it to 1,
        /// so FTUX still holds; the next draw, after OnRewardGiven raised the count to 1, sets it
        /// to 2 and FTUX ends.
        /// </summary>
        public bool IsCollectionInFTUX { get { return m_RewardCounter <= FTUX_REWARD_COUNTER; } }

        /// <summary>
        /// Whether a ranking reward is pending, to be drawn by the next box opened.
        /// </summary>
        public bool IsNextRewardRanking { get { return m_RankingRewards > 0; } }

        // Ranking rewards are called internally, or in the data server after configs have been requested
        public void SetNextRewardAsRanking() { ++m_RankingRewards; SaveProgression(); }

        /// <summary>
        /// Sets down the number of Mystery Boxes which should have duplicates prevented once restored.
        /// </summary>
        public void SetAsPendingPurchase(int count) { 
            // Zero or negative counts are ignored, and nothing is saved for them.
            if (count > 0) {
                m_PendingPurchases += count; 
                SaveProgression();
            }
        }

        /// <summary>
        /// Gets the PocketPonyData on the chest for the given boxType. The boxType must correspond to an
        /// existing PocketPonyCollection asset.
        /// </summary>
        public PocketPonyData GetNextReward(eMysteryBoxType boxType) {
            // Initialize the random generator for rarity and pony selection.
            UnityEngine.Random.InitState(GameSeed.GetSeed(m_MysteryBoxAttemptCount));
            // The list belongs to PocketPonyDataManager; every filter below works on a copy, so
            // the manager's list keeps its entries.
            IList<PocketPonyData> availableRewards = PocketPonyDataManager.Instance.GetPoniesForBoxType(boxType);

            // The ranking pick needs a pending ranking reward, a loaded attempt table and an entry
            // whose AttemptNb equals the current rank number. If the filter leaves nothing,
            // control drops to the general pick, not to the purchase pick.
            if (m_RankingRewards > 0 && m_Attempts != null && m_Attempts.ContainsKey(AvatarProgression.Instance.CurrentRank.RankNumber)) {
                List<PocketPonyData> filteredRewards = new List<PocketPonyData>(availableRewards);
                m_Attempts[AvatarProgression.Instance.CurrentRank.RankNumber].FilterAvailablePonies(ref filteredRewards);
                if (filteredRewards.Count > 0) {
                    // Both early returns set the counter the same way as the general path, so
                    // IsCollectionInFTUX advances whichever pick is used.
                    m_RewardCounter = m_MysteryBoxAttemptCount + 1;
                    return filteredRewards[UnityEngine.Random.Range(0, filteredRewards.Count)];
                }
                UnityEngine.Debug.LogWarning("There are no ponies which meet the attempt requirement; returning random pony of expected rarity.");
            }
            else if (m_PendingPurchases > 0 && m_PreventDuplicates.ContainsKey(boxType)) {
                int currentCount = m_PurchaseCount.ContainsKey(boxType) ? m_PurchaseCount[boxType] : 0;
                // With a limit of 3 and two purchased boxes of this type already given,
                // currentCount is 2 and the pick is restricted; once the count reaches 3, the
                // general pick is used.
                if (currentCount < m_PreventDuplicates[boxType]) {
                    List<PocketPonyData> uniqueRewards = new List<PocketPonyData>(availableRewards);
                    // StoreUtilities.IsPonyUnlocked decides what counts as unlocked, and during
                    // FTUX it only counts ponies in its FTUX list.
                    uniqueRewards.RemoveAll(x => StoreUtilities.IsPonyUnlocked(x.PonyId));
                    if (uniqueRewards.Count > 0) {
                        m_RewardCounter = m_MysteryBoxAttemptCount + 1;
                        return uniqueRewards[UnityEngine.Random.Range(0, uniqueRewards.Count)];
                    }
                    UnityEngine.Debug.LogWarning("There are no unique ponies left to prevent purchasing duplicates; returning random pony of expected rarity.");
                }
            }

            // Also reached when a ranking or purchase pick finds no candidates.
            m_RewardCounter = m_MysteryBoxAttemptCount + 1;

            // Prevent Duplicates even after purchasing/restoring
            for (int i = availableRewards.Count - 1; i >= 0; --i) {
                // The last pony is removed only when at least two ponies remain, so a single-pony
                // list can still repeat. The list is copied before the removal, and only the first
                // match found from the end is removed.
                if (availableRewards.Count > 1 && availableRewards[i].PonyId == m_LastPonyIdUnboxed) {
                    availableRewards = new List<PocketPonyData>(availableRewards);
                    availableRewards.RemoveAt(i);
                    break;
                }
            }

            // Throws if the box type has no ponies.
            PocketPonyData ponyData = availableRewards[UnityEngine.Random.Range(0, availableRewards.Count)];
            // Stored so that the next general pick can skip this pony.
            m_LastPonyIdUnboxed = ponyData.PonyId;
            return ponyData;
        }

        /// <summary>
        /// Must run after GetNextReward for the same box. The attempt count it increments seeds the
        /// next draw, and the ranking reward or purchase it consumes decided which branch the draw
        /// took.
        /// </summary>
        public void OnRewardGiven(eMysteryBoxType boxType) {
            // A pending ranking reward and a pending purchase are each consumed once per box, both
            // in the same call if both are pending. The purchase count for this box type advances
            // even when the draw used the ranking branch.
            if (m_RankingRewards > 0) {
                --m_RankingRewards;
            }
            if (m_PendingPurchases > 0) {
                --m_PendingPurchases;
                if (!m_PurchaseCount.ContainsKey(boxType)) { m_PurchaseCount.Add(boxType, 0); }
                ++m_PurchaseCount[boxType];
            }

            ++m_MysteryBoxAttemptCount;
            // Any given reward clears the purchased-pony marker held by SaveManager.
            if (!string.IsNullOrEmpty(SaveManager.Instance.PurchasedPony)) {
                SaveManager.Instance.PurchasedPony = string.Empty;
            }
            SaveProgression();
        }

        /// <summary>
        /// Returns null when the box type has no configured duplicate rewards.
        /// </summary>
        public Dictionary<Type, int> GetDuplicateRewards(eMysteryBoxType boxType, ePocketPonyId ponyID) {
            if (m_DuplicateRewards.ContainsKey(boxType)) {
                // Gem Buff for Duplicates on Max Level Ponies
                if (PocketPonyLevellingManager.Instance.IsPonyMaxLevel(ponyID)) {
                    Dictionary<Type, int> duplicates = new Dictionary<Type, int>();
                    float value = 0;
                    foreach (var kvp in m_DuplicateRewards[boxType]) {
                        // Amounts are scaled, then truncated by the int cast; for example, 5 with
                        // a multiplier of 1.5 gives 7.5, which is stored as 7.
                        value = kvp.Value * m_DuplicateRewardMultiplier;
                        duplicates.Add(kvp.Key, (int)value);
                    }
                    return duplicates;
                }

                // Below max level the configured dictionary itself is returned, so a caller that
                // changes it changes the amounts for later calls.
                return m_DuplicateRewards[boxType];
            }
            return default(Dictionary<Type, int>);
        }

        /// <summary>
        /// Resets the attempt counter.
        /// </summary>
        public void Reset() {
            // Only progression counters are cleared; the attempt table, the config-derived limits
            // and rewards, and m_LastPonyIdUnboxed stay as they are.
            m_RewardCounter = m_MysteryBoxAttemptCount = 0;
            m_RankingRewards = 0;

            m_PurchaseCount.Clear();
            m_PendingPurchases = 0;
            SaveProgression();
        }

        /// <summary>
        /// Reads the local JSON into a temporary JSONFile and returns the full parsed list, without
        /// the AttemptNb filtering used for the table Initialize builds. The temporary instance is
        /// destroyed at once with DestroyImmediate.
        /// </summary>
        public static List<MysteryBoxAttempt> LoadImmediate() {
            JSONFile jsonFile = null;
            string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
            jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(path);
            List<MysteryBoxAttempt> jsonResult = LoadFromJsonFile(jsonFile);
            UnityEngine.Object.DestroyImmediate(jsonFile);
            return jsonResult;
        }

        /// <summary>
        /// The config-backed tables load first. The progression key is registered with SaveManager
        /// before it is loaded, and an empty save falls back to the separate legacy keys through
        /// Deserialize().
        /// </summary>
        protected override void Initialize() {
            base.Initialize();

            LoadProbabilities();
            LoadDuplicatePrevention();
            LoadDuplicateRewards();

            SaveManager.Instance.AddCloudKey(SAVE_KEY_PROGRESSION, false);
            string progressionData = SaveManager.Instance.Load(SAVE_KEY_PROGRESSION, string.Empty);
            if (!string.IsNullOrEmpty(progressionData)) {
                Deserialize(progressionData.hashtableFromJson());
            }
            else {
                Deserialize();
            }

            // Because the counter starts at the saved attempt count, a player with zero or one
            // attempt starts in FTUX.
            m_RewardCounter = m_MysteryBoxAttemptCount;
        }

		void LoadProbabilities() {
            JSONFile jsonFile = null;
            // Without a data server client, the local JSON file is read. Otherwise the client
            // returns a file and also calls OnDataServerClientResponse, which replaces the table
            // with the server data.
            if (DataServerClient.IsInstanceNull) {
                string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
                jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                jsonFile.Initialize(path);
            }
            else {
                jsonFile = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
            }
            
            // The table is filled only if it is still null, so a table already set, for example by
            // the callback, is kept.
            if (jsonFile != null && m_Attempts == null) {
                m_Attempts = LoadFromJsonFile2(jsonFile);
            }
            UnityEngine.Object.Destroy(jsonFile);
        }

        static Dictionary<int, MysteryBoxAttempt> LoadFromJsonFile2(JSONFile jsonFile) {
            Dictionary<int, MysteryBoxAttempt> dictionary = new Dictionary<int, MysteryBoxAttempt>();
            List<MysteryBoxAttempt> attemptList = LoadFromJsonFile(jsonFile);
            foreach (MysteryBoxAttempt attempt in attemptList) {
                // Entries with an AttemptNb of zero or less are dropped, and for a repeated
                // AttemptNb only the first entry is kept.
                if (attempt.AttemptNb > 0 && !dictionary.ContainsKey(attempt.AttemptNb)) {
                    dictionary.Add(attempt.AttemptNb, attempt);
                }
            }
            return dictionary;
        }

        static List<MysteryBoxAttempt> LoadFromJsonFile(JSONFile jsonFile) {
            List<MysteryBoxAttempt> attemptList = new List<MysteryBoxAttempt>();
            if (jsonFile != null) {
                int configVersion = jsonFile.GetIntValue(JSON_VERSION_KEY, 0);
                // A missing version key reads as 0 and is passed to each MysteryBoxAttempt
                // constructor. A missing main key, or one that is not an ArrayList, becomes null
                // through the as cast, and ParseAttempts then returns an empty list.
                attemptList = ParseAttempts(jsonFile.GetObjectValue(JSON_MAIN_KEY, null) as ArrayList, configVersion);
            }
            return attemptList;
        }

        static List<MysteryBoxAttempt> ParseAttempts(ArrayList attemptList, int configVersion) {
            List<MysteryBoxAttempt> attempts = new List<MysteryBoxAttempt>();
            if (attemptList != null) {
                // The foreach casts each element to Hashtable, and null elements are skipped.
                foreach (Hashtable entry in attemptList) {
                    if (entry != null) {
                        attempts.Add(new MysteryBoxAttempt(entry, configVersion));
                    }
                }
            }
            return attempts;
        }

        void LoadFromJsonString(string jsonString) {
            if (!string.IsNullOrEmpty(jsonString)) {
                JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
                jsonFile.Initialize(path);
                jsonFile.ParseFromString(jsonString);
                // Unlike LoadProbabilities, this replaces any existing table.
                m_Attempts = LoadFromJsonFile2(jsonFile);
                UnityEngine.Object.Destroy(jsonFile);
            }
        }

        void OnDataServerClientResponse(DataServerRequest request) {
            // A failed, empty or null response leaves the current table in place.
            if (request != null && !request.DidError && !string.IsNullOrEmpty(request.Data)) {
                LoadFromJsonString(request.Data);
            }
        }

        void LoadDuplicatePrevention() {
            m_PreventDuplicates.Clear();
            ArrayList duplicatePreventionConfigs = ConfigurationManager.Instance.GetValue<ArrayList>(CONFIG_KEY_DUPLICATE_PURCHASES, null);
            if (duplicatePreventionConfigs != null) {
                foreach (string configEntry in duplicatePreventionConfigs) {
                    // Each entry is split into a box type and a count. Entries with fewer than two
                    // parts are skipped, and so are counts that do not parse as int.
                    string[] boxTypeAndVal = SaveUtilities.StringToArray(configEntry);
                    if (boxTypeAndVal.Length > 1) {
                        try {
                            // The string-to-eMysteryBoxType conversion throws InvalidCastException
                            // for a name it does not accept; that is logged and the entry is
                            // skipped.
                            eMysteryBoxType theBox = (eMysteryBoxType)boxTypeAndVal[0];
                            int value = 0;
                            if (int.TryParse(boxTypeAndVal[1], out value)) {
                                m_PreventDuplicates.Add(theBox, value);
                            }
                        }
                        catch (InvalidCastException e) {
                            UnityEngine.Debug.LogWarning("Expected config with format: 'eMysteryBoxType:int'\n" + e);
                        }
                    }
                }
            }
        }

        void LoadDuplicateRewards() {
            m_DuplicateRewards.Clear();
            Hashtable duplicateRewardConfigs = ConfigurationManager.Instance.GetValue<Hashtable>(CONFIG_KEY_DUPLICATE_REWARDS, null);
            // The max-level multiplier defaults to 1, which leaves amounts unchanged.
            m_DuplicateRewardMultiplier = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_MAX_LEVEL_DUPLICATE_MULTIPLIER, 1);
            if (duplicateRewardConfigs != null) {
                foreach (DictionaryEntry entry in duplicateRewardConfigs) {
                    try {
                        // Each key names a box type and each value should be a Hashtable. Any
                        // other value becomes null and the overload skips it.
                        eMysteryBoxType boxType = (eMysteryBoxType)entry.Key.ToString();
                        LoadDuplicateRewards(boxType, entry.Value as Hashtable);
                    }
                    catch (InvalidCastException e) {
                        UnityEngine.Debug.LogWarning("Expected config with format: 'eMysteryBoxType:int'\n" + e);
                    }
                }
            }
        }

        void LoadDuplicateRewards(eMysteryBoxType boxType, Hashtable hashtable) {
            if (hashtable != null) {
                m_DuplicateRewards.Add(boxType, new Dictionary<Type, int>());
                Type getType;
                int getValue = 0;
                foreach (DictionaryEntry entry in hashtable) {
                    // Keys are type names resolved with Type.GetType. Names that do not resolve,
                    // and values that do not parse as int, are skipped; a box whose Hashtable has
                    // no valid entries still gets an empty dictionary.
                    getType = Type.GetType(entry.Key.ToString());
                    if (getType != null && int.TryParse(entry.Value.ToString(), out getValue)) {
                        m_DuplicateRewards[boxType].Add(getType, getValue);
                    }
                }
            }
        }

        public void SaveProgression() {
            // Writes the whole progression as one JSON string under a single save key.
            string serialized = Serialize().toJson();
            SaveManager.Instance.Save(SAVE_KEY_PROGRESSION, serialized);
        }

        public Hashtable Serialize() {
            // No version entry is written, so Deserialize reads the version as 0.
            Hashtable hashtable = new Hashtable();
            hashtable.Add(HASH_KEY_ATTEMPT_COUNT, m_MysteryBoxAttemptCount);
            hashtable.Add(HASH_KEY_RANKING_COUNT, m_RankingRewards);
            hashtable.Add(HASH_KEY_PENDING_PURCHASES, m_PendingPurchases);
            Hashtable purchaseCount = new Hashtable();
            foreach (var kvp in m_PurchaseCount) {
                // Box types are stored by their string form, and Deserialize converts them back
                // with the same string cast.
                purchaseCount.Add(kvp.Key.ToString(), kvp.Value);
            }
            hashtable.Add(HASH_KEY_PURCHASE_COUNT, purchaseCount);

            return hashtable;
        }

        public void Deserialize(Hashtable serializedObject, int serializationVersion) {
            serializedObject.TryGetValue(HASH_KEY_ATTEMPT_COUNT, ref m_MysteryBoxAttemptCount);
            serializedObject.TryGetValue(HASH_KEY_RANKING_COUNT, ref m_RankingRewards);
            serializedObject.TryGetValue(HASH_KEY_PENDING_PURCHASES, ref m_PendingPurchases);
            Hashtable purchaseCount = new Hashtable();
            serializedObject.TryGetValue(HASH_KEY_PURCHASE_COUNT, ref purchaseCount);
            // Keys that are not valid box types are logged and skipped, and so are values that do
            // not parse as int.
            foreach (DictionaryEntry entry in purchaseCount) {
                try {
                    eMysteryBoxType boxType = (eMysteryBoxType)entry.Key.ToString();
                    int value;
                    if (int.TryParse(entry.Value.ToString(), out value)) {
                        m_PurchaseCount.Add(boxType, value);
                    }
                }
                catch (InvalidCastException e) {
                    UnityEngine.Debug.LogWarning("Expected Hashtable entry of format KEY:eMysteryBoxType, VALUE:int\n" + e);
                }
            }
        }

        void Deserialize(Hashtable serializedObject) {
            int serializationVersion = 0;
            // A missing version entry leaves the version at 0.
            serializedObject.TryGetValue(HASH_KEY_VERSION, ref serializationVersion);
            Deserialize(serializedObject, serializationVersion);
        }

        void Deserialize() {
            // Fallback for saves without the progression blob. Only the attempt and ranking counts
            // are read from separate keys, so pending purchases and purchase counts keep their
            // starting values.
            SaveManager.Instance.AddCloudKey(HASH_KEY_ATTEMPT_COUNT, true);
            m_MysteryBoxAttemptCount = SaveManager.Instance.Load(HASH_KEY_ATTEMPT_COUNT, 0);

            SaveManager.Instance.AddCloudKey(HASH_KEY_RANKING_COUNT, true);
            m_RankingRewards = SaveManager.Instance.Load(HASH_KEY_RANKING_COUNT, 0);
        }
    }
}
