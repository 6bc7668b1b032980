/*
 * Lists the map's characters as TypeSafeEnum instances that convert to and from strings. ALL is
 * for going through every real character, and MASTERS is for the masters of the final challenges.
 * Both fields are readonly only as references: the List contents themselves can still be changed
 * by any code at run time.
 */
using System.Collections.Generic;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The characters met on the map.
    /// </summary>
    public class eOverworldNPCId : TypeSafeEnum
    {
        /// <summary>
        /// NONE stands for no character. It is left out of ALL, so loops over ALL never handle it.
        /// </summary>
        public static readonly eOverworldNPCId NONE = new eOverworldNPCId();
        public static readonly eOverworldNPCId APPLEJACK = new eOverworldNPCId();
        public static readonly eOverworldNPCId BIG_MAC = new eOverworldNPCId();
        public static readonly eOverworldNPCId DERPY_HOOVES = new eOverworldNPCId();
        public static readonly eOverworldNPCId DIAMOND_TIARA = new eOverworldNPCId();
        /// <summary>
        /// The Discord challenge sets up its challenges against this character.
        /// </summary>
        public static readonly eOverworldNPCId DISCORD = new eOverworldNPCId();
        public static readonly eOverworldNPCId FLUTTERSHY = new eOverworldNPCId();
        public static readonly eOverworldNPCId GRANNY_SMITH = new eOverworldNPCId();
        public static readonly eOverworldNPCId MAUD_PIE = new eOverworldNPCId();
        public static readonly eOverworldNPCId PINKIE_PIE = new eOverworldNPCId();
        public static readonly eOverworldNPCId PRINCESS_CADENCE = new eOverworldNPCId();
        public static readonly eOverworldNPCId RAINBOW_DASH = new eOverworldNPCId();
        public static readonly eOverworldNPCId RARITY = new eOverworldNPCId();
        public static readonly eOverworldNPCId RASPBERRY_BERET = new eOverworldNPCId();
        public static readonly eOverworldNPCId SCOOTALOO = new eOverworldNPCId();
        public static readonly eOverworldNPCId SHINING_ARMOR = new eOverworldNPCId();
        public static readonly eOverworldNPCId STARLIGHT_GLIMMER = new eOverworldNPCId();
        public static readonly eOverworldNPCId SWEETIE_BELLE = new eOverworldNPCId();
        /// <summary>
        /// ALL is written out by hand, so a new character must be added both as a field and to ALL,
        /// or loops over ALL will miss it.
        /// </summary>
        public static readonly eOverworldNPCId TWILIGHT_SPARKLE = new eOverworldNPCId();

        /// <summary> Every character, NONE left out. </summary>
        public static readonly List<eOverworldNPCId> ALL = new List<eOverworldNPCId>
        {
            APPLEJACK,
            BIG_MAC,
            DERPY_HOOVES,
            DIAMOND_TIARA,
            DISCORD,
            FLUTTERSHY,
            GRANNY_SMITH,
            MAUD_PIE,
            PINKIE_PIE,
            PRINCESS_CADENCE,
            RAINBOW_DASH,
            RARITY,
            RASPBERRY_BERET,
            SCOOTALOO,
            SHINING_ARMOR,
            STARLIGHT_GLIMMER,
            SWEETIE_BELLE,
            TWILIGHT_SPARKLE
        };

        /// <summary> The masters of the final challenges; the code names none of them, so the list starts empty. </summary>
        public static readonly List<eOverworldNPCId> MASTERS = new List<eOverworldNPCId>();

        /// <summary>
        /// Lets a string be assigned wherever an eOverworldNPCId is expected; the instance it maps
        /// to is decided by CastedImplicitOperator.
        /// </summary>
        public static implicit operator eOverworldNPCId(string value)
        {
            return CastedImplicitOperator<eOverworldNPCId>(value);
        }

        public static implicit operator string(eOverworldNPCId typeSafeEnum)
        {
            // Converting a null instance throws NullReferenceException.
            return typeSafeEnum.Value;
        }
    }
}
