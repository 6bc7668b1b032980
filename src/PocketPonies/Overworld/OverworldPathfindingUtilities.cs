using System;
using System.Collections.Generic;
using PocketPonies.Discord.Challenge;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// Finds the way to a challenge: a path is the entity datas to go through from a location, its doors
    /// (one a location on the way) and then the challenge itself; the shortest such path, or null when no
    /// location reached through the doors holds the challenge.
    /// </summary>
    public static class OverworldPathfindingUtilities
    {
        /// <summary>
        /// The path to the character giving the next mission.
        /// </summary>
        public static List<EntityData> GetPathToNextMission(eLocationId locationId)
        {
            string missionId = MissionProgressionManager.Instance.GetNextMissionID();
            return missionId == null ? null : GetPath(locationId, challenge => challenge.MissionIds.Contains(missionId));
        }

        public static List<EntityData> GetPathToChallengeEntity(eOverworldNPCId npcId, eLocationId locationId)
        {
            return GetPath(locationId, challenge => challenge.NPCId == npcId);
        }

        /// <summary>
        /// The path to the challenge that gives the most XP to replay: the one of the hardest mission the
        /// player has completed (the missions are listed easiest first).
        /// </summary>
        public static List<EntityData> GetPathToHighestXPChallenge(eLocationId locationId)
        {
            string missionId = null;
            foreach (MissionData mission in MissionDataManager.Instance.MissionDatas)
            {
                if (!(mission is DiscordMissionData) && MissionProgressionManager.Instance.GetMissionProgression(mission.MissionId).IsCompleted)
                {
                    missionId = mission.MissionId;
                }
            }
            return missionId == null ? null : GetPath(locationId, challenge => challenge.MissionIds.Contains(missionId));
        }

        /// <summary>
        /// The location's challenges, in order, that have a mission the player can play and has not completed.
        /// </summary>
        public static List<EntityData> GetNextUnlockedEntityDatas(string locationId)
        {
            List<EntityData> datas = new List<EntityData>();
            foreach (ChallengeEntityData challenge in LocationManager.Instance.GetLocation(locationId).AllChallengeEntityDatas)
            {
                if (challenge.MissionIds.Exists(missionId => MissionProgressionManager.Instance.GetMissionProgression(missionId).IsUnlocked
                    && !MissionProgressionManager.Instance.GetMissionProgression(missionId).IsCompleted))
                {
                    datas.Add(challenge);
                }
            }
            return datas;
        }

        private static List<EntityData> GetPath(eLocationId locationId, Predicate<ChallengeEntityData> isTarget)
        {
            Queue<KeyValuePair<string, List<EntityData>>> toVisit = new Queue<KeyValuePair<string, List<EntityData>>>();
            HashSet<string> visited = new HashSet<string> { locationId };
            toVisit.Enqueue(new KeyValuePair<string, List<EntityData>>(locationId, new List<EntityData>()));

            while (toVisit.Count > 0)
            {
                KeyValuePair<string, List<EntityData>> step = toVisit.Dequeue();
                LocationData location = LocationManager.Instance.GetLocation(step.Key);
                if (location == null)
                {
                    continue;
                }

                ChallengeEntityData target = location.AllChallengeEntityDatas.Find(isTarget);
                if (target != null)
                {
                    step.Value.Add(target);
                    return step.Value;
                }

                foreach (EntityData entity in location.AllEntitiesDatas)
                {
                    DoorEntityData door = entity as DoorEntityData;
                    if (door != null && visited.Add(door.NextLocationId))
                    {
                        List<EntityData> path = new List<EntityData>(step.Value);
                        path.Add(door);
                        toVisit.Enqueue(new KeyValuePair<string, List<EntityData>>(door.NextLocationId, path));
                    }
                }
            }
            return null;
        }
    }
}
