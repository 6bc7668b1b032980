using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boost kinds a pony can be given before a challenge; NONE is an empty boost slot.
/// </summary>
public class eBoostType : TypeSafeEnum
{
    public static readonly eBoostType HP = new eBoostType();
    public static readonly eBoostType POWER = new eBoostType();
    public static readonly eBoostType PROJECTILE = new eBoostType();
    public static readonly eBoostType NONE = new eBoostType();

    /// <summary>
    /// Colour of a boost's counter text and particles; NONE has no entry.
    /// </summary>
    public static readonly Dictionary<eBoostType, Color32> BOOST_TEXT_COLOURS = new Dictionary<eBoostType, Color32>()
    {
        { HP, new Color32(255, 92, 120, 255) },
        { POWER, new Color32(255, 170, 40, 255) },
        { PROJECTILE, new Color32(90, 190, 255, 255) }
    };

    /// <summary>
    /// Spotlight colour on a pony slot with the boost equipped; NONE has no entry.
    /// </summary>
    public static readonly Dictionary<eBoostType, Color32> BOOST_LIGHT_COLOURS = new Dictionary<eBoostType, Color32>()
    {
        { HP, new Color32(255, 190, 200, 255) },
        { POWER, new Color32(255, 225, 160, 255) },
        { PROJECTILE, new Color32(190, 230, 255, 255) }
    };

    public static implicit operator eBoostType(string value)
    {
        return CastedImplicitOperator<eBoostType>(value);
    }

    public static implicit operator string(eBoostType typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
