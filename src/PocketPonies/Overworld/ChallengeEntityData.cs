using System.Collections.Generic;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A challenge on the map: the character who gives it and its missions.
    /// </summary>
    public class ChallengeEntityData
    {
        public eOverworldNPCId NPCId { get; set; }

        public List<string> MissionIds { get; set; }
    }
}
