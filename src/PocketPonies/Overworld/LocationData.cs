/*
 * Parses one map location from a config table: its id, then challenge entities, then door
 * entities. Challenge entities are kept in their own list. The same objects also head the combined
 * list, so AllEntitiesDatas holds challenges first and doors after, and the doors appear only
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// One location of the map: its id and the entities placed in it.
    /// </summary>
    public class LocationData
    {
        private const string KEY_LOCATION_ID = "LocationId";
        private const string KEY_CHALLENGE_ENTITIES = "ChallengeEntities";
        private const string KEY_DOOR_ENTITIES = "DoorEntities";

        /// <summary>
        /// Stays NONE when the table has no LocationId.
        /// </summary>
        private string m_LocationId = eLocationId.NONE;
        private List<EntityData> m_AllEntitiesDatas = new List<EntityData>();
        private List<ChallengeEntityData> m_AllChallengeEntityDatas = new List<ChallengeEntityData>();

        public LocationData(Hashtable table)
        {
            table.TryGetValue(KEY_LOCATION_ID, ref m_LocationId);
            ArrayList challengeEntities = table[KEY_CHALLENGE_ENTITIES] as ArrayList;
            if (challengeEntities != null)
            {
                // Each entry must be a Hashtable, or the foreach cast throws; the same holds for
                // doors below.
                foreach (Hashtable challengeEntity in challengeEntities)
                {
                    m_AllChallengeEntityDatas.Add(new ChallengeEntityData(challengeEntity));
                }
            }
            // Added only after every challenge is parsed, which keeps all challenges ahead of all
            // doors in the combined list.
            m_AllEntitiesDatas.AddRange(m_AllChallengeEntityDatas);
            ArrayList doorEntities = table[KEY_DOOR_ENTITIES] as ArrayList;
            if (doorEntities != null)
            {
                foreach (Hashtable doorEntity in doorEntities)
                {
                    m_AllEntitiesDatas.Add(new DoorEntityData(doorEntity));
                }
            }
        }

        public string LocationId { get { return m_LocationId; } }

        public List<EntityData> AllEntitiesDatas { get { return m_AllEntitiesDatas; } }

        public List<ChallengeEntityData> AllChallengeEntityDatas { get { return m_AllChallengeEntityDatas; } }
    }
}
