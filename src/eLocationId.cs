using System.Collections.Generic;

/// <summary>
/// The locations of the map.
/// </summary>
public class eLocationId : TypeSafeEnum
{
    public static readonly eLocationId NONE = new eLocationId();
    public static readonly eLocationId HALLWAY_1 = new eLocationId();

    /// <summary> Every location, NONE left out. </summary>
    public static readonly List<eLocationId> ALL = new List<eLocationId>
    {
        HALLWAY_1
    };

    /// <summary> The hubs, whose doors lead to other locations. </summary>
    public static readonly List<eLocationId> HUB_LOCATIONS = new List<eLocationId>
    {
        HALLWAY_1
    };

    /// <summary> The rooms, reached through a hub's door; the code names none. </summary>
    public static readonly List<eLocationId> ROOM_LOCATIONS = new List<eLocationId>();

    /// <summary> The challenge board of each location (its visuals are named after it). </summary>
    public static readonly Dictionary<eLocationId, string> LocationGameboard = new Dictionary<eLocationId, string>
    {
        { HALLWAY_1, "Hallway" }
    };

    public static implicit operator eLocationId(string value)
    {
        return CastedImplicitOperator<eLocationId>(value);
    }

    public static implicit operator string(eLocationId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
