/*
 * Holds the player's overworld state: chosen character, location, facing, position and quest
 * items, plus the rank ladder built from progression data. Property setters write to SaveManager
 * when they change a value. Initialize registers the keys for cloud sync, reads them back into
 * fields, loads quest items, then loads rank data and starts an asynchronous prefab load. Rank
 * data comes from a local JSON file or from DataServerClient, sorted by RequirementForRank and
 * numbered from 1. Total progression is the count of completed missions, and UpdateRanks derives
 * the previous, current and next rank from it. Quest items move from the carried list to the
 * completed list, and each change saves both lists whole.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using TelraTia.JsonUtilities;
using PocketPonies.Overworld;
using PocketPonies.Utilities;

public class AvatarProgression : Singleton<AvatarProgression>
{
    private const string SAVE_KEY_CHARACTERID = "Avatar_CurrentCharacter";
    private const string SAVE_KEY_LOCATIONID = "Avatar_CurrentLocation";
    private const string SAVE_KEY_POSITION = "Avatar_CurrentPosition";
    private const string SAVE_KEY_ISFACINGLEFT = "Avatar_IsFacingLeft";
    private const string SAVE_KEY_COMPLETED_QUEST_ITEMS = "COMPLETED_QUEST_ITEMS";
    private const string SAVE_KEY_CARRIED_QUEST_ITEMS = "CARRIED_QUEST_ITEMS";

    public const string AVATAR_LOAD_PATH = "Prefabs/Scenes/Overworld/Avatars/{0}";

    public const string JSON_FILE_NAME = "AvatarProgression";
    public const string CONFIG_KEY_PROGRESSIONS = "PROGRESSIONS";

    public const string JSON_VERSION_KEY = "VERSION";
    public const int SERIALIZATION_VERSION = 0;

    public event Action OnAvatarChanged = null;

    private eOverworldPlayerId m_PlayerId = eOverworldPlayerId.NONE;
    public eOverworldPlayerId PlayerId
    {
        get
        {
            return m_PlayerId;
        }
        set
        {
            // Setting the same character does nothing and raises no event. A change first drops
            // the cached prefab so the next AvatarResource read loads the new rig, saves the enum
            // name, then notifies listeners.
            if (m_PlayerId != value)
            {
                m_PlayerId = value;
                ClearAvatarResource();
                SaveManager.Instance.Save(SAVE_KEY_CHARACTERID, m_PlayerId.ToString());

                if (OnAvatarChanged != null)
                {
                    OnAvatarChanged();
                }
            }
        }
    }

    private eLocationId m_CurrentLocation = eLocationId.HALLWAY_1;

    public eLocationId Location
    {
        get
        {
            return m_CurrentLocation;
        }
        set
        {
            if (m_CurrentLocation != value)
            {
                m_CurrentLocation = value;
                SaveManager.Instance.Save(SAVE_KEY_LOCATIONID, m_CurrentLocation.ToString());
            }
        }
    }

    private bool m_IsFacingLeft;

    public bool IsFacingLeft
    {
        get
        {
            return m_IsFacingLeft;
        }
        set
        {
            if (m_IsFacingLeft != value)
            {
                m_IsFacingLeft = value;
                SaveManager.Instance.Save(SAVE_KEY_ISFACINGLEFT, m_IsFacingLeft);
            }
        }
    }

    private Vector3 m_CurrentPosition = Vector3.zero;

    public Vector3 Position
    {
        get
        {
            return m_CurrentPosition;
        }
        set
        {
            // Unlike the other setters, this saves on every assignment, even when the value is
            // unchanged.
            m_CurrentPosition = value;
            SaveManager.Instance.Save(SAVE_KEY_POSITION, SaveUtilities.CreateVector3String(m_CurrentPosition));
        }
    }
    private List<string> m_CompletedQuestItems = new List<string>();
    private List<string> m_CarriedQuestItems = new List<string>();
    public List<string> CarriedQuestItems { get { return m_CarriedQuestItems; } }

    /// <summary>
    /// True when progression sits exactly on the current rank's requirement, which happens right
    /// after a step reaches a new rank.
    /// </summary>
    public bool IsNewRank {  get { return CurrRankProgression == 0; } }
    /// <summary>
    /// Example: requirements 0, 5, 10 and a total of 7 give current 5 and next 10, so
    /// CurrRankProgression is 2 and NextRankRequirement is 5. These read the rank fields set by
    /// UpdateRanks.
    /// </summary>
    public int CurrRankProgression { get { return m_TotalProgression - m_CurrRankData.RequirementForRank; } }
    public int NextRankRequirement { get { return m_NextRankData.RequirementForRank - m_CurrRankData.RequirementForRank; } }
    public eMysteryBoxType RankingReward { get { return m_NextRankData.Reward; } }

    private AvatarProgressionData m_PrevRankData;
    public AvatarProgressionData PreviousRank { get { return m_PrevRankData; } }
    private AvatarProgressionData m_CurrRankData;
    public AvatarProgressionData CurrentRank { get { return m_CurrRankData; } }
    private AvatarProgressionData m_NextRankData;

    private List<AvatarProgressionData> m_AvatarProgressionDatas;

    private int m_TotalProgression;

    private GameObject m_CurrentAvatarResource;
    public GameObject AvatarResource
    {
        get
        {
            // Loads synchronously only when nothing is cached and a character is chosen. It
            // returns null when PlayerId is NONE or the load fails.
            LoadAvatarResource(false);
            return m_CurrentAvatarResource;
        }
    }

    public int NumCompletedLevels { get { return m_TotalProgression; } }
    public bool HasCollectedAQuestItem { get { return m_CompletedQuestItems.Count > 0 || m_CarriedQuestItems.Count > 0; } }

    public AvatarProgressionData GetRankData(int rank)
    {
        if (m_AvatarProgressionDatas.Count > 0)
        {
            // Ranks are 1-based, so the rank is shifted to an index and clamped: 0 or below gives
            // the first entry, and values past the end give the last.
            rank = Mathf.Clamp(rank -1, 0, m_AvatarProgressionDatas.Count - 1);

            return m_AvatarProgressionDatas[rank];
        }
        return null;
    }

    /// <summary>
    /// Walks the entries after the first and collects them; an entry with a Master closes a group.
    /// A reached master clears the list and records its requirement, and the first unreached master
    /// is kept as the last element before the walk stops. Example: requirements [0, 3, 6M, 9, 12M]
    /// with progression 7 collect 3 and 6, clear at 6 (previousGroupRequirement = 6), then collect
    /// 9 and 12 and stop, giving [9, 12]. If no master is reached, the ref value is left as passed
    /// in.
    /// </summary>
    public IList<AvatarProgressionData> GetCurrentRankGroup(int currentProgression, ref int previousGroupRequirement)
    {
        List<AvatarProgressionData> currRankData = new List<AvatarProgressionData>();

        if (m_AvatarProgressionDatas.Count > 1)
        {
            for(int i = 1; i < m_AvatarProgressionDatas.Count;i++)
            {
                currRankData.Add(m_AvatarProgressionDatas[i]);

                if(m_AvatarProgressionDatas[i].Master != eOverworldNPCId.NONE)
                {
                    if (currentProgression >= m_AvatarProgressionDatas[i].RequirementForRank)
                    {
                        currRankData.Clear();
                        previousGroupRequirement = m_AvatarProgressionDatas[i].RequirementForRank;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        return currRankData.AsReadOnly();
    }

    public bool IsMasterProgressionComplete(int currentProgression, eOverworldNPCId masterId)
    {
        if (m_AvatarProgressionDatas.Count > 1)
        {
            // start one after the previous master's rank
            int startIndex = m_AvatarProgressionDatas.Count - 1;
            // Scans backward for the latest start-of-progression entry whose requirement is
            // strictly below the progression, then begins just after it. If none matches, the loop
            // ends at index 0 and the forward search covers every entry.
            for(; startIndex > 0; startIndex--)
            {
                if(m_AvatarProgressionDatas[startIndex].IsStartOfNewProgression && currentProgression > m_AvatarProgressionDatas[startIndex].RequirementForRank)
                {
                    startIndex++;
                    break;
                }
            }

            // The first entry from that point with this master decides the result: true once
            // progression reaches its requirement. The method returns false when this master
            // doesn't appear in range.
            for(; startIndex < m_AvatarProgressionDatas.Count; startIndex++)
            {
                if(m_AvatarProgressionDatas[startIndex].Master != eOverworldNPCId.NONE && m_AvatarProgressionDatas[startIndex].Master == masterId)
                {
                    if(currentProgression < m_AvatarProgressionDatas[startIndex].RequirementForRank)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    public ChallengeEntityData GetNextMaster(List<ChallengeEntityData> masterList)
    {
        ChallengeEntityData nextMaster = null;
        
        // A one-entry list is returned without checking missions or ranks.
        if(masterList.Count == 1)
        {
            return masterList[0];
        }

        // Masters are visited in ladder order, and the first one with any uncompleted mission
        // wins. If every matched master is done, the earliest-ranked match is returned, and null
        // comes back when nothing in the list matches a rank's master.
        foreach(var rank in m_AvatarProgressionDatas)
        {
            if(rank.Master != eOverworldNPCId.NONE)
            {
                for(int i = 0; i < masterList.Count; i++)
                {
                    if (rank.Master != masterList[i].NPCId || rank.Master != masterList[i].NPCId)
                    {
                        continue;
                    }

                    if (nextMaster == null)
                    {
                        nextMaster = masterList[i];
                    }

                    for (int j = 0; j < masterList[i].MissionIds.Count; j++)
                    {
                        MissionProgressionData missionProgression = MissionProgressionManager.Instance.GetMissionProgression(masterList[i].MissionIds[j]);

                        if (!missionProgression.IsCompleted)
                        {
                            return masterList[i];
                        }
                    }
                }
            }
        }

        return nextMaster;
    }

    public void DEBUG_SetProgression(int progression)
    {
    }

    public void AddToRankProgression()
    {
        // Not saved here; InitializeRanks rebuilds the total from completed missions instead.
        m_TotalProgression++;

        UpdateRanks();
    }

    public bool AddQuestItem(eQuestItem questItem)
    {
        // An item already carried or already completed is refused, so it can't be collected again
        // after its quest is completed.
        if(!m_CarriedQuestItems.Contains(questItem) && !m_CompletedQuestItems.Contains(questItem))
        {
            m_CarriedQuestItems.Add(questItem);
            SaveQuestItems();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the reward of every completed mission that is neither carried nor completed yet, then
    /// saves even when nothing was added.
    /// </summary>
    public void VerifyQuestProgression()
    {
        IList<MissionData> datas = MissionDataManager.Instance.MissionDatas;
        MissionProgressionData missionProgression = null;

        for (int i = 0; i < datas.Count; i++)
        {
            missionProgression = MissionProgressionManager.Instance.GetMissionProgression(datas[i].MissionId);

            if (missionProgression.IsCompleted && datas[i].MissionReward != eQuestItem.NONE && !m_CarriedQuestItems.Contains(datas[i].MissionReward) && !m_CompletedQuestItems.Contains(datas[i].MissionReward))
            {
                m_CarriedQuestItems.Add(datas[i].MissionReward);
            }
        }

        SaveQuestItems();
    }

    public void CompleteQuest(eQuestItem questItem)
    {
        // A second call for the same item does nothing and skips the save. An item that was never
        // carried is still recorded as completed.
        if(!m_CompletedQuestItems.Contains(questItem))
        {
            m_CompletedQuestItems.Add(questItem);

            if(m_CarriedQuestItems.Contains(questItem))
            {
                m_CarriedQuestItems.Remove(questItem);
            }

            SaveQuestItems();
        }
    }

    public bool HasCompletedQuest(eQuestItem questItem)
    {
        return m_CompletedQuestItems.Contains(questItem);
    }

    public bool HasQuestItem(eQuestItem questItem)
    {
        return m_CarriedQuestItems.Contains(questItem);
    }

    public void ResetQuests()
    {
        m_CompletedQuestItems.Clear();
        m_CarriedQuestItems.Clear();

        SaveQuestItems();
    }

    public void ResetProgression()
    {
        // These go through the setters, so each default is saved, and OnAvatarChanged fires if the
        // character differed.
        PlayerId = eOverworldPlayerId.NONE;
        Location = eLocationId.HALLWAY_1;
        IsFacingLeft = false;
        Position = Vector3.zero;
        
        ResetQuests();
        InitializeRanks();

        ClearAvatarResource();
        SingletonComponent<TopHUDController>.Instance.RefreshAvatarRank();
    }

    public override void Clear()
    {
        base.Clear();

        ClearAvatarResource();        
    }

    /// <summary>
    /// Static and local-only: it parses the bundled JSON without touching instance state, and frees
    /// the temporary JSONFile at once with DestroyImmediate.
    /// </summary>
    public static List<AvatarProgressionData> LoadImmediate()
    {
        List<AvatarProgressionData> datas = new List<AvatarProgressionData>();

        JSONFile file = null; 
        
        string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
        file = ScriptableObject.CreateInstance<JSONFile>();
        file.Initialize(path);

        datas = LoadFromJsonFile(file);
        ScriptableObject.DestroyImmediate(file);

        return datas;
    }

    protected override void Initialize()
    {
        base.Initialize();

        AddSaveKeysToCloud();

        // Assigns fields directly, bypassing the setters, so nothing is re-saved and
        // OnAvatarChanged doesn't fire. Missing keys take the given defaults, and an unparsable
        // position becomes Vector3.zero.
        m_PlayerId = (eOverworldPlayerId)SaveManager.Instance.Load(SAVE_KEY_CHARACTERID, eOverworldPlayerId.NONE);
        m_CurrentLocation = (eLocationId)SaveManager.Instance.Load(SAVE_KEY_LOCATIONID, eLocationId.HALLWAY_1);
        m_IsFacingLeft = SaveManager.Instance.Load(SAVE_KEY_ISFACINGLEFT, false);

        m_CurrentPosition = SaveUtilities.ParseVector3(SaveManager.Instance.Load(SAVE_KEY_POSITION, string.Empty), Vector3.zero);

        LoadQuestItems();

        LoadProgressionData();
        LoadAvatarResource(true);
    }

    private void LoadQuestItems()
    {
        string scoreString = string.Empty;
        scoreString = SaveManager.Instance.Load(SAVE_KEY_CARRIED_QUEST_ITEMS, string.Empty);
        m_CarriedQuestItems = SaveUtilities.StringToList(scoreString);
        // Blank entries from the stored string are dropped so they don't count as items.
        m_CarriedQuestItems.RemoveAll(string.IsNullOrEmpty);

        scoreString = SaveManager.Instance.Load(SAVE_KEY_COMPLETED_QUEST_ITEMS, string.Empty);
        m_CompletedQuestItems = SaveUtilities.StringToList(scoreString);
        m_CompletedQuestItems.RemoveAll(string.IsNullOrEmpty);
    }

    private void UpdateRanks()
    {
        // Needs the list sorted ascending, as LoadFromJsonFile leaves it. The loop finds the first
        // entry i ≥ 1 whose requirement exceeds the total: current becomes i-1, next i, and
        // previous i-2, or entry 0 when i is 1. Example: requirements 0, 5, 10 and a total of 7
        // give previous 0, current 5 and next 10. A total of 12 reaches every rank, so current and
        // next are both the last entry and NextRankRequirement is 0. An empty list leaves all
        // three fields unchanged.
        if(m_AvatarProgressionDatas.Count > 0)
        {
            m_PrevRankData = m_AvatarProgressionDatas[0];
            m_CurrRankData = m_AvatarProgressionDatas[m_AvatarProgressionDatas.Count - 1];
            m_NextRankData = m_AvatarProgressionDatas[m_AvatarProgressionDatas.Count - 1];
            for (int i = 1; i < m_AvatarProgressionDatas.Count; i++)
            {
                if (m_TotalProgression < m_AvatarProgressionDatas[i].RequirementForRank)
                {
                    if (i > 1)
                    {
                        m_PrevRankData = m_AvatarProgressionDatas[i - 2];
                    }
                    m_CurrRankData = m_AvatarProgressionDatas[i - 1];
                    m_NextRankData = m_AvatarProgressionDatas[i];
                    break;
                }
            }
        }
    }

    private void SaveQuestItems()
    {
        SaveManager.Instance.Save(SAVE_KEY_CARRIED_QUEST_ITEMS, SaveUtilities.ListToString(m_CarriedQuestItems));
        SaveManager.Instance.Save(SAVE_KEY_COMPLETED_QUEST_ITEMS, SaveUtilities.ListToString(m_CompletedQuestItems));
    }

    private void AddSaveKeysToCloud()
    {
        SaveManager.Instance.AddCloudKey(SAVE_KEY_CHARACTERID, false);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_LOCATIONID, false);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_ISFACINGLEFT, false);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_POSITION, false);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_CARRIED_QUEST_ITEMS, false);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_COMPLETED_QUEST_ITEMS, false);
    }

    private void LoadAvatarResource(bool async = false)
    {
        // Does nothing when a prefab is cached or no character is chosen. The async path doesn't
        // mark a load in progress, so a synchronous read before the coroutine finishes loads the
        // prefab itself, and the coroutine's result later overwrites the field.
        if (m_CurrentAvatarResource == null && PlayerId != eOverworldPlayerId.NONE)
        {
            if (async)
            {
                // The coroutine runs on FlowManager's instance.
                FlowManager.Instance.StartCoroutine(LoadAvatarAsync());
            }
            else
            {
                // The Resources path is AVATAR_LOAD_PATH with the character's rig name from
                // OverworldCharacterDictionary inserted.
                m_CurrentAvatarResource = Resources.Load<GameObject>(string.Format(AVATAR_LOAD_PATH, OverworldCharacterDictionary.data[m_PlayerId]. m_RigName));

                if (m_CurrentAvatarResource == null)
                {
                    Debug.LogError("Could not load avatar rig!");
                }
            }
        }
    }

    private IEnumerator LoadAvatarAsync()
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>(string.Format(AVATAR_LOAD_PATH, OverworldCharacterDictionary.data[m_PlayerId]. m_RigName));

        // Polls once per frame until the request completes.
        while(!request.isDone)
        {
            yield return null;
        }

        m_CurrentAvatarResource = request.asset as GameObject;

        if(m_CurrentAvatarResource == null)
        {
            Debug.LogError("Could not load avatar rig!");
        }
    }

    private void ClearAvatarResource()
    {
        m_CurrentAvatarResource = null;
    }

    private void LoadProgressionData()
    {
        JSONFile file = null;

        // Without a DataServerClient, the bundled JSON is read locally. Otherwise the client
        // returns a file now and may call OnDataServerClientResponse later, which always replaces
        // the rank list.
        if (DataServerClient.IsInstanceNull)
        {
            string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
            file = ScriptableObject.CreateInstance<JSONFile>();
            file.Initialize(path);
        }
        else
        {
            file = DataServerClient.Instance.GetJSONFileForKey(JSON_FILE_NAME, OnDataServerClientResponse);
        }

        // Parsed only while no rank data exists, so a repeat call keeps the first data. If no file
        // comes back, the list stays unset until the callback delivers data.
        if (file != null && m_AvatarProgressionDatas == null)
        {
            m_AvatarProgressionDatas = LoadFromJsonFile(file);

            InitializeRanks();
        }

        ScriptableObject.Destroy(file);
    }

    private void OnDataServerClientResponse(DataServerRequest request)
    {
        if (request != null && !request.DidError && !string.IsNullOrEmpty(request.Data))
        {
            LoadFromJsonString(request.Data);
        }
    }

    private static List<AvatarProgressionData> LoadFromJsonFile(JSONFile jsonFile)
    {
        List<AvatarProgressionData> datas = new List<AvatarProgressionData>();

        if (jsonFile != null && jsonFile.ContainsKey(CONFIG_KEY_PROGRESSIONS))
        {
            // Every entry is parsed with the file's VERSION, which defaults to
            // SERIALIZATION_VERSION when absent.
            int version = jsonFile.GetIntValue(JSON_VERSION_KEY, SERIALIZATION_VERSION);

            ArrayList configsArray = jsonFile.GetObjectValue(CONFIG_KEY_PROGRESSIONS, null) as ArrayList;
            if (configsArray != null)
            {
                AvatarProgressionData data = null;
                foreach (Hashtable config in configsArray)
                {
                    if (config != null)
                    {
                        data = new AvatarProgressionData(config, version);
                        datas.Add(data);
                    }
                }
            }
        }

        // Sorting ascending by requirement is what UpdateRanks and the group searches rely on.
        // List.Sort isn't stable, so entries with equal requirements may come out in any order
        // before they are numbered 1..n.
        datas.Sort((x, y) => x.RequirementForRank.CompareTo(y.RequirementForRank));

        for (int i = 0; i < datas.Count; i++)
        {
            datas[i].RankNumber = i + 1;
        }

        return datas;
    }

    private void LoadFromJsonString(string jsonString)
    {
        if (!string.IsNullOrEmpty(jsonString))
        {
            JSONFile file = ScriptableObject.CreateInstance<JSONFile>();
            string path = JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true);
            file.Initialize(path);
            file.ParseFromString(jsonString);
            m_AvatarProgressionDatas = LoadFromJsonFile(file);
            InitializeRanks();
            ScriptableObject.Destroy(file);
        }
    }

    private void InitializeRanks()
    {
        // For a new game the total stays 0. Otherwise it is the count of completed missions, so
        // the rank is always recomputed from mission state rather than stored.
        m_TotalProgression = 0;

        if (!AppLauncher.IsNewGame)
        {
            IList<MissionData> datas = MissionDataManager.Instance.MissionDatas;
            MissionProgressionData missionProgression = null;
            for (int i = 0; i < datas.Count; i++)
            {
                missionProgression = MissionProgressionManager.Instance.GetMissionProgression(datas[i].MissionId);

                if (missionProgression.IsCompleted)
                {
                    m_TotalProgression++;
                }
            }
        }

        UpdateRanks();
    }
}
