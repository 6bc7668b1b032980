using System.Collections.Generic;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The characters the player can walk the map as.
    /// </summary>
    public class eOverworldPlayerId : TypeSafeEnum
    {
        public static readonly eOverworldPlayerId NONE = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId GALLUS = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId OCELLUS = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId SANDBAR = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId SILVERSTREAM = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId SMOLDER = new eOverworldPlayerId();
        public static readonly eOverworldPlayerId YONA = new eOverworldPlayerId();

        /// <summary> Every character, NONE left out. </summary>
        public static readonly List<eOverworldPlayerId> ALL = new List<eOverworldPlayerId>
        {
            GALLUS, OCELLUS, SANDBAR, SILVERSTREAM, SMOLDER, YONA
        };

        public static implicit operator eOverworldPlayerId(string value)
        {
            return CastedImplicitOperator<eOverworldPlayerId>(value);
        }

        public static implicit operator string(eOverworldPlayerId typeSafeEnum)
        {
            return typeSafeEnum.Value;
        }
    }
}
