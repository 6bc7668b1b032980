/*
 * Defines the dioramas as a type-safe enum with string conversions, plus process-wide static state
 * on which dioramas are active, in what order, and which are revealed. Refresh builds
 * DioramaOrderList from the config's ActiveDioramaList or the built-in order, drops themed
 * dioramas in an active event that have no unlocked pony, then reloads reveal flags from the save.
 * Compare sorts by position in that list, GetUnrevealedDiorama picks the first unrevealed entry,
 * and SaveDioramaRevealed writes the whole reveal map back. Initialize runs Refresh and hooks it
 * to the configuration manager's ready event.
 */
using TelraTia.JsonUtilities;
using TelraTia.Extensions;
using PocketPonies.ThemedEvent;
using PocketPonies.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class eSaddlebagDiorama : TypeSafeEnum
{
    /// <summary>
    /// Per-diorama key inside the saved reveal table; the whole table is stored as one JSON string
    /// under REVEALED_DIORAMAS_SAVE_KEY.
    /// </summary>
    private const string REVEALED_DIORAMA_SAVE_FORMAT = "DIORAMA_REVEAL_{0}";

    private const string REVEALED_DIORAMAS_SAVE_KEY = "REVEALED_DIORAMAS";

    public static readonly eSaddlebagDiorama CUTIE_MARK_CRUSADERS = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama MANE_SIX = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama ROYALTY_COLLECTION = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama POWER_PONIES = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama TOO_COOL_FOR_SCHOOL = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama RESIDENTS_OF_PONYVILLE = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama MAGIC_MAKERS = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama NEW_STUDENTS = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama FRIENDS_OF_THE_EMPIRE = new eSaddlebagDiorama();
    public static readonly eSaddlebagDiorama WINTER_COLLECTION = new eSaddlebagDiorama();
	public static readonly eSaddlebagDiorama PETS = new eSaddlebagDiorama();
	public static readonly eSaddlebagDiorama RETRO_PONIES = new eSaddlebagDiorama();
    /// <summary>
    /// Sentinel for no diorama: absent from the reveal map and order lists, returned by
    /// GetUnrevealedDiorama when nothing is pending, and passed by Refresh() so that no diorama is
    /// exempt.
    /// </summary>
    public static readonly eSaddlebagDiorama NONE = new eSaddlebagDiorama();

    /// <summary>
    /// Only dioramas in this set can be removed by Refresh; it starts empty.
    /// </summary>
    public static readonly HashSet<eSaddlebagDiorama> THEMED_DIORAMAS = new HashSet<eSaddlebagDiorama>();

    /// <summary>
    /// Default reveal flags, overwritten for each active diorama by LoadRevealedDioramas when a
    /// save exists. PETS and RETRO_PONIES start unrevealed, so on a fresh save they are what
    /// GetUnrevealedDiorama can return.
    /// </summary>
    private static Dictionary<eSaddlebagDiorama, bool> m_RevealedDioramaMap = new Dictionary<eSaddlebagDiorama, bool> {
        {CUTIE_MARK_CRUSADERS, true},
        {MANE_SIX, true},
        {ROYALTY_COLLECTION, true},
        {POWER_PONIES, true},
        {TOO_COOL_FOR_SCHOOL, true},
        {RESIDENTS_OF_PONYVILLE, true},
        {MAGIC_MAKERS, true},
        {NEW_STUDENTS, true},
        {WINTER_COLLECTION, true},
        {FRIENDS_OF_THE_EMPIRE, true },
        { PETS, false },
		{ RETRO_PONIES, false }
    };

    /// <summary>
    /// Built-in order, used when the config gives no usable names.
    /// </summary>
    public static readonly List<string> DIORAMA_ORDER_LIST = new List<string>() {
        FRIENDS_OF_THE_EMPIRE,
        MAGIC_MAKERS,
        CUTIE_MARK_CRUSADERS,
        TOO_COOL_FOR_SCHOOL,
        RESIDENTS_OF_PONYVILLE,
        WINTER_COLLECTION,
        MANE_SIX,
        ROYALTY_COLLECTION,
        NEW_STUDENTS,
        POWER_PONIES,
        PETS,
		RETRO_PONIES
    };

    /// <summary>
    /// The active order that Refresh rebuilds; Compare, GetUnrevealedDiorama and
    /// LoadRevealedDioramas read it, so they reflect the last Refresh.
    /// </summary>
    public static List<string> DioramaOrderList = new List<string>();

    /// <summary>
    /// Pony ids per diorama; Refresh keeps a candidate diorama if any listed pony is unlocked. A
    /// diorama reaching that check needs an entry here, since a missing one casts to null and
    /// content.Count then throws.
    /// </summary>
    public static readonly Hashtable DIORAMA_CONTENT = new Hashtable() {
        { MANE_SIX, new List<ePocketPonyId>() {
            ePocketPonyId.FLUTTERSHY,
            ePocketPonyId.PINKIE_PIE,
            ePocketPonyId.APPLEJACK,
            ePocketPonyId.TWILIGHT_SPARKLE,
            ePocketPonyId.RAINBOW_DASH,
            ePocketPonyId.RARITY,
            ePocketPonyId.RBW_FLUTTERSHY,
            ePocketPonyId.RBW_PINKIE_PIE,
            ePocketPonyId.RBW_APPLEJACK,
            ePocketPonyId.RBW_TWILIGHT_SPARKLE,
            ePocketPonyId.RBW_RAINBOW_DASH,
            ePocketPonyId.RBW_RARITY}
            },
        { CUTIE_MARK_CRUSADERS, new List<ePocketPonyId>() {
            ePocketPonyId.SCOOTALOO,
            ePocketPonyId.SWEETIE_BELLE,
            ePocketPonyId.APPLE_BLOOM,
            ePocketPonyId.GABBY,
            ePocketPonyId.RBW_SCOOTALOO,
            ePocketPonyId.RBW_SWEETIE_BELLE,
            ePocketPonyId.RBW_APPLE_BLOOM,
            ePocketPonyId.RBW_GABBY} 
            },
        { ROYALTY_COLLECTION, new List<ePocketPonyId>() {
            ePocketPonyId.PRINCESS_CELESTIA,
            ePocketPonyId.PRINCESS_LUNA,
            ePocketPonyId.PRINCESS_CADENCE,
            ePocketPonyId.SHINING_ARMOR,
            ePocketPonyId.RBW_PRINCESS_CELESTIA,
            ePocketPonyId.RBW_PRINCESS_LUNA,
            ePocketPonyId.RBW_PRINCESS_CADENCE,
            ePocketPonyId.RBW_SHINING_ARMOR} 
            },
        { TOO_COOL_FOR_SCHOOL, new List<ePocketPonyId>() {
            ePocketPonyId.GILDA,
            ePocketPonyId.SPITFIRE,
            ePocketPonyId.D_J_PON3,
            ePocketPonyId.MAUD_PIE,
            ePocketPonyId.RBW_SPITFIRE,
            ePocketPonyId.RBW_D_J_PON3,
            ePocketPonyId.RBW_GILDA,
            ePocketPonyId.RBW_MAUD_PIE} 
            },
        { RESIDENTS_OF_PONYVILLE , new List<ePocketPonyId>() { 
            ePocketPonyId.DERPY_HOOVES,
            ePocketPonyId.CHEERILEE,
            ePocketPonyId.SWEETIE_DROPS,
            ePocketPonyId.GRANNY_SMITH,
            ePocketPonyId.BIG_MC_INTOSH,
            ePocketPonyId.RBW_DERPY_HOOVES,
            ePocketPonyId.RBW_CHEERILEE,
            ePocketPonyId.RBW_SWEETIE_DROPS,
            ePocketPonyId.RBW_GRANNY_SMITH,
            ePocketPonyId.RBW_BIG_MC_INTOSH} 
            },
        { MAGIC_MAKERS, new List<ePocketPonyId>() { 
            ePocketPonyId.SPIKE,
            ePocketPonyId.STARLIGHT_GLIMMER,
            ePocketPonyId.ZECORA,
            ePocketPonyId.SUNSET_SHIMMER,
            ePocketPonyId.RBW_SPIKE,
            ePocketPonyId.RBW_STARLIGHT_GLIMMER,
            ePocketPonyId.RBW_ZECORA,
            ePocketPonyId.RBW_SUNSET_SHIMMER} 
            },
        { POWER_PONIES, new List<ePocketPonyId>() {
            ePocketPonyId.FILI_SECOND,
            ePocketPonyId.MASKED_MATTER_HORN,
            ePocketPonyId.ZAPP,
            ePocketPonyId.RADIANCE,
            ePocketPonyId.HUM_DRUM,
            ePocketPonyId.MISTRESS_MAREVELOUS,
            ePocketPonyId.SADDLE_RAGER,
            ePocketPonyId.RBW_FILI_SECOND,
            ePocketPonyId.RBW_MASKED_MATTER_HORN,
            ePocketPonyId.RBW_ZAPP,
            ePocketPonyId.RBW_RADIANCE,
            ePocketPonyId.RBW_HUM_DRUM,
            ePocketPonyId.RBW_MISTRESS_MAREVELOUS,
            ePocketPonyId.RBW_SADDLE_RAGER} 
            },
        { NEW_STUDENTS, new List<ePocketPonyId>() {
            ePocketPonyId.OCELLUS,
            ePocketPonyId.SANDBAR,
            ePocketPonyId.SMOLDER,
            ePocketPonyId.SILVERSTREAM,
            ePocketPonyId.YONA,
            ePocketPonyId.GALLUS,
            ePocketPonyId.RBW_OCELLUS,
            ePocketPonyId.RBW_SANDBAR,
            ePocketPonyId.RBW_SMOLDER,
            ePocketPonyId.RBW_SILVERSTREAM,
            ePocketPonyId.RBW_YONA,
            ePocketPonyId.RBW_GALLUS} 
            },
        { WINTER_COLLECTION, new List<ePocketPonyId>() { 
            ePocketPonyId.WINTER_SCOOTALOO,
            ePocketPonyId.WINTER_SWEETIE_BELLE,
            ePocketPonyId.WINTER_APPLE_BLOOM,
            ePocketPonyId.WINTER_MUFFINS,
            ePocketPonyId.RBW_WINTER_SCOOTALOO,
            ePocketPonyId.RBW_WINTER_SWEETIE_BELLE,
            ePocketPonyId.RBW_WINTER_APPLE_BLOOM,
            ePocketPonyId.RBW_WINTER_MUFFINS} 
            },
        { FRIENDS_OF_THE_EMPIRE , new List<ePocketPonyId>() {
            ePocketPonyId.TRIXIE,
            ePocketPonyId.THORAX,
            ePocketPonyId.SUNBURST,
            ePocketPonyId.FLURRY_HEART,
            ePocketPonyId.RBW_TRIXIE,
            ePocketPonyId.RBW_THORAX,
            ePocketPonyId.RBW_SUNBURST,
            ePocketPonyId.RBW_FLURRY_HEART} 
            },
        { PETS, new List<ePocketPonyId>() {
            ePocketPonyId.ANGEL_BUNNY,
            ePocketPonyId.OPALESCENCE,
            ePocketPonyId.BOULDER,
            ePocketPonyId.GUMMY,
            ePocketPonyId.TANK,
            ePocketPonyId.OWLOWISCIOUS,
            ePocketPonyId.RBW_ANGEL_BUNNY,
            ePocketPonyId.RBW_OPALESCENCE,
            ePocketPonyId.RBW_BOULDER,
            ePocketPonyId.RBW_GUMMY,
            ePocketPonyId.RBW_TANK,
            ePocketPonyId.RBW_OWLOWISCIOUS} 
            },
        { RETRO_PONIES, new List<ePocketPonyId>() {
            ePocketPonyId.RETRO_APPLEJACK,
            ePocketPonyId.RETRO_FLUTTERSHY,
            ePocketPonyId.RETRO_PINKIE_PIE,
            ePocketPonyId.RETRO_RAINBOW_DASH,
            ePocketPonyId.RETRO_RARITY,
            ePocketPonyId.RETRO_SPIKE,
            ePocketPonyId.RETRO_TWILIGHT_SPARKLE,
            ePocketPonyId.RBW_RETRO_APPLEJACK,
            ePocketPonyId.RBW_RETRO_FLUTTERSHY,
            ePocketPonyId.RBW_RETRO_PINKIE_PIE,
            ePocketPonyId.RBW_RETRO_RAINBOW_DASH,
            ePocketPonyId.RBW_RETRO_RARITY,
            ePocketPonyId.RBW_RETRO_SPIKE,
            ePocketPonyId.RBW_RETRO_TWILIGHT_SPARKLE} 
			}
    };

    /// <summary>
    /// Refreshes now, then subscribes Refresh to the configuration-ready event; each Refresh
    /// removes one such subscription, so after the next Refresh the event no longer calls it.
    /// </summary>
    public static void Initialize() {
        Refresh();
        ConfigurationManager.m_OnConfigManagerInitialized += Refresh;
    }

    public static void Refresh()
    {
        Refresh(NONE);
    }

    /// <summary>
    /// Passing a diorama keeps it in the list even if none of its ponies is unlocked yet.
    /// </summary>
    public static void Refresh(eSaddlebagDiorama unlockedDiorama)
    {
        // Cleared first because the fallback below depends on the list being empty when the config
        // yields no usable names.
        DioramaOrderList.Clear();

        ConfigurationManager.m_OnConfigManagerInitialized -= Refresh;

        // Each config entry goes through the string conversion; entries that throw are logged and
        // skipped, and the config list replaces the order only if at least one converted.
        ArrayList dioramaArray = ConfigurationManager.Instance.GetValue<ArrayList>("ActiveDioramaList", null);
        if (dioramaArray != null && dioramaArray.Count > 0)
        {
            List<string> dioramaList = new List<string>();
            eSaddlebagDiorama diorama;
            foreach (object element in dioramaArray)
            {
                try
                {
                    diorama = (eSaddlebagDiorama)element.ToString();
                    dioramaList.Add(diorama);
                }
                catch
                {
                    Debug.LogError("Invalid diorama name " + element.ToString());
                }
            }
            if (dioramaList.Count > 0)
            {
                DioramaOrderList = dioramaList;
            }
        }

        if (DioramaOrderList.Count == 0)
        {
            // A copy, so the removals below leave DIORAMA_ORDER_LIST intact.
            DioramaOrderList = new List<string>(DIORAMA_ORDER_LIST);
        }
        
        bool hasContent = false;
        List<ePocketPonyId> content;
        for (int i = 0; i < DioramaOrderList.Count; i++)
        {
            // Dropped only if themed, not the exempt diorama, part of an active themed event, and
            // with no unlocked pony.
            if (THEMED_DIORAMAS.Contains((eSaddlebagDiorama)DioramaOrderList[i]) && (string)unlockedDiorama != DioramaOrderList[i] && ThemedEventManager.IsDioramaInActiveEvent((eSaddlebagDiorama)DioramaOrderList[i]))
            {
                hasContent = false;
                content = (List<ePocketPonyId>)DIORAMA_CONTENT[(eSaddlebagDiorama)DioramaOrderList[i]];
                for (int j = 0; j < content.Count; j++)
                {
                    if (StoreUtilities.IsPonyUnlocked(content[j]))
                    {
                        hasContent = true;
                        break;
                    }
                }
                if (!hasContent)
                {
                    DioramaOrderList.RemoveAt(i);
                    // Steps back so the entry that shifted into index i is checked next. Example:
                    // removing B from [A, B, C] at i = 1 sets i to 0, and the loop increment then
                    // examines C at index 1.
                    i--;
                }
            }
        }

        ePocketPonyId.Initialize();

        // Flags load for the final list; map entries of removed dioramas are left as they were.
        LoadRevealedDioramas();
    }

    /// <summary>
    /// Updates only dioramas already in the map, yet always rewrites the whole map to the save.
    /// </summary>
    public static void SaveDioramaRevealed(eSaddlebagDiorama diorama, bool isRevealed = true)
    {
        if (m_RevealedDioramaMap.ContainsKey(diorama))
        {
            m_RevealedDioramaMap[diorama] = isRevealed;
        }
        SaveRevealedDioramas();
    }

    /// <summary>
    /// Scans in active order and returns the first with a false flag, or NONE. Each listed diorama
    /// needs a map entry, since the Dictionary indexer throws KeyNotFoundException for a missing
    /// key.
    /// </summary>
    public static eSaddlebagDiorama GetUnrevealedDiorama()
    {
        eSaddlebagDiorama nextUnrevealedDiorama = NONE;
        foreach (eSaddlebagDiorama diorama in DioramaOrderList)
        {
            if (!m_RevealedDioramaMap[diorama])
            {
                nextUnrevealedDiorama = diorama;
                break;
            }
        }
        return nextUnrevealedDiorama;
    }

    /// <summary>
    /// Orders by index in DioramaOrderList, putting null after any diorama and unlisted dioramas
    /// after listed ones.
    /// </summary>
    public static int Compare(eSaddlebagDiorama x, eSaddlebagDiorama y)
    {
        int compareResult = 0;

        if (x != null && y != null)
        {
            int xIndex = DioramaOrderList.IndexOf(x);
            int yIndex = DioramaOrderList.IndexOf(y);

            if (xIndex < 0 || yIndex < 0)
            {
                // Index -1 marks an unlisted diorama, and Min(index, 0) turns any listed index
                // into 0. x unlisted, y at 3: 0 - (-1) = 1, so x goes after y; x at 3, y unlisted:
                // -1 - 0 = -1; both unlisted: 0.
                compareResult = Mathf.Min(yIndex, 0) - Mathf.Min(xIndex, 0);
            }
            else if (xIndex < yIndex)
            {
                compareResult = -1;
            }
            else if (yIndex < xIndex)
            {
                compareResult = 1;
            }
        }
        else if (x != null && y == null)
        {
            compareResult = -1;
        }
        else if(x == null && y != null)
        {
            compareResult = 1;
        }

        return compareResult;
    }

    /// <summary>
    /// Serializes every map entry, active or not, as a DIORAMA_REVEAL_ key with its bool, into one
    /// JSON string.
    /// </summary>
    private static void SaveRevealedDioramas()
    {
        Hashtable dioramaTable = new Hashtable();
        foreach (KeyValuePair<eSaddlebagDiorama, bool> keyValue in m_RevealedDioramaMap)
        {
            dioramaTable.Add(string.Format(REVEALED_DIORAMA_SAVE_FORMAT, keyValue.Key), keyValue.Value);
        }
        SaveManager.Instance.Save(REVEALED_DIORAMAS_SAVE_KEY, dioramaTable.toJson(false));
    }

    private static void LoadRevealedDioramas()
    {
        // With no save, the defaults in the map stay untouched.
        string dioramaJsonString = SaveManager.Instance.Load(REVEALED_DIORAMAS_SAVE_KEY, string.Empty);
        if (!string.IsNullOrEmpty(dioramaJsonString))
        {
            Hashtable dioramaTable = dioramaJsonString.hashtableFromJson();

            // Only dioramas in the current order are read; the indexer setter adds an entry for a
            // name not yet in the map.
            foreach (string dioramaName in DioramaOrderList)
            {
                // Seeded with true, which remains the value if the lookup does not overwrite it.
                bool isRevealed = true;

                dioramaTable.TryGetValue(string.Format(REVEALED_DIORAMA_SAVE_FORMAT, dioramaName), ref isRevealed);

                m_RevealedDioramaMap[dioramaName] = isRevealed;
            }
        }
    }

    /// <summary>
    /// Refresh wraps this conversion in try/catch and logs elements for which it throws.
    /// </summary>
    public static implicit operator eSaddlebagDiorama(string value)
    {
        return CastedImplicitOperator<eSaddlebagDiorama>(value);
    }

    /// <summary>
    /// Yields the Value string that DioramaOrderList stores and Compare looks up.
    /// </summary>
    public static implicit operator string(eSaddlebagDiorama typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
