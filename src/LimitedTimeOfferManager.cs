/*
 * Runs a chain of limited-time offers from a JSON config and decides when the offer shows at
 * launch. Initialize restores the saved start date, purchase flag and launch countdown, then loads
 * the config from the bundled resource or from DataServerClient, whose later response replaces the
 * offer list. The offers form back-to-back time slots measured from one saved start moment, so
 * both time lookups walk the sorted list adding up durations. Until SaveLimitedTimeOfferStart
 * records that moment, elapsed time is measured from DateTime.MinValue.
 */
using TelraTia.JsonUtilities;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LimitedTimeOfferManager : Singleton<LimitedTimeOfferManager> {

    private const string JSON_FILE_NAME = "LimitedTimeOffers";
    private const string JSON_FULL_PATH = "Assets/Resources/Configs/LimitedTimeOffers.json";
    private const bool IS_HUMAN_READABLE = true;

    /// <summary>
    /// Keys in the top-level config table; each offer sits under CONFIG_KEY_OFFERS_FORMAT with a
    /// zero-based index.
    /// </summary>
    public const string CONFIG_KEY_IS_ENABLED = "IsEnabled";
    public const string CONFIG_KEY_CAN_SHOW_IN_STORE = "CanShowInStore";
    public const string CONFIG_KEY_LAUNCH_FREQUENCY = "LaunchFrequency";
    public const string CONFIG_KEY_OFFERS_FORMAT = "LimitedTimeOffer_{0}";
    public const string CONFIG_KEY_MAX_LAUNCH_APPEARANCE = "MaxLaunchApperance";

    private const string SAVE_KEY_START_DATE = "LimitedTimeOfferStartDate";
    private const string SAVE_KEY_HAS_PURCHASED_OFFER = "LimitedTimeOfferHasPurchased";
    private const string SAVE_KEY_LAUNCH_FREQUENCY_COUNT = "LimitedTimeOfferLaunchFrequencyCount";
    private const string SAVE_KEY_MAX_LAUNCH_FREQUENCY_COUNT = "LimitedTimeOfferMaxLaunchFrequencyCount";

    /// <summary>
    /// Used both to write and to parse the start date; a saved date that no longer matches fails to
    /// parse, leaving the start at DateTime.MinValue.
    /// </summary>
    private const string DATE_FORMAT = "MM/dd/yyyy h:mm:ss tt";

    private bool m_IsEnabled = true;
    private List<LimitedTimeOfferData> m_OfferData;
    private bool m_CanShowUpsell = true;
    private bool m_CanShowInStore;

    private System.DateTime m_StartTime = new System.DateTime();
    /// <summary>
    /// -1 means the config has no LaunchFrequency, which makes CanShowOnLaunch false.
    /// </summary>
    private int m_LaunchFrequency = -1;
    private int m_LaunchFrequencyCount;
    /// <summary>
    /// Stays 0 when the config omits MaxLaunchApperance.
    /// </summary>
    private int m_MaxLaunchFrequencyCount;

    public List<LimitedTimeOfferData> LimitedTimeOffers { get { return m_OfferData; } }
    public bool IsEnabled { get { return m_IsEnabled; } }
    public bool CanShowInStore { get { return m_CanShowInStore; } }
    /// <summary>
    /// Every read runs CheckLaunchFrequencyCount, which moves and saves the countdown.
    /// </summary>
    public bool CanShowOnLaunch { get { return CheckLaunchFrequencyCount(); } }



    /// <summary>
    /// Adds each Duration in minutes to a running end time and returns the first offer whose end
    /// lies after the elapsed time. Example: durations 60 and 120 with 90 minutes elapsed give ends
    /// 60 and 180, so the second offer is returned. A Duration of 0 is returned as soon as it is
    /// reached; null comes back after a purchase or once every slot has ended.
    /// </summary>
    public LimitedTimeOfferData GetCurrentLimitedTimeOffer()
    {
        if (m_CanShowUpsell == true)
        {
            System.TimeSpan timePassed = TimeUtilities.CurrentTime.ToUniversalTime() - m_StartTime;
            System.TimeSpan timeCount = System.TimeSpan.FromSeconds(0);

            for (int i = 0; i < m_OfferData.Count; i++)
            {
                if (m_OfferData[i].Duration == 0)
                {
                    return m_OfferData[i];
                }

                timeCount += System.TimeSpan.FromMinutes(m_OfferData[i].Duration);

                if (timePassed < timeCount)
                {
                    return m_OfferData[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same walk, returning the slot's start: m_StartTime plus the durations before it. With 60 and
    /// 120 and 90 minutes elapsed this is start plus 60 minutes. When no slot matches, m_StartTime
    /// is returned.
    /// </summary>
    public System.DateTime GetCurrentOfferStartTime()
    {
        System.TimeSpan timePassed = TimeUtilities.CurrentTime.ToUniversalTime() - m_StartTime;
        System.TimeSpan timeCount = System.TimeSpan.FromSeconds(0);

        for (int i = 0; i < m_OfferData.Count; i++)
        {
            timeCount += System.TimeSpan.FromMinutes(m_OfferData[i].Duration);

            if (timePassed < timeCount)
            {
                return m_StartTime + (timeCount - System.TimeSpan.FromMinutes(m_OfferData[i].Duration));
            }
        }

        return m_StartTime;
    }

    /// <summary>
    /// Records the start only once: skipped if a start is already saved, after a purchase, or
    /// without internet.
    /// </summary>
    public void SaveLimitedTimeOfferStart()
    {
        if (m_CanShowUpsell == true &&
            RenmeRio.Instance.IsInternetReachable == true &&
            SaveManager.Instance.ContainsKey(SAVE_KEY_START_DATE) == false)
        {
            m_StartTime = TimeUtilities.CurrentTime.ToUniversalTime();

            SaveManager.Instance.Save(SAVE_KEY_START_DATE, m_StartTime.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        }
    }

    public void OnLimitedTimeOfferPurchase()
    {
        m_CanShowUpsell = false;

        // The saved flag is the inverse; Initialize negates it back.
        SaveManager.Instance.Save(SAVE_KEY_HAS_PURCHASED_OFFER, !m_CanShowUpsell);
    }

    public void ResetLimitedTimeOffer() { }

    protected override void Initialize()
    {
        base.Initialize();

        // Saved state is read only in play mode; otherwise only the config loads.
        if (Application.isPlaying == true)
        {
            // On a missing key or failed parse, m_StartTime ends up DateTime.MinValue.
            System.DateTime.TryParseExact(
                SaveManager.Instance.Load(SAVE_KEY_START_DATE, new System.DateTime().ToString()), 
                DATE_FORMAT, 
                CultureInfo.InvariantCulture, 
                DateTimeStyles.None, 
                out m_StartTime);

            m_CanShowUpsell = !SaveManager.Instance.Load(SAVE_KEY_HAS_PURCHASED_OFFER, false);
            m_LaunchFrequencyCount = SaveManager.Instance.Load(SAVE_KEY_LAUNCH_FREQUENCY_COUNT, 0);
        }

        LoadLimitedTimeOfferConfig();
    }

    private void LoadLimitedTimeOfferConfig()
    {
        JSONFile jsonFile = null;

        if (DataServerClient.IsInstanceNull == true)
        {
            string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, IS_HUMAN_READABLE);

            jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(path);
        }
        else
        {
            // The returned file is used now if present; the callback later overwrites m_OfferData.
            jsonFile = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
        }

        // Keeps an offer list already loaded; only LoadFromJsonString replaces one.
        if (jsonFile != null && m_OfferData == null)
        {
            m_OfferData = LoadFromJsonFile(jsonFile);
        }
    }

    private void OnDataServerClientResponse(DataServerRequest request)
    {
        if (request != null && request.DidError == false && string.IsNullOrEmpty(request.Data) == false)
        {
            LoadFromJsonString(request.Data);
        }
    }

    /// <summary>
    /// Each setting is applied only if its key exists, so missing keys keep prior values; numbers
    /// arrive as double and are truncated to int.
    /// </summary>
    private List<LimitedTimeOfferData> LoadFromJsonFile(JSONFile jsonFile)
    {
        List<Hashtable> offerValues = new List<Hashtable>();
        Hashtable values = jsonFile.Values;

        if (values.ContainsKey(CONFIG_KEY_IS_ENABLED))
        {
            m_IsEnabled = (bool)values[CONFIG_KEY_IS_ENABLED];
        }

        if (values.ContainsKey(CONFIG_KEY_CAN_SHOW_IN_STORE))
        {
            m_CanShowInStore = (bool)values[CONFIG_KEY_CAN_SHOW_IN_STORE];
        }

        if (values.ContainsKey(CONFIG_KEY_LAUNCH_FREQUENCY))
        {
            m_LaunchFrequency = (int)((double)values[CONFIG_KEY_LAUNCH_FREQUENCY]);
        }

        if (values.ContainsKey(CONFIG_KEY_MAX_LAUNCH_APPEARANCE))
        {
            m_MaxLaunchFrequencyCount = (int)((double)values[CONFIG_KEY_MAX_LAUNCH_APPEARANCE]);
        }

        // Probes indices 0 to the entry count minus one; the count includes every offer key, so
        // numbering from 0 without gaps is covered. Example: four entries with offers _0 and _2
        // probe 0 to 3 and collect both.
        for (int i = 0; i < values.Values.Count; i++)
        {
            if (values.ContainsKey(string.Format(CONFIG_KEY_OFFERS_FORMAT, i)))
            {
                offerValues.Add((Hashtable)values[string.Format(CONFIG_KEY_OFFERS_FORMAT, i)]);
            }
        }

        List<LimitedTimeOfferData> offerData = new List<LimitedTimeOfferData>();
        for (int i = 0; i < offerValues.Count; i++)
        {
            offerData.Add(new LimitedTimeOfferData(offerValues[i]));
        }

        // This order is the slot sequence the time lookups walk.
        offerData.Sort();

        return offerData;
    }

    private void LoadFromJsonString(string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString) == false)
        {
            JSONFile jsonStringFile = ScriptableObject.CreateInstance<JSONFile>();
            string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, IS_HUMAN_READABLE);

            jsonStringFile.Initialize(path);
            jsonStringFile.ParseFromString(jsonString);
            
            m_OfferData = LoadFromJsonFile(jsonStringFile);
        }
    }

    /// <summary>
    /// hasValidOffer is true only for an open-ended current offer (Duration 0); launches that show
    /// it are counted, and reaching the cap blocks it without touching the countdown. Otherwise a
    /// countdown at or below 0 shows and resets to m_LaunchFrequency, else it decrements and hides.
    /// With frequency 3, counts 0,3,2,1 give true,false,false,false: one launch in four; frequency
    /// 0 shows every time.
    /// </summary>
    private bool CheckLaunchFrequencyCount()
    {
        if (m_LaunchFrequency < 0)
        {
            return false;
        }

        int maxLaunchFrequencyCount = SaveManager.Instance.Load(SAVE_KEY_MAX_LAUNCH_FREQUENCY_COUNT, 0);
        bool hasValidOffer = false;

        LimitedTimeOfferData offerData = GetCurrentLimitedTimeOffer();
        if (offerData != null && offerData.Duration == 0)
        {
            hasValidOffer = true;
        }        

        // A cap of -1 disables this; the default 0 blocks an open-ended offer from the first
        // check.
        if (m_MaxLaunchFrequencyCount > -1 && maxLaunchFrequencyCount >= m_MaxLaunchFrequencyCount && hasValidOffer == true)
        {
            return false;
        }

        if (m_LaunchFrequencyCount <= 0)
        {
            m_LaunchFrequencyCount = m_LaunchFrequency;
            SaveManager.Instance.Save(SAVE_KEY_LAUNCH_FREQUENCY_COUNT, m_LaunchFrequencyCount);

            if (hasValidOffer == true)
            {
                maxLaunchFrequencyCount++;
                SaveManager.Instance.Save(SAVE_KEY_MAX_LAUNCH_FREQUENCY_COUNT, maxLaunchFrequencyCount);
            }

            return true;
        }
        else
        {
            m_LaunchFrequencyCount--;
            SaveManager.Instance.Save(SAVE_KEY_LAUNCH_FREQUENCY_COUNT, m_LaunchFrequencyCount);

            return false;
        }
    }

    public void EditorReload() { }
    public void EditorSerialize(List<LimitedTimeOfferData> offerData) { }
    public static void Save(List<LimitedTimeOfferData> offerData, bool canShowInStore, int launchFrequency, int maxLaunchFrequency, bool isEnabled) { }
}
