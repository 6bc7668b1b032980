/*
 * Holds static lookup tables that map overworld character ids to the sprite assets used for their
 * animations and dialogue portraits. The main table pairs each player and NPC id with an atlas
 * folder, a rig, an animation prefix and the idle suffix spelling for that rig. Several NPCs share
 * one rig and sometimes one prefix, and then differ only by atlas folder. Other tables give
 * dialogue expression atlases and back-of-head sprites for the six player characters, a separate
 * Twilight Sparkle entry in FTUXdata, and a base portrait expression for each NPC. Every table is
 * filled once during static initialisation, and no code in this class changes them afterwards.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A static container only; the two nested structs are the value types stored in the tables.
    /// </summary>
    public static class OverworldCharacterDictionary
    {
        /// <summary>
        /// Rig names name the animation rig a character plays. A character with its own rig uses
        /// the same string for both atlas folder and rig name, as the player entries, Granny Smith
        /// and Discord do.
        /// </summary>
        private const string RIG_BABIES = "Babies_Idle";
        /// <summary>
        /// Used by most grown NPCs in data, with the prefix picking each character's set; for
        /// example, Rarity and Fluttershy both use this rig with PREFIX_MANE_SOFT.
        /// </summary>
        private const string RIG_MANE = "ManeSize_Default";
        /// <summary>
        /// Used by Shining Armor and Big Mac, who are told apart by their own prefixes.
        /// </summary>
        private const string RIG_MALES = "Males_Default";
        /// <summary>
        /// Only the PRINCESS_CADENCE entry in data uses this rig.
        /// </summary>
        private const string RIG_PRINCESSES = "Princesses_Idle_Default";
        /// <summary>
        /// Used only by the FTUXdata entry, never by data.
        /// </summary>
        private const string RIG_TWILIGHT_FTUX = "TwilighFTUX_Animations";
        private const string RIG_GRANNY_SMITH = "GrannySmith_Idle";
        private const string RIG_DISCORD = "Discord_Idle";
        /// <summary>
        /// This and the next five rig names each serve exactly one player character in data, and
        /// each is also that player's atlas folder name.
        /// </summary>
        private const string RIG_GALLUS = "Gallus_Animations";
        private const string RIG_OCELLUS = "Ocellus_Animations";
        private const string RIG_SANDBAR = "Sandbar_Animations";
        private const string RIG_SILVERSTREAM = "Silverstream_Animations";
        private const string RIG_SMOLDER = "Smolder_Animations";
        private const string RIG_YONA = "Yona_Animations";

        // Character animation prefixes
        private const string PREFIX_BABIES = "BABIES ";
        /// <summary>
        /// These four variants all go with RIG_MANE; only MAUD_PIE uses the Maud prefix.
        /// </summary>
        private const string PREFIX_MANE_SOFT = "ManeSize_Soft";
        private const string PREFIX_MANE_HAPPY = "ManeSize_Happy";
        private const string PREFIX_MANE_MAUD = "ManeSize_Maud";
        private const string PREFIX_MANE_ACTIVE = "ManeSize_Active";
        /// <summary>
        /// Together with PREFIX_MACINTOSH, picks which character's set to use on the males rig.
        /// </summary>
        private const string PREFIX_SHINING_ARMOR = "ShiningArmor_";
        private const string PREFIX_MACINTOSH = "McIntosh_";
        /// <summary>
        /// Like PREFIX_BABIES, this ends in a space rather than an underscore, and that space is
        /// stored as part of the prefix.
        /// </summary>
        private const string PREFIX_PRINCESSES = "PRINCESSES ";
        /// <summary>
        /// Paired only with RIG_TWILIGHT_FTUX in FTUXdata.
        /// </summary>
        private const string PREFIX_TWILIGHT_FTUX = "twilight_";
        private const string PREFIX_GRANNY_SMITH = "GrannySmith_";
        private const string PREFIX_DISCORD = "Discord_";
        /// <summary>
        /// Player prefixes are lower case and are always paired in data with the lower-case
        /// IDLE_SUFFIX_1, which FTUXdata also uses.
        /// </summary>
        private const string PREFIX_GALLUS = "gallus_";
        private const string PREFIX_OCELLUS = "ocellus_";
        private const string PREFIX_SANDBAR = "sandbar_";
        private const string PREFIX_SILVERSTREAM = "silverstream_";
        private const string PREFIX_SMOLDER = "smolder_";
        private const string PREFIX_YONA = "yona_";

        // Variations of the idle suffix
        private const string IDLE_SUFFIX_1 = "idle";
        /// <summary>
        /// Used by every RIG_MANE and RIG_MALES entry, and by Granny Smith and Discord.
        /// </summary>
        private const string IDLE_SUFFIX_2 = "Idle";
        /// <summary>
        /// Used only by the babies and princesses entries: Diamond Tiara, Sweetie Belle, Scootaloo
        /// and Princess Cadence.
        /// </summary>
        private const string IDLE_SUFFIX_3 = "IDLE";

        /// <summary>
        /// Dictionary of Sprite atlas folders, rig name, and animation prefix per character.
        /// </summary>
        public static readonly Dictionary<string, CharacterAnimationSpriteData> data = new Dictionary<string, CharacterAnimationSpriteData>
        {
            { eOverworldPlayerId.GALLUS,                         new CharacterAnimationSpriteData( RIG_GALLUS,       RIG_GALLUS,       PREFIX_GALLUS,               IDLE_SUFFIX_1 ) },
            { eOverworldPlayerId.OCELLUS,                        new CharacterAnimationSpriteData( RIG_OCELLUS,      RIG_OCELLUS,      PREFIX_OCELLUS,              IDLE_SUFFIX_1 ) },
            { eOverworldPlayerId.SANDBAR,                        new CharacterAnimationSpriteData( RIG_SANDBAR,      RIG_SANDBAR,      PREFIX_SANDBAR,              IDLE_SUFFIX_1 ) },
            { eOverworldPlayerId.SILVERSTREAM,                   new CharacterAnimationSpriteData( RIG_SILVERSTREAM, RIG_SILVERSTREAM, PREFIX_SILVERSTREAM,         IDLE_SUFFIX_1 ) },
            { eOverworldPlayerId.SMOLDER,                        new CharacterAnimationSpriteData( RIG_SMOLDER,      RIG_SMOLDER,      PREFIX_SMOLDER,              IDLE_SUFFIX_1 ) },
            { eOverworldPlayerId.YONA,                           new CharacterAnimationSpriteData( RIG_YONA,         RIG_YONA,         PREFIX_YONA,                 IDLE_SUFFIX_1 ) },
            { eOverworldNPCId.DIAMOND_TIARA,                     new CharacterAnimationSpriteData( "DiamondTiara_Idle",    RIG_BABIES,       PREFIX_BABIES,               IDLE_SUFFIX_3 ) },
            { eOverworldNPCId.RAINBOW_DASH,                      new CharacterAnimationSpriteData( "RainbowDash_Idle",     RIG_MANE,         PREFIX_MANE_ACTIVE,          IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.SHINING_ARMOR,                     new CharacterAnimationSpriteData( "ShiningArmor_Idle",    RIG_MALES,        PREFIX_SHINING_ARMOR,        IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.RARITY,                            new CharacterAnimationSpriteData( "Rarity_Idle",          RIG_MANE,         PREFIX_MANE_SOFT,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.FLUTTERSHY,                        new CharacterAnimationSpriteData( "Fluttershy_Idle",      RIG_MANE,         PREFIX_MANE_SOFT,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.BIG_MAC,                           new CharacterAnimationSpriteData( "BigMacintosh_Idle",    RIG_MALES,        PREFIX_MACINTOSH,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.SWEETIE_BELLE,                     new CharacterAnimationSpriteData( "SweetieBelle_Idle",    RIG_BABIES,       PREFIX_BABIES,               IDLE_SUFFIX_3 ) },
            { eOverworldNPCId.PINKIE_PIE,                        new CharacterAnimationSpriteData( "PinkiePie_Idles",      RIG_MANE,         PREFIX_MANE_HAPPY,           IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.MAUD_PIE,                          new CharacterAnimationSpriteData( "MaudPie_Idles",        RIG_MANE,         PREFIX_MANE_MAUD,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.RASPBERRY_BERET,                   new CharacterAnimationSpriteData( "RaspberryBeret_Idles", RIG_MANE,         PREFIX_MANE_SOFT,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.PRINCESS_CADENCE,                  new CharacterAnimationSpriteData( "Princesses_Cadence",   RIG_PRINCESSES,   PREFIX_PRINCESSES,           IDLE_SUFFIX_3 ) },
            { eOverworldNPCId.APPLEJACK,                         new CharacterAnimationSpriteData( "Applejack_Idle",       RIG_MANE,         PREFIX_MANE_ACTIVE,          IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.STARLIGHT_GLIMMER,                 new CharacterAnimationSpriteData( "StarlightGlimmer_Idles", RIG_MANE,       PREFIX_MANE_SOFT,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.TWILIGHT_SPARKLE,                  new CharacterAnimationSpriteData( "TwilightSparkle_Idle", RIG_MANE,         PREFIX_MANE_SOFT,            IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.SCOOTALOO,                         new CharacterAnimationSpriteData( "Scootaloo",            RIG_BABIES,       PREFIX_BABIES,               IDLE_SUFFIX_3 ) },
            { eOverworldNPCId.DERPY_HOOVES,                      new CharacterAnimationSpriteData( "DerpyHooves_Idles",    RIG_MANE,         PREFIX_MANE_ACTIVE,          IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.GRANNY_SMITH,                      new CharacterAnimationSpriteData( RIG_GRANNY_SMITH,       RIG_GRANNY_SMITH, PREFIX_GRANNY_SMITH,         IDLE_SUFFIX_2 ) },
            { eOverworldNPCId.DISCORD,                           new CharacterAnimationSpriteData( RIG_DISCORD,            RIG_DISCORD,      PREFIX_DISCORD,              IDLE_SUFFIX_2 ) },
        };
        /// <summary>
        /// Dictionary of sprite atlas names and body expression sprite names for dialogue portrait.
        /// </summary>
        public static readonly Dictionary<string, CharacterExpressionSpriteData> ExpressionSprites = new Dictionary<string, CharacterExpressionSpriteData>
        {
            { eOverworldPlayerId.GALLUS,                         new CharacterExpressionSpriteData( "Player_Expressions_32",     "GallusDialog_32" )},
            { eOverworldPlayerId.OCELLUS,                        new CharacterExpressionSpriteData( "Player_Expressions_32",     "OcellusDialog_32" )},
            { eOverworldPlayerId.SANDBAR,                        new CharacterExpressionSpriteData( "Player_Expressions",        "SandbarDialog" )},
            { eOverworldPlayerId.SILVERSTREAM,                   new CharacterExpressionSpriteData( "Player_Expressions",        "SilverstreamDialog" )},
            { eOverworldPlayerId.SMOLDER,                        new CharacterExpressionSpriteData( "Player_Expressions",        "SmolderDialog" )},
            { eOverworldPlayerId.YONA,                           new CharacterExpressionSpriteData( "Player_Expressions",        "YonaDialog" )},
        };
        /// <summary>
        /// Dictionary of back head expression sprites for players.
        /// </summary>
        public static readonly Dictionary<eOverworldPlayerId, string> BackHeadSprites = new Dictionary<eOverworldPlayerId, string>
        {
            { eOverworldPlayerId.GALLUS,                         "Gallus_BackCloseUp" },
            { eOverworldPlayerId.OCELLUS,                        "Ocellus_BackCloseUp" },
            { eOverworldPlayerId.SANDBAR,                        "Sandbar_BackCloseUp" },
            { eOverworldPlayerId.SILVERSTREAM,                   "Silverstream_BackCloseUp" },
            { eOverworldPlayerId.SMOLDER,                        "Smolder_BackCloseUp" },
            { eOverworldPlayerId.YONA,                           "Yona_BackCloseUp" },
        };
        /// <summary>
        /// Keyed by the same string form of the ids as data, so Twilight Sparkle can be looked up
        /// in either table, each giving different rig, prefix and suffix values.
        /// </summary>
        public static readonly Dictionary<string, CharacterAnimationSpriteData> FTUXdata = new Dictionary<string, CharacterAnimationSpriteData>
        {
            { eOverworldNPCId.TWILIGHT_SPARKLE,                  new CharacterAnimationSpriteData( RIG_TWILIGHT_FTUX, RIG_TWILIGHT_FTUX, PREFIX_TWILIGHT_FTUX,       IDLE_SUFFIX_1 ) },
        };
        /// <summary>
        /// Keyed by the eOverworldNPCId type itself rather than by string as data is, and has an
        /// entry for each of the eighteen NPCs in data.
        /// </summary>
        public static readonly Dictionary<eOverworldNPCId, string> NPCBaseExpressions = new Dictionary<eOverworldNPCId, string>
        {
            { eOverworldNPCId.TWILIGHT_SPARKLE,                  "twilight_neutral" },
            { eOverworldNPCId.SHINING_ARMOR,                     "shiningarmor_neutral" },
            { eOverworldNPCId.PRINCESS_CADENCE,                  "cadence_neutral" },
            { eOverworldNPCId.FLUTTERSHY,                        "fluttershy_neutral" },
            { eOverworldNPCId.RAINBOW_DASH,                      "rainbowdash_neutral" },
            { eOverworldNPCId.DIAMOND_TIARA,                     "diamondtiara_mean" },
            { eOverworldNPCId.BIG_MAC,                           "bigmac_neutral" },
            { eOverworldNPCId.APPLEJACK,                         "applejack_neutral" },
            { eOverworldNPCId.SWEETIE_BELLE,                     "SweetieBelle_Neutral" },
            { eOverworldNPCId.STARLIGHT_GLIMMER,                 "starlight_neutral" },
            { eOverworldNPCId.RARITY,                            "rarity_neutral" },
            { eOverworldNPCId.RASPBERRY_BERET,                   "raspberry_neutral" },
            { eOverworldNPCId.PINKIE_PIE,                        "pinkiepie_excited" },
            { eOverworldNPCId.MAUD_PIE,                          "maudpie_neutral" },
            { eOverworldNPCId.SCOOTALOO,                         "scootaloo_neutral" },
            { eOverworldNPCId.DERPY_HOOVES,                      "derpy_neutral" },
            { eOverworldNPCId.GRANNY_SMITH,                      "granny_neutral" },
            { eOverworldNPCId.DISCORD,                           "derpy_neutral" },
        };

        /// <summary>
        /// Data defining the Atlas path, the rig name and the animation prefix for a character.
        /// </summary>
        public struct CharacterAnimationSpriteData
        {
            /// <summary>
            /// For NPCs such as Rarity and Fluttershy, which share rig, prefix and suffix, this
            /// folder is the only field that differs.
            /// </summary>
            public string m_SpriteAtlasFolderName;
            /// <summary>
            /// The rig is shared across many entries, so changing a RIG_ constant affects every
            /// character that uses it.
            /// </summary>
            public string m_RigName;
            /// <summary>
            /// Stored exactly as given, whether it ends in an underscore, a space, or is a whole
            /// variant name such as ManeSize_Soft.
            /// </summary>
            public string m_AnimationPrefix;
            /// <summary>
            /// Holds one of the three IDLE_SUFFIX spellings, chosen to match the rig.
            /// </summary>
            public string m_IdleSuffix;

            /// <summary>
            /// Arguments follow field order, and the second one is stored as the rig name.
            /// </summary>
            public CharacterAnimationSpriteData(string atlasName, string animationName, string animationPrefix, string idleSuffix) 
            {
                m_SpriteAtlasFolderName = atlasName;
                m_RigName = animationName;
                m_AnimationPrefix = animationPrefix;
                m_IdleSuffix = idleSuffix;
            }
        }
        /// <summary>
        /// Data defining the atlas name and the sprite name of a character's dialogue expression.
        /// </summary>
        public struct CharacterExpressionSpriteData
        {
            /// <summary>
            /// Private setters mean the atlas and sprite names are fixed once the constructor has
            /// set them.
            /// </summary>
            public string AtlasName { get; private set; }
            public string SpriteName { get; private set; }

            /// <summary>
            /// Player entries use one of two atlas names, and each atlas is shared by several
            /// characters.
            /// </summary>
            public CharacterExpressionSpriteData(string atlasName, string spriteName)
            {
                AtlasName = atlasName;
                SpriteName = spriteName;
            }
        }
    }
}
