/*
 * Tracks a player's progress through a cycle of daily reward calendars and saves it. Initialize
 * calls LoadState, which reads the calendar definitions from JSON. LoadState then restores the
 * last claim time, the active calendar index and each box's state from SaveManager, and recomputes
 * the last claimed box. Callers check CanClaimReward and then call OnPostClaim, which marks the
 * box claimed, moves to the next calendar after its final box, restarts the shared cooldown timer
 * with the next box's cooldown and saves. UpdateRewardBoxes makes the box after the last claimed
 * one available and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.DailyReward
{
    public class DailyRewardManager : Singleton<DailyRewardManager>
    {
        //Settings Save Keys.
        [Header("Calendar Progress")]
        const string SAVE_KEY_CURRENT_CALENDAR_INDEX = "CurrentCalendar";
        const string SAVE_KEY_CALENDER_PROGRESS_DATA = "CurrentCalendarProgress";
        const string SAVE_KEY_LAST_REWARD_TIME = "LastDailyRewardTime";

        [Header("Calendar Data")]
        const string JSON_KEY_CALENDARS_ARRAY = "CALENDARS";
        const string JSON_KEY_VERSION = "VERSION";
        const string JSON_FILE_NAME = "DailyRewardData";
        const string JSON_FULL_PATH = "Assets/Resources/Configs/DailyRewardData.json";

        const int SERIALIZATION_VERSION = 0;
        const string DAILY_REWARD_NOTIFICATION_ID = "DAILY_REWARD_NOTIFICATION_ID";

        [Header("Localization")]
        const string LOCALIZATION_COLLECT_KEY = "QUEST_COLLECT";

        [Header("Notifications")]
        readonly List<string> NOTIFICATION_MESSAGE_POOL = new List<string>() { "NOTIFICATION_DAILY_REWARD1", "NOTIFICATION_DAILY_REWARD2", "NOTIFICATION_DAILY_REWARD3" };

        // CALENDER Data ******************************

        CalenderDataProgress m_CalenderDataProgress = new CalenderDataProgress();
        /// <summary>
        /// Holds one entry per calendar, in JSON order; m_CalenderDataProgress.m_CalenderIndex
        /// selects the active one, and its RewardDatas count sets how many box states are saved.
        /// </summary>
        List<DailyRewardCalendarData> m_CalenderData = new List<DailyRewardCalendarData>();

        public CalenderDataProgress DataProgress
        { get { return m_CalenderDataProgress; } }

        public List<DailyRewardCalendarData> CalendarData
        { get { return m_CalenderData; } }

        // *****************************

        public System.DateTime LastClaimedTime
        {
            // The claim time lives on the DailyCooldownTimer singleton; this property only
            // forwards to it.
            get { return DailyCooldownTimer.Instance.LastClaimTime; }
            set { DailyCooldownTimer.Instance.LastClaimTime = value; }
        }

        /// <summary>
        /// -1 means no box of the current calendar is claimed yet, so LastClaimedBoxID + 1 is the
        /// next box, as used by GetCurrentCooldown and UpdateRewardBoxes.
        /// </summary>
        int m_LastClaimedBoxID = -1;
        /// <summary>
        /// Id of the last reward claimed.  Where User is in the progress bar.
        /// </summary>
        public int LastClaimedBoxID
        {
            get { return m_LastClaimedBoxID; }
            set { m_LastClaimedBoxID = value; }
        }

        public bool CanClaimReward(int rewardID)
        {
            // Rejects ids outside the current box list, and any box that is not in the AVAILABLE
            // state, such as NOT_AVAILABLE or CLAIMED.
            if (rewardID >= m_CalenderDataProgress.m_RewardData.Count || rewardID < 0)
            {
                Debudge.LogError("Passed invalid RewardDataProgress ID when claiming reward.");
                return false;
            }

            if (m_CalenderDataProgress.m_RewardData[rewardID].m_RewardState != RewardDataProgress.eRewardState.AVAILABLE)
            {
                return false;
            }

            return true;
        }

        public void OnPostClaim(int rewardID)
        {
            // Assumes rewardID has passed CanClaimReward, because it indexes the list directly.
            m_CalenderDataProgress.m_RewardData[rewardID].m_RewardState = RewardDataProgress.eRewardState.CLAIMED;

            DailyCooldownTimer.Instance.LastClaimTime = PocketPonies.Utilities.TimeUtilities.CurrentTime;
            // Claiming the final box wraps to the next calendar. For example, with 7 boxes,
            // claiming id 6 meets 6 >= 7 - 1, so the index advances modulo the calendar count (2
            // of 3 becomes 0). Progress then resets to the new box count, and the id returns to
            // -1.
            m_LastClaimedBoxID = rewardID;

            //Reset Cycle
            if (m_LastClaimedBoxID >= (m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas.Count - 1))
            {
                //Iterate Calender using active month.
                RequestNewCalender(m_CalenderDataProgress.m_CalenderIndex + 1);

                //Reset Box Data, In the event there is a missmatch
                m_CalenderDataProgress.ResetRewardProgress(m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas.Count);
                //Reset the Claimed Reward
                m_LastClaimedBoxID = -1;
            }

            // This runs after any calendar switch, so after the final box the cooldown comes from
            // box 0 of the new calendar.
            DailyCooldownTimer.Instance.StartCooldownTimer(DailyCooldownTimer.Instance.LastClaimTime, GetCurrentCooldown());

            CreateNotification();

            SaveState();

            Telemetry.DailyBonus_Received();
        }

        //Returns the Cooldown for the Current Cycle.
        public TimeSpan GetCurrentCooldown()
        {
            // Reads the box after the last claimed one; with -1, that is box 0.
            return m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas[m_LastClaimedBoxID + 1].Cooldown;
        }

        public void LoadState()
        {
            LoadCalendarData();

            // SaveState stores the claim time as DateTime.ToString text; an empty or unparsable
            // value leaves the timer's time unchanged.
            var lastClaimTimeString = SaveManager.Instance.Load(SAVE_KEY_LAST_REWARD_TIME, string.Empty);
            if (string.IsNullOrEmpty(lastClaimTimeString) == false)
            {
                DateTime lastClaimTime;
                if (DateTime.TryParse(lastClaimTimeString, out lastClaimTime))
                {
                    DailyCooldownTimer.Instance.LastClaimTime = lastClaimTime;
                }
            }

            // A saved index at or beyond the number of loaded calendars falls back to 0, so
            // whenever any calendars exist, the lookups below index a real one.
            m_CalenderDataProgress.m_CalenderIndex = (uint)SaveManager.Instance.Load(SAVE_KEY_CURRENT_CALENDAR_INDEX, 0);
            if (m_CalenderDataProgress.m_CalenderIndex >= m_CalenderData.Count)
            {
                m_CalenderDataProgress.m_CalenderIndex = 0;
            }

            var progressDataString = SaveManager.Instance.Load(SAVE_KEY_CALENDER_PROGRESS_DATA, string.Empty);
            // With no calendars there is no box count to read, so progress is reset to zero boxes.
            if (m_CalenderData.Count == 0)
            {
                m_CalenderDataProgress.ResetRewardProgress(0);
            }
            else if (string.IsNullOrEmpty(progressDataString) == false)
            {
                // The saved index is range checked above, so it is valid for m_CalenderData here.
                m_CalenderDataProgress.Deserialize(progressDataString, (uint)m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas.Count);
            }
            else
            {
                m_CalenderDataProgress.ResetRewardProgress(m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas.Count);
            }

            //If the index ID goes out of range, we need to reset the calender, something getting changed is a potential culprit of this.
            if (m_CalenderDataProgress.m_CalenderIndex >= m_CalenderData.Count)
            {
                m_CalenderDataProgress.m_CalenderIndex = 0;
            }

            m_LastClaimedBoxID = -1;
            // The highest claimed index wins: the states CLAIMED, CLAIMED, AVAILABLE give 1, and
            // no claimed box leaves -1.
            for (int i = 0; i < m_CalenderDataProgress.m_RewardData.Count; i++)
            {
                if (m_CalenderDataProgress.m_RewardData[i].m_RewardState == RewardDataProgress.eRewardState.CLAIMED)
                {
                    m_LastClaimedBoxID = i;
                }
            }
        }

        /// <summary>
        /// Writes the box states, the calendar index and the claim time under separate keys, which
        /// LoadState reads back; the box count passed to Serialize comes from the active calendar.
        /// </summary>
        public void SaveState()
        {
            // Serialized calander progress into a save string.
            var progressData = m_CalenderDataProgress.Serialize((uint)m_CalenderData[(int)m_CalenderDataProgress.m_CalenderIndex].RewardDatas.Count);
            // Save all the Reward Box states.
            SaveManager.Instance.Save(SAVE_KEY_CALENDER_PROGRESS_DATA, progressData);
            // Save active Calender Index.
            SaveManager.Instance.Save(SAVE_KEY_CURRENT_CALENDAR_INDEX, (int)m_CalenderDataProgress.m_CalenderIndex);
            // Save last claimed time.
            SaveManager.Instance.Save(SAVE_KEY_LAST_REWARD_TIME, DailyCooldownTimer.Instance.LastClaimTime.ToString());
        }

        public void UpdateRewardBoxes()
        {
            // Opens the box after the last claimed one and saves through OnRewardBoxesUpdated.
            m_CalenderDataProgress.m_RewardData[m_LastClaimedBoxID + 1].m_RewardState = RewardDataProgress.eRewardState.AVAILABLE;

            OnRewardBoxesUpdated();
        }

        /// <summary>
        /// Reads the bundled DailyRewardData JSON into a new list without touching this manager's
        /// state, so it can run without an instance.
        /// </summary>
        public static List<DailyRewardCalendarData> LoadImmediate()
        {
            List<DailyRewardCalendarData> calendarData = new List<DailyRewardCalendarData>();

            JSONFile file = null;
            var path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME);
            file = ScriptableObject.CreateInstance<JSONFile>();
            file.Initialize(path);

            calendarData = LoadCalendarFromJson(file);
            return calendarData;
        }

        public void SaveImmediate(List<DailyRewardCalendarData> calenderData)
        {
            // Replaces the calendar list and saves at once; progress is serialized against the new
            // list's box count at the current index.
            m_CalenderData = calenderData;
            SaveState();
        }

        protected override void Initialize()
        {
            base.Initialize();
            LoadState();
        }

        void RequestNewCalender(uint calenderIndex)
        {
            // With no calendars, the index is left unchanged; otherwise it wraps, so index 3 with
            // three calendars becomes 0.
            if (m_CalenderData.Count > 0)
            {
                // this should handle the case of the calendar index being greater than the number of calendars available by cycling it around.
                m_CalenderDataProgress.m_CalenderIndex = (uint)((calenderIndex) % (uint)m_CalenderData.Count);
            }
        }

        void CreateNotification()
        {
        }

        void OnRewardBoxesUpdated()
        {
            SaveState();
        }

        void LoadCalendarData()
        {
            JSONFile jsonFile = null;
            // Without a data server client, the local file is read; otherwise the client supplies
            // the file and is given OnDataServerClientResponse as a callback, which rebuilds
            // m_CalenderData from the response text.
            if (DataServerClient.IsInstanceNull)
            {
                var path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME);
                jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                jsonFile.Initialize(path);
            }
            else
            {
                jsonFile = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
            }
            m_CalenderData = LoadCalendarFromJson(jsonFile);

            // The JSONFile is a ScriptableObject instance, so it is destroyed once the calendar
            // list has been built from it.
            GameObject.Destroy(jsonFile);
        }

        void OnDataServerClientResponse(DataServerRequest request)
        {
            // Errors, null requests and empty payloads are ignored, which leaves the current
            // calendars in place.
            if (request != null && !request.DidError && !string.IsNullOrEmpty(request.Data))
            {
                LoadFromJsonString(request.Data);
            }
        }

        void LoadFromJsonString(string jsonString)
        {
            if (!string.IsNullOrEmpty(jsonString))
            {
                JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
                var path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME);
                jsonFile.Initialize(path);
                jsonFile.ParseFromString(jsonString);

                m_CalenderData = LoadCalendarFromJson(jsonFile);
                GameObject.Destroy(jsonFile);
            }
        }

        static List<DailyRewardCalendarData> LoadCalendarFromJson(JSONFile file)
        {
            // The file's version is passed to every calendar's Deserialize so that each one can
            // read its format.
            int version = file.GetIntValue(JSON_KEY_VERSION);

            // Create instance.
            List<DailyRewardCalendarData> loadCalender = new List<DailyRewardCalendarData>();

            // If CALENDARS is missing or not an ArrayList, the result is an empty list; otherwise
            // each element is cast to Hashtable before deserializing.
            var calendarsHashtable = file.GetObjectValue(JSON_KEY_CALENDARS_ARRAY) as ArrayList;

            // Update all the Calenders.
            if (calendarsHashtable != null)
            {
                DailyRewardCalendarData data;

                foreach (var dataHash in calendarsHashtable)
                {
                    data = new DailyRewardCalendarData();
                    data.Deserialize(dataHash as Hashtable, version);
                    loadCalender.Add(data);
                }
            }

            return loadCalender;
        }

        public void DebugUnlockNextReward()
        {
            // Acts on the first box that is NOT_AVAILABLE or AVAILABLE, skipping claimed ones.
            // With CLAIMED, NOT_AVAILABLE, it stops the cooldown and opens box 1; with CLAIMED,
            // AVAILABLE, it grants box 1's first currency reward and claims it through
            // OnPostClaim.
            for (int i = 0; i < m_CalenderDataProgress.m_RewardData.Count; i++)
            {
                if (m_CalenderDataProgress.m_RewardData[i].m_RewardState == RewardDataProgress.eRewardState.NOT_AVAILABLE)
                {
                    DailyCooldownTimer.Instance.StopCooldownTimer();
                    m_CalenderDataProgress.m_RewardData[i].m_RewardState = RewardDataProgress.eRewardState.AVAILABLE;
                    break;
                }
                if (m_CalenderDataProgress.m_RewardData[i].m_RewardState == RewardDataProgress.eRewardState.AVAILABLE)
                {
                    DailyRewardData.CurrencyReward currencyReward = m_CalenderData[((int)m_CalenderDataProgress.m_CalenderIndex)].RewardDatas[i].CurencyRewards[0];
                    PocketPonyCurrencyManager.Instance.GiveFunds(PocketPonyCurrencyManager.eCurrencyLocation.DEBUGGING,currencyReward.RewardAmount, currencyReward.RewardType ); 
                    OnPostClaim(i);
                    break;
                }
            }
        }
    }
}
