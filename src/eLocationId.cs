using System;

/// <summary>
/// The overworld location ids.
/// </summary>
[Serializable]
public class eLocationId : TypeSafeEnum
{
    public static readonly eLocationId NONE = new eLocationId();
    public static readonly eLocationId HALLWAY_1 = new eLocationId();

    public static implicit operator eLocationId(string value)
    {
        return CastedImplicitOperator<eLocationId>(value);
    }

    public static implicit operator string(eLocationId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
