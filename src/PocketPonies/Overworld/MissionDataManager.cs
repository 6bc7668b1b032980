using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;
using PocketPonies.Discord.Challenge;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The missions of the map, read from Configs/MissionData (a "MISSIONS" list); Discord's missions are
    /// DiscordMissionData.
    /// </summary>
    public class MissionDataManager : Singleton<MissionDataManager>
    {
        private const string JSON_FILE_NAME = "MissionData";
        private const string JSON_KEY_MISSIONS = "MISSIONS";

        private readonly List<MissionData> m_MissionDatas = new List<MissionData>();

        public IList<MissionData> MissionDatas { get { return m_MissionDatas.AsReadOnly(); } }

        /// <summary>
        /// The mission with that id, or null.
        /// </summary>
        public MissionData GetMissionData(string missionId)
        {
            return m_MissionDatas.Find(mission => mission.MissionId == missionId);
        }

        protected override void Initialize()
        {
            base.Initialize();

            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true));
            ArrayList missions = jsonFile.GetObjectValue(JSON_KEY_MISSIONS) as ArrayList;
            if (missions != null)
            {
                foreach (Hashtable mission in missions)
                {
                    // A Discord mission is told by its reward tiers.
                    m_MissionDatas.Add(mission.ContainsKey(DiscordMissionData.KEY_REWARD_TIERS) ? new DiscordMissionData(mission) : new MissionData(mission));
                }
            }
            Object.Destroy(jsonFile);
        }
    }
}
