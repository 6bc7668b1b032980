/*
 * Type-safe enum of mystery box rarities, with tables of per-box text colours and effect suffixes,
 * and helpers that store a box's position in a colour ramp in a colour's green channel. All three
 * SetMultiRampColor overloads end up in the ref Color version. That version maps the box's index
 * in COLOR_RAMP_RARITY_ORDER to the centre of an equal slot, reversed so that earlier rarities get
 * higher values. Strings convert to and from instances through the implicit operators.
 */
using System.Collections.Generic;
using UnityEngine;

public class eMysteryBoxType : TypeSafeEnum
{
    public const string RAINBOW_SHADER_PROPERTY_SATURATION = "_RainbowSaturationRatio";
    public const string RAINBOW_SHADER_PROPERTY_CONTRAST = "_ContrastRatio";

    public static readonly eMysteryBoxType NONE = new eMysteryBoxType();
    public static readonly eMysteryBoxType COMMON = new eMysteryBoxType();
    public static readonly eMysteryBoxType RARE = new eMysteryBoxType();
    public static readonly eMysteryBoxType ULTRA_RARE = new eMysteryBoxType();
    public static readonly eMysteryBoxType LEGENDARY = new eMysteryBoxType();
    public static readonly eMysteryBoxType RAINBOW = new eMysteryBoxType();
    public static readonly eMysteryBoxType WINTER = new eMysteryBoxType();

    /// <summary>
    /// Three colours per box. WINTER repeats RARE's colours, and LEGENDARY and RAINBOW share the
    /// same three, so NONE has no entry.
    /// </summary>
    public static readonly Dictionary<eMysteryBoxType, Color32[]> BOX_TEXT_COLOURS = new Dictionary<eMysteryBoxType, Color32[]>()
    {
        { COMMON, new Color32[] { new Color32(142, 212, 220, 255), new Color32(32, 35, 82, 255), new Color32(255, 255, 255, 255) } },
        { RARE, new Color32[] { new Color32(87, 157, 201, 255), new Color32(32, 35, 82, 255), new Color32(255, 255, 255, 255) } },
        { ULTRA_RARE, new Color32[] { new Color32(173, 142, 0, 255), new Color32(255, 250, 165, 255), new Color32(65, 50, 95, 255) } },
        { LEGENDARY, new Color32[] { new Color32(255, 255, 255, 255), new Color32(255, 250, 165, 255), new Color32(65, 50, 95, 255) } },
        { RAINBOW, new Color32[] { new Color32(255, 255, 255, 255), new Color32(255, 250, 165, 255), new Color32(65, 50, 95, 255) } },
        { WINTER, new Color32[] { new Color32(87, 157, 201, 255), new Color32(32, 35, 82, 255), new Color32(255, 255, 255, 255) } }
    };

    /// <summary>
    /// NONE is left out of this list.
    /// </summary>
    public static readonly List<eMysteryBoxType> ALL = new List<eMysteryBoxType>() { COMMON, RARE, ULTRA_RARE, LEGENDARY, RAINBOW, WINTER };

    /// <summary>
    /// Only RAINBOW has a suffix; other boxes have no key here.
    /// </summary>
    public static readonly Dictionary<eMysteryBoxType, string> BOX_EFFECT_SUFFIXES = new Dictionary<eMysteryBoxType, string>()
    {
        { RAINBOW, "_RBW" }
    };

    private static readonly List<eMysteryBoxType> COLOR_RAMP_RARITY_ORDER = new List<eMysteryBoxType>() { COMMON, RARE, ULTRA_RARE, LEGENDARY, NONE };
    /// <summary>
    /// Half of one slot's width: with five entries in the order list, this is 0.1.
    /// </summary>
    private static readonly float COLOR_RAMP_CENTRE_OFFSET = (1f / COLOR_RAMP_RARITY_ORDER.Count) / 2f;

    public static implicit operator eMysteryBoxType(string value)
    {
        return CastedImplicitOperator<eMysteryBoxType>(value);
    }

    public static implicit operator string(eMysteryBoxType typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }

    public static void SetMultiRampColor(eMysteryBoxType boxType, List<AlriLix> sprites)
    {
        Color baseColor = Color.white;
        SetMultiRampColor(boxType, ref baseColor);
        Color col = Color.white;
        // Only green is copied onto each item; its other channels and alpha keep their current
        // values.
        for (int i = 0; i < sprites.Count; i++)
        {
            col = sprites[i].color;
            col.g = baseColor.g;
            sprites[i].color = col;
        }
    }

    public static void SetMultiRampColor(eMysteryBoxType boxType, AlriLix sprite)
    {
        // Starts from the sprite's own colour, so only green changes.
        Color baseColor = sprite.color;
        SetMultiRampColor(boxType, ref baseColor);
        sprite.color = baseColor;
    }

    public static void SetMultiRampColor(eMysteryBoxType boxType, ref Color colorBase)
    {
        int index = COLOR_RAMP_RARITY_ORDER.FindIndex(x => x == boxType);
        // Boxes missing from the order list, such as RAINBOW and WINTER, log a warning and get the
        // bare centre offset as green.
        if (index < 0)
        {
            Debug.LogWarning("Rarity " + (string)boxType + " is missing from RARITY_ORDER list.");
            colorBase.g = COLOR_RAMP_CENTRE_OFFSET;
        }
        else
        {
            // RARE is index 1, so g = 1 - (1/5 + 0.1) = 0.7; COMMON gives 0.9 and NONE gives 0.1.
            colorBase.g = 1f - Mathf.Clamp01(((float)index / (float)COLOR_RAMP_RARITY_ORDER.Count) + COLOR_RAMP_CENTRE_OFFSET);
        }
    }
}
