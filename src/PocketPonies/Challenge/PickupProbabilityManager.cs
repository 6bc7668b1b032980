/*
 * Chooses pickups at random, by weight, from a JSON list of entries that each carry a currency
 * type, a pack name and a weight. Initialize restores the saved attempt count and loads the list
 * from the local file or the data server. SetupProbabilities then gives each entry a run of
 * integers as wide as its weight. GetNextPickup seeds the random generator from GameSeed.GetSeed
 * of the attempt count and returns the entry whose run holds the drawn number. A data server reply
 * replaces the list and rebuilds the runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.JsonUtilities;
using PocketPonies;
using PocketPonies.Utilities;

namespace PocketPonies.Challenge
{
    public class PickupProbabilityManager : Singleton<PickupProbabilityManager>
    {
        private const string JSON_FILE_NAME = "PickupProbabilities";

        public const string CONFIG_KEY_PROBABILITIES = "PROBABILITIES";
        private const string SAVE_KEY_ATTEMPT_COUNT = "PickupProbabilityAttemptCount";

        /// <summary>
        /// Maps pickup ids to base currency types; PickupInfo uses it in both directions, from id
        /// to type and from type back to id.
        /// </summary>
        public static readonly Dictionary<string, System.Type> PICKUP_ID_CURRENCY = new Dictionary<string, System.Type>()
        {
            { "Bits", typeof(BitCurrency) },
            { "Boost", typeof(BoostCurrency) },
            { "MysteryBox", typeof(MysteryBoxCurrency) },
            { "XPOrb", typeof(XPCurrency) },
            { "Gems", typeof(GemCurrency) },
        };

        /// <summary>
        /// Number of draws made so far; it is saved after each draw and picks each draw's seed.
        /// </summary>
        private int m_AttemptCount = 0;

        private List<PickupInfo> m_PickupInfos = new List<PickupInfo>();

        #region Public methods
        public PickupInfo GetNextPickup()
        {
            // Seeds the shared UnityEngine.Random state before counting the attempt, so the first
            // draw uses the seed for 0; the new count is saved straight away.
            UnityEngine.Random.InitState(GameSeed.GetSeed(m_AttemptCount));
            m_AttemptCount++;
            SaveManager.Instance.Save(SAVE_KEY_ATTEMPT_COUNT, m_AttemptCount);

            PickupInfo nextPickup = null;

            if (m_PickupInfos.Count > 0)
            {
                // Random.Range with ints excludes its upper bound, hence the + 1, so the draw
                // covers 0 to the last entry's Max inclusive. Weights 3, 1 and 2 give runs 0-2, 3
                // and 4-5, so a draw of 4 lands on the third entry.
                int nextProbability = UnityEngine.Random.Range(0, m_PickupInfos[m_PickupInfos.Count - 1].Probability.Max + 1);
                for (int index = 0; index < m_PickupInfos.Count; index++)
                {
                    if (nextProbability < m_PickupInfos[index].Probability.Min)
                        continue;

                    if (nextProbability > m_PickupInfos[index].Probability.Max)
                        continue;

                    nextPickup = m_PickupInfos[index];
                    break;
                }
            }
            else
            {
                Debug.LogWarning("No pickup infos to choose from.");
            }

            // Null when the list is empty or no run holds the draw.
            return nextPickup;
        }

        /// <summary>
        /// Reads only the local JSON file into a new list. The entries' probability ranges are not
        /// set, because SetupProbabilities is not run on this list.
        /// </summary>
        public static List<PickupInfo> LoadImmediate()
        {
            string jsonFilePath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);

            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(jsonFilePath);

            return LoadFromJsonFile(jsonFile);
        }

        public void Reset()
        {
            m_AttemptCount = 0;
            SaveManager.Instance.Save(SAVE_KEY_ATTEMPT_COUNT, m_AttemptCount);
        }
        #endregion

        #region Base Overrides

        protected override void Initialize()
        {
            base.Initialize();

            // The attempt count loads with its current value of 0 as the default, so a missing
            // save starts from the first seed.
            SaveManager.Instance.AddCloudKey(SAVE_KEY_ATTEMPT_COUNT, false);
            m_AttemptCount = SaveManager.Instance.Load(SAVE_KEY_ATTEMPT_COUNT, m_AttemptCount);

            // The ranges must be built after loading, because GetNextPickup reads them.
            LoadProbabilities();
            SetupProbabilities();
        }
        #endregion

        #region Private methods

        private void LoadProbabilities()
        {
            JSONFile jsonFile = null;
            // Without a data server client the local file is used. Otherwise whatever the client
            // returns now is parsed, and a later reply goes to OnDataServerClientResponse.
            if (DataServerClient.IsInstanceNull)
            {
                string jsonFilePath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);

                jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                jsonFile.Initialize(jsonFilePath);
            }
            else
            {
                jsonFile = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
            }
            

            if (jsonFile != null)
            {
                m_PickupInfos = LoadFromJsonFile(jsonFile);
            }
        }

        void OnDataServerClientResponse(DataServerRequest request)
        {
            // An error or empty data keeps the current list and ranges.
            if (request != null && !request.DidError && !string.IsNullOrEmpty(request.Data))
            {
                // After a server reply the list is replaced and SetupProbabilities is run
                // again here, so the new entries get their ranges.
                LoadFromJsonString(request.Data);
                SetupProbabilities();
            }
        }

        private static List<PickupInfo> LoadFromJsonFile(JSONFile jsonFile)
        {
            List<PickupInfo> pickupInfos = new List<PickupInfo>();

            PickupInfo pickupInfo = null;

            // A file without the PROBABILITIES key gives an empty list; array items that are not
            // Hashtables are skipped.
            if (jsonFile != null && jsonFile.ContainsKey(CONFIG_KEY_PROBABILITIES))
            {
                ArrayList array = jsonFile.GetObjectValue(CONFIG_KEY_PROBABILITIES, null) as ArrayList;

                foreach (object item in array)
                {
                    if (item is System.Collections.Hashtable)
                    {
                        pickupInfo = new PickupProbabilityManager.PickupInfo((System.Collections.Hashtable)item);

                        pickupInfos.Add(pickupInfo);
                    }
                }
            }

            return pickupInfos;
        }

        private void LoadFromJsonString(string jsonString)
        {
            if (!string.IsNullOrEmpty(jsonString))
            {
                JSONFile jsonFile = null;
                jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                string jsonFilePath = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
                jsonFile.Initialize(jsonFilePath);
                // The JSONFile is set up with the same path key as the local file before the
                // server text is parsed into it.
                jsonFile.ParseFromString(jsonString);

                m_PickupInfos = LoadFromJsonFile(jsonFile);
            }
        }

        private void SetupProbabilities()
        {
            // Starts at -1 so the first run begins at 0. Each entry starts one past the previous
            // end and spans its weight. A weight of 0 gives a run with Max below Min, and the next
            // entry starts at the same number, so the zero-weight entry is never chosen.
            int probability = -1;

            for (int index = 0; index < m_PickupInfos.Count; index++)
            {
                probability++;

                m_PickupInfos[index].SetupProability(probability);
                probability += m_PickupInfos[index].Weight - 1;
            }
        }
        #endregion

        #region Classes
        /// <summary>
        /// One weighted pickup entry, built from a config Hashtable or from an id, together with
        /// the run of draw values it answers to.
        /// </summary>
        public class PickupInfo
        {
            private const string CONFIG_KEY_CURRENCY_TYPE = "CurrencyType";
            private const string CONFIG_KEY_PACK_NAME = "PackName";
            private const string CONFIG_KEY_WEIGHT = "Weight";

            private string m_Id = string.Empty;
            private System.Type m_CurrencyType;
            private string m_PackName = string.Empty;
            private int m_Weight;
            private MinMaxInt m_Probability = new MinMaxInt();

            /// <summary>
            /// Looks up the id's base currency type, then keeps the first non-abstract ICurrency
            /// type found in the loaded assemblies that derives from it. An unknown id, or no
            /// match, leaves CurrencyType null.
            /// </summary>
            public PickupInfo(string id)
            {
                m_Id = id;

                if (PickupProbabilityManager.PICKUP_ID_CURRENCY.ContainsKey(id))
                {
                    System.Type currencyType = PickupProbabilityManager.PICKUP_ID_CURRENCY[id];

                    List<System.Type> allowableTypes = new List<System.Type>();
                    EditorUtilities.ObtainTypeList<TelraTia.VirtualCurrencies.ICurrency>(ref allowableTypes, true);

                    for (int index = 0; index < allowableTypes.Count; index++)
                    {
                        if (currencyType.IsAssignableFrom(allowableTypes[index]))
                        {
                            m_CurrencyType = allowableTypes[index];
                            break;
                        }
                    }
                }
            }

            public PickupInfo(System.Collections.Hashtable hashtable)
            {
                if (hashtable != null)
                {
                    if (hashtable.ContainsKey(CONFIG_KEY_CURRENCY_TYPE))
                    {
                        string currencyType = hashtable[CONFIG_KEY_CURRENCY_TYPE].ToString();
                        // Type.GetType returns null when the name cannot be resolved, and then no
                        // key matches and Id stays empty. Otherwise Id is the first map key whose
                        // type equals the currency type or is one it derives from.
                        m_CurrencyType = System.Type.GetType(currencyType);

                        foreach (string key in PickupProbabilityManager.PICKUP_ID_CURRENCY.Keys)
                        {
                            if (PickupProbabilityManager.PICKUP_ID_CURRENCY[key].IsAssignableFrom(m_CurrencyType))
                            {
                                m_Id = key;
                                break;
                            }
                        }
                    }

                    if (hashtable.ContainsKey(CONFIG_KEY_PACK_NAME))
                    {
                        m_PackName = hashtable[CONFIG_KEY_PACK_NAME].ToString();
                    }

                    if (hashtable.ContainsKey(CONFIG_KEY_WEIGHT))
                    {
                        // A missing or unparsable weight leaves 0, which gives the entry no draw
                        // values.
                        int.TryParse(hashtable[CONFIG_KEY_WEIGHT].ToString(), out m_Weight);
                    }
                }
            }

            /// <summary>
            /// maxValue is where the run starts: with weight 3 and 4 passed in, the range is 4 to
            /// 6.
            /// </summary>
            public void SetupProability(int maxValue)
            {
                m_Probability = new MinMaxInt(maxValue, maxValue + m_Weight - 1);
            }

            public System.Collections.Hashtable Serialize()
            {
                System.Collections.Hashtable hashtable = new System.Collections.Hashtable();


                // Writes the type's full name under the same keys that the Hashtable constructor
                // reads.
                hashtable.Add(CONFIG_KEY_CURRENCY_TYPE, m_CurrencyType.ToString());
                hashtable.Add(CONFIG_KEY_PACK_NAME, m_PackName);
                hashtable.Add(CONFIG_KEY_WEIGHT, m_Weight.ToString());

                return hashtable;
            }

            public string Id
            {
                get
                {
                    return this.m_Id;
                }
            }

            public System.Type CurrencyType
            {
                get
                {
                    return this.m_CurrencyType;
                }
            }

            public string PackName
            {
                get
                {
                    return this.m_PackName;
                }
            }

            public int Weight
            {
                get
                {
                    return this.m_Weight;
                }
            }

            public MinMaxInt Probability
            {
                get
                {
                    return this.m_Probability;
                }
            }
        }
        #endregion
    }
}
