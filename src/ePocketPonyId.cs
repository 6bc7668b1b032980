/*
 * Defines every pony id as a static instance of a type-safe enum and groups the ids into lists.
 * ALL holds every pony except NONE; ALL_RAINBOW and ALL_CLASSIC are split from it by the RBW_
 * prefix; ALL_AVAILABLE is filled by Initialize from the diorama order. Ids convert implicitly to
 * and from strings, and to an int that is the id's position in ALL. Static fields are set in the
 * order they are written, so the instances come first, then ALL, then the lists filtered from it.
 * Initialize must run after eSaddlebagDiorama is ready, because it reads that type's order and
 * content.
 */
using System.Collections.Generic;

/// <summary>
/// The pony ids, named as in the game (RBW_ for the rainbow form of a pony).
/// </summary>
public class ePocketPonyId : TypeSafeEnum
{
    /// <summary>
    /// NONE stands for no pony. It is kept out of ALL, so it converts to -1 and appears in none of
    /// the derived lists.
    /// </summary>
    public static readonly ePocketPonyId NONE = new ePocketPonyId();
    /// <summary>
    /// Every instance below must stay above ALL. A field written after ALL is still null when ALL
    /// is built, so the list would hold a null in its place.
    /// </summary>
    public static readonly ePocketPonyId ANGEL_BUNNY = new ePocketPonyId();
    public static readonly ePocketPonyId APPLEJACK = new ePocketPonyId();
    public static readonly ePocketPonyId APPLE_BLOOM = new ePocketPonyId();
    public static readonly ePocketPonyId BIG_MC_INTOSH = new ePocketPonyId();
    public static readonly ePocketPonyId BOULDER = new ePocketPonyId();
    public static readonly ePocketPonyId CHEERILEE = new ePocketPonyId();
    public static readonly ePocketPonyId DERPY_HOOVES = new ePocketPonyId();
    public static readonly ePocketPonyId D_J_PON3 = new ePocketPonyId();
    public static readonly ePocketPonyId FILI_SECOND = new ePocketPonyId();
    public static readonly ePocketPonyId FLURRY_HEART = new ePocketPonyId();
    public static readonly ePocketPonyId FLUTTERSHY = new ePocketPonyId();
    public static readonly ePocketPonyId GABBY = new ePocketPonyId();
    public static readonly ePocketPonyId GALLUS = new ePocketPonyId();
    public static readonly ePocketPonyId GILDA = new ePocketPonyId();
    public static readonly ePocketPonyId GRANNY_SMITH = new ePocketPonyId();
    public static readonly ePocketPonyId GUMMY = new ePocketPonyId();
    public static readonly ePocketPonyId HUM_DRUM = new ePocketPonyId();
    public static readonly ePocketPonyId MASKED_MATTER_HORN = new ePocketPonyId();
    public static readonly ePocketPonyId MAUD_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId MISTRESS_MAREVELOUS = new ePocketPonyId();
    public static readonly ePocketPonyId OCELLUS = new ePocketPonyId();
    public static readonly ePocketPonyId OPALESCENCE = new ePocketPonyId();
    public static readonly ePocketPonyId OWLOWISCIOUS = new ePocketPonyId();
    public static readonly ePocketPonyId PINKIE_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId PRINCESS_CADENCE = new ePocketPonyId();
    public static readonly ePocketPonyId PRINCESS_CELESTIA = new ePocketPonyId();
    public static readonly ePocketPonyId PRINCESS_LUNA = new ePocketPonyId();
    public static readonly ePocketPonyId RADIANCE = new ePocketPonyId();
    public static readonly ePocketPonyId RAINBOW_DASH = new ePocketPonyId();
    public static readonly ePocketPonyId RARITY = new ePocketPonyId();
    /// <summary>
    /// The rainbow forms begin here. Each RBW_ id has a classic id with the same name minus the
    /// prefix, and that pairing is what StrippedPonyId relies on to find the classic form.
    /// </summary>
    public static readonly ePocketPonyId RBW_ANGEL_BUNNY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_APPLEJACK = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_APPLE_BLOOM = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_BIG_MC_INTOSH = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_BOULDER = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_CHEERILEE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_DERPY_HOOVES = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_D_J_PON3 = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_FILI_SECOND = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_FLURRY_HEART = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_FLUTTERSHY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_GABBY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_GALLUS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_GILDA = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_GRANNY_SMITH = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_GUMMY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_HUM_DRUM = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_MASKED_MATTER_HORN = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_MAUD_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_MISTRESS_MAREVELOUS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_OCELLUS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_OPALESCENCE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_OWLOWISCIOUS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_PINKIE_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_PRINCESS_CADENCE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_PRINCESS_CELESTIA = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_PRINCESS_LUNA = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RADIANCE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RAINBOW_DASH = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RARITY = new ePocketPonyId();
    /// <summary>
    /// RBW_RETRO_ ids strip to the RETRO_ id, not the plain one. A Value of "RBW_RETRO_SPIKE"
    /// becomes "RETRO_SPIKE", because only the leading prefix is removed.
    /// </summary>
    public static readonly ePocketPonyId RBW_RETRO_APPLEJACK = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_FLUTTERSHY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_PINKIE_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_RAINBOW_DASH = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_RARITY = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_SPIKE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_RETRO_TWILIGHT_SPARKLE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SADDLE_RAGER = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SANDBAR = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SCOOTALOO = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SHINING_ARMOR = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SILVERSTREAM = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SMOLDER = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SPIKE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SPITFIRE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_STARLIGHT_GLIMMER = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SUNBURST = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SUNSET_SHIMMER = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SWEETIE_BELLE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_SWEETIE_DROPS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_TANK = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_THORAX = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_TRIXIE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_TWILIGHT_SPARKLE = new ePocketPonyId();
    /// <summary>
    /// The same holds for RBW_WINTER_: the rainbow form of a WINTER_ id strips to that WINTER_ id.
    /// </summary>
    public static readonly ePocketPonyId RBW_WINTER_APPLE_BLOOM = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_WINTER_MUFFINS = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_WINTER_SCOOTALOO = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_WINTER_SWEETIE_BELLE = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_YONA = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_ZAPP = new ePocketPonyId();
    public static readonly ePocketPonyId RBW_ZECORA = new ePocketPonyId();
    /// <summary>
    /// RETRO_ and WINTER_ ids are classic forms. ALL_CLASSIC tests only for RBW_, so these ids land
    /// there along with the plain ids.
    /// </summary>
    public static readonly ePocketPonyId RETRO_APPLEJACK = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_FLUTTERSHY = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_PINKIE_PIE = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_RAINBOW_DASH = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_RARITY = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_SPIKE = new ePocketPonyId();
    public static readonly ePocketPonyId RETRO_TWILIGHT_SPARKLE = new ePocketPonyId();
    public static readonly ePocketPonyId SADDLE_RAGER = new ePocketPonyId();
    public static readonly ePocketPonyId SANDBAR = new ePocketPonyId();
    public static readonly ePocketPonyId SCOOTALOO = new ePocketPonyId();
    public static readonly ePocketPonyId SHINING_ARMOR = new ePocketPonyId();
    public static readonly ePocketPonyId SILVERSTREAM = new ePocketPonyId();
    public static readonly ePocketPonyId SMOLDER = new ePocketPonyId();
    public static readonly ePocketPonyId SPIKE = new ePocketPonyId();
    public static readonly ePocketPonyId SPITFIRE = new ePocketPonyId();
    public static readonly ePocketPonyId STARLIGHT_GLIMMER = new ePocketPonyId();
    public static readonly ePocketPonyId SUNBURST = new ePocketPonyId();
    public static readonly ePocketPonyId SUNSET_SHIMMER = new ePocketPonyId();
    public static readonly ePocketPonyId SWEETIE_BELLE = new ePocketPonyId();
    public static readonly ePocketPonyId SWEETIE_DROPS = new ePocketPonyId();
    public static readonly ePocketPonyId TANK = new ePocketPonyId();
    public static readonly ePocketPonyId THORAX = new ePocketPonyId();
    public static readonly ePocketPonyId TRIXIE = new ePocketPonyId();
    public static readonly ePocketPonyId TWILIGHT_SPARKLE = new ePocketPonyId();
    public static readonly ePocketPonyId WINTER_APPLE_BLOOM = new ePocketPonyId();
    public static readonly ePocketPonyId WINTER_MUFFINS = new ePocketPonyId();
    public static readonly ePocketPonyId WINTER_SCOOTALOO = new ePocketPonyId();
    public static readonly ePocketPonyId WINTER_SWEETIE_BELLE = new ePocketPonyId();
    public static readonly ePocketPonyId YONA = new ePocketPonyId();
    public static readonly ePocketPonyId ZAPP = new ePocketPonyId();
    /// <summary>
    /// ZECORA closes the list. ALL below repeats the fields in this same order, and the int
    /// conversion is an index into ALL, so adding a pony in the middle of ALL shifts the int of
    /// every pony after it. A pony left out of ALL converts to -1 and is in neither ALL_RAINBOW nor
    /// ALL_CLASSIC.
    /// </summary>
    public static readonly ePocketPonyId ZECORA = new ePocketPonyId();

    /// <summary> Every pony, NONE left out. </summary>
    public static readonly List<ePocketPonyId> ALL = new List<ePocketPonyId>
    {
        ANGEL_BUNNY,
        APPLEJACK,
        APPLE_BLOOM,
        BIG_MC_INTOSH,
        BOULDER,
        CHEERILEE,
        DERPY_HOOVES,
        D_J_PON3,
        FILI_SECOND,
        FLURRY_HEART,
        FLUTTERSHY,
        GABBY,
        GALLUS,
        GILDA,
        GRANNY_SMITH,
        GUMMY,
        HUM_DRUM,
        MASKED_MATTER_HORN,
        MAUD_PIE,
        MISTRESS_MAREVELOUS,
        OCELLUS,
        OPALESCENCE,
        OWLOWISCIOUS,
        PINKIE_PIE,
        PRINCESS_CADENCE,
        PRINCESS_CELESTIA,
        PRINCESS_LUNA,
        RADIANCE,
        RAINBOW_DASH,
        RARITY,
        RBW_ANGEL_BUNNY,
        RBW_APPLEJACK,
        RBW_APPLE_BLOOM,
        RBW_BIG_MC_INTOSH,
        RBW_BOULDER,
        RBW_CHEERILEE,
        RBW_DERPY_HOOVES,
        RBW_D_J_PON3,
        RBW_FILI_SECOND,
        RBW_FLURRY_HEART,
        RBW_FLUTTERSHY,
        RBW_GABBY,
        RBW_GALLUS,
        RBW_GILDA,
        RBW_GRANNY_SMITH,
        RBW_GUMMY,
        RBW_HUM_DRUM,
        RBW_MASKED_MATTER_HORN,
        RBW_MAUD_PIE,
        RBW_MISTRESS_MAREVELOUS,
        RBW_OCELLUS,
        RBW_OPALESCENCE,
        RBW_OWLOWISCIOUS,
        RBW_PINKIE_PIE,
        RBW_PRINCESS_CADENCE,
        RBW_PRINCESS_CELESTIA,
        RBW_PRINCESS_LUNA,
        RBW_RADIANCE,
        RBW_RAINBOW_DASH,
        RBW_RARITY,
        RBW_RETRO_APPLEJACK,
        RBW_RETRO_FLUTTERSHY,
        RBW_RETRO_PINKIE_PIE,
        RBW_RETRO_RAINBOW_DASH,
        RBW_RETRO_RARITY,
        RBW_RETRO_SPIKE,
        RBW_RETRO_TWILIGHT_SPARKLE,
        RBW_SADDLE_RAGER,
        RBW_SANDBAR,
        RBW_SCOOTALOO,
        RBW_SHINING_ARMOR,
        RBW_SILVERSTREAM,
        RBW_SMOLDER,
        RBW_SPIKE,
        RBW_SPITFIRE,
        RBW_STARLIGHT_GLIMMER,
        RBW_SUNBURST,
        RBW_SUNSET_SHIMMER,
        RBW_SWEETIE_BELLE,
        RBW_SWEETIE_DROPS,
        RBW_TANK,
        RBW_THORAX,
        RBW_TRIXIE,
        RBW_TWILIGHT_SPARKLE,
        RBW_WINTER_APPLE_BLOOM,
        RBW_WINTER_MUFFINS,
        RBW_WINTER_SCOOTALOO,
        RBW_WINTER_SWEETIE_BELLE,
        RBW_YONA,
        RBW_ZAPP,
        RBW_ZECORA,
        RETRO_APPLEJACK,
        RETRO_FLUTTERSHY,
        RETRO_PINKIE_PIE,
        RETRO_RAINBOW_DASH,
        RETRO_RARITY,
        RETRO_SPIKE,
        RETRO_TWILIGHT_SPARKLE,
        SADDLE_RAGER,
        SANDBAR,
        SCOOTALOO,
        SHINING_ARMOR,
        SILVERSTREAM,
        SMOLDER,
        SPIKE,
        SPITFIRE,
        STARLIGHT_GLIMMER,
        SUNBURST,
        SUNSET_SHIMMER,
        SWEETIE_BELLE,
        SWEETIE_DROPS,
        TANK,
        THORAX,
        TRIXIE,
        TWILIGHT_SPARKLE,
        WINTER_APPLE_BLOOM,
        WINTER_MUFFINS,
        WINTER_SCOOTALOO,
        WINTER_SWEETIE_BELLE,
        YONA,
        ZAPP,
        ZECORA
    };

    /// <summary>
    /// ALL_RAINBOW and ALL_CLASSIC split ALL by this prefix once, when the type initializes. Every
    /// entry of ALL lands in exactly one of them, both keep ALL's order, and later changes to ALL
    /// do not reach them.
    /// </summary>
    private const string RAINBOW_PREFIX = "RBW_";

    /// <summary> The rainbow forms (RBW_ names). </summary>
    public static readonly List<ePocketPonyId> ALL_RAINBOW = ALL.FindAll(x => x.Value.StartsWith(RAINBOW_PREFIX));

    /// <summary> Every pony that is not a rainbow form. </summary>
    public static readonly List<ePocketPonyId> ALL_CLASSIC = ALL.FindAll(x => !x.Value.StartsWith(RAINBOW_PREFIX));

    /// <summary> The ponies of the dioramas shown (eSaddlebagDiorama.DioramaOrderList), in that order; set by Initialize. </summary>
    public static readonly List<ePocketPonyId> ALL_AVAILABLE = new List<ePocketPonyId>();

    /// <summary> Ponies never offered in an upsell; the game names none. </summary>
    public static readonly List<ePocketPonyId> UpsellExclusionList = new List<ePocketPonyId>();

    /// <summary> A rainbow pony's own tuning of the rainbow shader. </summary>
    public struct sRainbowProperties
    {
        /// <summary>
        /// This is a struct, so an entry read out of RAINBOW_PROPERTIES is a copy. Changing its
        /// fields changes nothing until the copy is stored back under the id.
        /// </summary>
        public float m_RainbowSaturationRatio;
        public float m_ContrastRatio;
    }

    /// <summary> Rainbow ponies tuned apart from the shader's own values; the game names none. </summary>
    public static readonly Dictionary<ePocketPonyId, sRainbowProperties> RAINBOW_PROPERTIES = new Dictionary<ePocketPonyId, sRainbowProperties>();

    /// <summary>
    /// Rebuilds ALL_AVAILABLE from the diorama order, once eSaddlebagDiorama has settled it.
    /// </summary>
    public static void Initialize()
    {
        // Cleared first so that a second call rebuilds the list instead of appending to it. With
        // no dioramas in the order, the list ends empty.
        ALL_AVAILABLE.Clear();
        foreach (eSaddlebagDiorama diorama in eSaddlebagDiorama.DioramaOrderList)
        {
            // Ponies are appended diorama by diorama in DioramaOrderList's order, so a pony in two
            // dioramas appears twice. The cast throws if a content entry is not a List of
            // ePocketPonyId, and AddRange throws on a null entry.
            ALL_AVAILABLE.AddRange((List<ePocketPonyId>)eSaddlebagDiorama.DIORAMA_CONTENT[diorama]);
        }
    }

    /// <summary>
    /// The id of the classic form of a pony (a rainbow form loses its RBW_ prefix).
    /// </summary>
    public static string StrippedPonyId(ePocketPonyId ponyId)
    {
        // Goes through the string conversion below, which reads Value, so a null ponyId throws
        // here.
        string id = ponyId;
        // Only a leading RBW_ is removed, and only once. "RBW_APPLEJACK" gives "APPLEJACK", and a
        // classic id comes back as its own Value.
        return id.StartsWith(RAINBOW_PREFIX) ? id.Substring(RAINBOW_PREFIX.Length) : id;
    }

    /// <summary>
    /// Lets a string stand where an id is expected, so the string that StrippedPonyId returns can
    /// be assigned straight back to an ePocketPonyId.
    /// </summary>
    public static implicit operator ePocketPonyId(string value)
    {
        return CastedImplicitOperator<ePocketPonyId>(value);
    }

    /// <summary>
    /// A pony's index in ALL (-1 for NONE); PocketPonyDataManager.GetPonyData takes it back.
    /// </summary>
    public static implicit operator int(ePocketPonyId ponyId)
    {
        // List.IndexOf compares with Equals and returns the first match. ANGEL_BUNNY gives 0,
        // APPLEJACK gives 1 and ZECORA gives ALL.Count - 1, while NONE, null or any id missing
        // from ALL gives -1. Because this conversion is implicit, an id passed where an int is
        // expected converts silently.
        return ALL.IndexOf(ponyId);
    }

    public static implicit operator string(ePocketPonyId typeSafeEnum)
    {
        // A null argument throws, since Value is read from it directly.
        return typeSafeEnum.Value;
    }
}
