using System.Collections.Generic;
using UnityEngine;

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

        /// <summary>
        /// Half the width of one band of the avatar colour ramp (one band a character, in ALL's order).
        /// </summary>
        private static readonly float COLOR_RAMP_CENTRE_OFFSET = (1f / ALL.Count) / 2f;

        /// <summary>
        /// Sets the green channel of each sprite to the centre of the character's band of the
        /// avatar colour ramp: the first character gives 1 - 1/12, the last 1/12.
        /// </summary>
        public static void SetMultiRampColor(eOverworldPlayerId playerId, List<AlriLix> sprites)
        {
            float green = 1f - Mathf.Clamp01((float)ALL.IndexOf(playerId) / ALL.Count + COLOR_RAMP_CENTRE_OFFSET);
            for (int i = 0; i < sprites.Count; i++)
            {
                Color color = sprites[i].color;
                color.g = green;
                sprites[i].color = color;
            }
        }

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
