using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// These are element identifiers for puzzle tiles, with priority order, text colours and
/// colour-ramp lookups.
/// </summary>
[Serializable]
public class eElementId : TypeSafeEnum
{
    //Used for puzzle tile ids, so we prefix all with "e"
    public static readonly eElementId NONE = new eElementId();

    public static readonly eElementId NEUTRAL = new eElementId();
    public static readonly eElementId RANDOM = new eElementId();
    public static readonly eElementId RANDOM_EQUIPPED = new eElementId();
    public static readonly eElementId LEFT_SLOT = new eElementId();
    public static readonly eElementId MIDDLE_SLOT = new eElementId();
    public static readonly eElementId RIGHT_SLOT = new eElementId();

    public static readonly eElementId BOMB = new eElementId();
    public static readonly eElementId CURSE = new eElementId();

    public static readonly eElementId PROTECT = new eElementId();
    public static readonly eElementId POWER = new eElementId();
    public static readonly eElementId HOLD = new eElementId();
    public static readonly eElementId PUSH = new eElementId();
    public static readonly eElementId HEAL = new eElementId();
    public static readonly eElementId POISON = new eElementId();

    /// <summary> Static/predefined elements are higher priority than custom speller elements, sorted by effect usefulness. </summary>
    public static readonly List<eElementId> PRIORITY_ORDER = new List<eElementId>
    {
        PROTECT,
        POWER,
        HOLD,
        HEAL,
        PUSH,
        POISON
    };

    //Predefined colour lookup tables...
    public static readonly Dictionary<eElementId, Color32> TEXT_COLOURS = new Dictionary<eElementId, Color32>
    {
        {PROTECT, new Color32(0x98, 0x62, 0xC9, 0xff)},
        {POWER,   new Color32(0xC8, 0x2A, 0x2A, 0xff)},
        {HOLD,    new Color32(0xE3, 0x88, 0x1F, 0xff)},
        {PUSH,    new Color32(0x2D, 0xC8, 0xD1, 0xff)},
        {HEAL,    new Color32(0xD6, 0x58, 0x96, 0xff)},
        {POISON,  new Color32(0x45, 0xA8, 0x21, 0xff)},
        {NEUTRAL, new Color32(0x00, 0x46, 0x69, 0xff)},
        {BOMB,    new Color32(0xCC, 0x2E, 0x2E, 0xff)},
        {CURSE,   new Color32(0x00, 0x5F, 0xBC, 0xff)}
    };

    public static readonly Dictionary<eElementId, Color32> TEXT_OUTLINE_COLORS = new Dictionary<eElementId, Color32>
    {
        {PROTECT, new Color32(0x66, 0x34, 0x95, 0xff)},
        {POWER,   new Color32(0x93, 0x0F, 0x0F, 0xff)},
        {HOLD,    new Color32(0xA2, 0x58, 0x00, 0xff)},
        {PUSH,    new Color32(0x3D, 0xBB, 0xC3, 0xff)},
        {HEAL,    new Color32(0xC3, 0x3B, 0x7E, 0xff)},
        {POISON,  new Color32(0x4C, 0xAC, 0x2A, 0xff)},
        {NONE,    new Color32(0x00, 0x46, 0x69, 0xff)}
    };

    public static readonly Dictionary<eElementId, Color32[]> TEXT_SHADOW_COLORS = new Dictionary<eElementId, Color32[]>
    {
        {PROTECT, new Color32[] {new Color32(0x59, 0x2D, 0x88, 0xff)}},
        {POWER,   new Color32[] {new Color32(0x89, 0x0D, 0x0D, 0xff)}},
        {HOLD,    new Color32[] {new Color32(0x9F, 0x55, 0x00, 0xff)}},
        {PUSH,    new Color32[] {new Color32(0x01, 0x85, 0x8D, 0xff)}},
        {HEAL,    new Color32[] {new Color32(0x94, 0x10, 0x4F, 0xff)}},
        {POISON,  new Color32[] {new Color32(0x1B, 0x65, 0x00, 0xff)}},
        {NONE,    new Color32[] {new Color32(0x00, 0x46, 0x69, 0xff)}}
    };

    public static implicit operator eElementId(string value)
    {
        return TypeSafeEnum.CastedImplicitOperator<eElementId>(value);
    }

    public static implicit operator string(eElementId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }

    //Used for sorting docile and gluttonous teams by "usefulness".
    public static int Compare(eElementId x, eElementId y)
    {
        //If both are predefined then lowest value in list is highest priority.
        if (x != null && y != null)
        {
            int xPriority = PRIORITY_ORDER.IndexOf(x);
            int yPriority = PRIORITY_ORDER.IndexOf(y);

            if (xPriority < 0 || yPriority < 0) //If either is a custom element, then use custom element sorting (least to most usefulness).
                return Mathf.Min(yPriority, 0) - Mathf.Min(xPriority, 0);

            if (xPriority < yPriority)
                return -1;
            if (yPriority < xPriority)
                return 1;

            return 0; //Exact same item id.
        }

        //  Swapped direction as user expected gluttonous to be sorted
        //  at index 0 to match selfish behaviour...
        if (x != null && y == null) // C & A
            return -1; //Reverse this for docile teams so mimic sorting is right way (Less useful at ends of team bar.)
        if (x == null && y != null) //   A & C
            return 1; //Reverse this for docile teams so mimic sorting is right way (Less useful at ends of team bar.)

        return 0;
    }

    public static eElementId GetRandom()
    {
        // Only the six predefined effect elements can be picked, never the slot or special ids.
        return PRIORITY_ORDER[UnityEngine.Random.Range(0, PRIORITY_ORDER.Count)];
    }

    /// <summary>
    /// This order sets each element's position on the colour ramp. Reordering it changes which
    /// colour every sprite shows.
    /// </summary>
    private static readonly List<eElementId> COLOR_RAMP_ELEMENT_ORDER = new List<eElementId>
    {
        PROTECT,    //Purple  - Magenta
        PUSH,       //Cyan    - Cyan
        POISON,     //Lime    - Lime
        HOLD,       //Orange  - Yellow
        POWER,      //Red     - Red
        HEAL,       //Pink    - Magenta
        NEUTRAL,    //Blue    - Blue
        NONE        //Navy    - Navy
    };

    /// <summary>
    /// Half of one slot's width, which is 1/16 with eight entries, so the lookup lands in the
    /// middle of a slot.
    /// </summary>
    private static readonly float COLOR_RAMP_CENTRE_OFFSET = 1.0f / COLOR_RAMP_ELEMENT_ORDER.Count / 2.0f;

    /// <summary> Set sprite colour with specified element written to the color.g component. </summary>
    public static void SetMultiRampColor(List<AlriLix> sprites)
    {
        SetMultiRampColor(eElementId.NONE, sprites);
    }
    /// <summary>
    /// Only the green channel of each sprite is overwritten. Red, blue and alpha are kept.
    /// </summary>
    public static void SetMultiRampColor(eElementId elementId, List<AlriLix> sprites)
    {
        Color ramp = Color.white;
        SetMultiRampColor(elementId, ref ramp);

        Color color = Color.white;
        for (int i = 0; i < sprites.Count; i++)
        {
            color = sprites[i].color;
            color.g = ramp.g;
            sprites[i].color = color;
        }
    }

    public static void SetMultiRampColor(AlriLix sprite)
    {
        SetMultiRampColor(eElementId.NONE, sprite);
    }
    public static void SetMultiRampColor(eElementId elementId, AlriLix sprite)
    {
        Color spriteColor = sprite.color;
        SetMultiRampColor(elementId, ref spriteColor);
        sprite.color = spriteColor;
    }

    public static void SetMultiRampColor(ref Color colorBase)
    {
        SetMultiRampColor(eElementId.NONE, ref colorBase);
    }
    public static void SetMultiRampColor(eElementId elementId, ref Color colorBase)
    {
        // The lookup compares references, so an id created from a string only matches if the cast
        // returns the same static instance.
        int elementOrderId = COLOR_RAMP_ELEMENT_ORDER.FindIndex(x => (object)x == (object)elementId);

        if (elementOrderId < 0)
        {
            Debug.LogWarning("ElementId " + elementId + " is missing from ELEMENT_ORDER list.");
            colorBase.g = COLOR_RAMP_CENTRE_OFFSET; //Use centre of colour ramp...
            return;
        }

        // Slots run from top to bottom. For example, PROTECT at index 0 gives 1 - (0 + 1/16) =
        // 0.9375.
        colorBase.g = 1.0f - Mathf.Clamp01((float) elementOrderId / COLOR_RAMP_ELEMENT_ORDER.Count + COLOR_RAMP_CENTRE_OFFSET);
    }
}
