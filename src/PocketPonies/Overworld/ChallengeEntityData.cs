using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A challenge on the map: the character who gives it and its missions.
    /// </summary>
    public class ChallengeEntityData : EntityData
    {
        private const string KEY_NPC_ID = "NPCId";
        private const string KEY_MISSION_IDS = "MissionIds";

        public ChallengeEntityData(Hashtable table) : base(table)
        {
            string npcId = eOverworldNPCId.NONE;
            table.TryGetValue(KEY_NPC_ID, ref npcId);
            NPCId = npcId;
            MissionIds = new List<string>();
            ArrayList missionIds = table[KEY_MISSION_IDS] as ArrayList;
            if (missionIds != null)
            {
                foreach (object missionId in missionIds)
                {
                    MissionIds.Add(missionId.ToString());
                }
            }
        }

        public eOverworldNPCId NPCId { get; set; }

        public List<string> MissionIds { get; set; }

        /// <summary>
        /// The data of the character's missions, in order.
        /// </summary>
        public List<MissionData> MissionDatas
        {
            get { return MissionIds.ConvertAll(missionId => MissionDataManager.Instance.GetMissionData(missionId)); }
        }

        /// <summary>
        /// Each of the character's missions and its stage with the character (1 for the first).
        /// </summary>
        public Dictionary<string, int> MissionIdToGroup
        {
            get
            {
                Dictionary<string, int> groups = new Dictionary<string, int>();
                for (int i = 0; i < MissionIds.Count; i++)
                {
                    groups[MissionIds[i]] = i + 1;
                }
                return groups;
            }
        }
    }
}
