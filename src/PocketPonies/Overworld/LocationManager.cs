using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The locations of the map, read from Configs/LocationData (a "LOCATIONS" list).
    /// </summary>
    public class LocationManager : Singleton<LocationManager>
    {
        private const string JSON_FILE_NAME = "LocationData";
        private const string JSON_KEY_LOCATIONS = "LOCATIONS";

        private readonly List<LocationData> m_LocationDatas = new List<LocationData>();

        /// <summary>
        /// The location with that id, or null.
        /// </summary>
        public LocationData GetLocation(eLocationId locationId)
        {
            return m_LocationDatas.Find(location => location.LocationId == (string)locationId);
        }

        /// <summary>
        /// The challenge the character gives at the location with that mission, or null.
        /// </summary>
        public ChallengeEntityData GetChallengeEntity(eLocationId locationId, string npcId, string missionId)
        {
            LocationData location = GetLocation(locationId);
            if (location == null)
            {
                return null;
            }
            return location.AllChallengeEntityDatas.Find(entity => entity.NPCId == (eOverworldNPCId)npcId && entity.MissionIds.Contains(missionId));
        }

        protected override void Initialize()
        {
            base.Initialize();

            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.Initialize(JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true));
            ArrayList locations = jsonFile.GetObjectValue(JSON_KEY_LOCATIONS) as ArrayList;
            if (locations != null)
            {
                foreach (Hashtable location in locations)
                {
                    m_LocationDatas.Add(new LocationData(location));
                }
            }
            Object.Destroy(jsonFile);
        }
    }
}
