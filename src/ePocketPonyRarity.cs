using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pony rarities; each is named like the eMysteryBoxType of the box it comes from, and shown (its text
/// colours and colour ramp) as that box is. They order as ALL lists them, NONE first.
/// </summary>
public class ePocketPonyRarity : TypeSafeEnum, IComparable<ePocketPonyRarity>
{
    public static readonly ePocketPonyRarity NONE = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity COMMON = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity RARE = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity ULTRA_RARE = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity LEGENDARY = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity RAINBOW = new ePocketPonyRarity();
    public static readonly ePocketPonyRarity WINTER = new ePocketPonyRarity();

    /// <summary> The standing rarities, commonest first. </summary>
    public static readonly List<ePocketPonyRarity> PRIORITY_ORDER = new List<ePocketPonyRarity>
    {
        COMMON,
        RARE,
        ULTRA_RARE,
        LEGENDARY,
        RAINBOW
    };

    /// <summary> Rarities of themed events. </summary>
    public static readonly List<ePocketPonyRarity> THEMED_RARITIES = new List<ePocketPonyRarity>
    {
        WINTER
    };

    /// <summary> Every rarity, NONE left out. </summary>
    public static readonly List<ePocketPonyRarity> ALL = new List<ePocketPonyRarity>
    {
        COMMON,
        RARE,
        ULTRA_RARE,
        LEGENDARY,
        RAINBOW,
        WINTER
    };

    /// <summary> The colours of a rarity's text (main, shadow, outline): its box's. </summary>
    public static readonly Dictionary<ePocketPonyRarity, Color32[]> TextColors = ALL.FindAll(rarity => eMysteryBoxType.BOX_TEXT_COLOURS.ContainsKey((eMysteryBoxType)(string)rarity))
        .ToDictionary(rarity => rarity, rarity => eMysteryBoxType.BOX_TEXT_COLOURS[(eMysteryBoxType)(string)rarity]);

    /// <summary>
    /// Sets the sprite's colour ramp (its green channel) to the rarity's band, its box's.
    /// </summary>
    public static void SetMultiRampColor(ePocketPonyRarity rarity, AlriLix sprite)
    {
        eMysteryBoxType.SetMultiRampColor((eMysteryBoxType)(string)rarity, sprite);
    }

    public int CompareTo(ePocketPonyRarity other)
    {
        return ALL.IndexOf(this).CompareTo(ALL.IndexOf(other));
    }

    /// <summary>
    /// The standing rarity a pony levels and is capped as: a themed rarity has no rows of its own in
    /// the levelling table and counts as RARE; the others stand for themselves.
    /// </summary>
    public static ePocketPonyRarity GetRarityEquivalency(ePocketPonyRarity rarity)
    {
        return THEMED_RARITIES.Contains(rarity) ? RARE : rarity;
    }

    public static implicit operator ePocketPonyRarity(string value)
    {
        return CastedImplicitOperator<ePocketPonyRarity>(value);
    }

    public static implicit operator string(ePocketPonyRarity typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
