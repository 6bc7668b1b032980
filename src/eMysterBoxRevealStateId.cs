/// <summary>
/// Ids of the mystery box opening steps: the box slides in, waits for taps, then bursts open.
/// </summary>
public class eMysterBoxRevealStateId : TypeSafeEnum
{
    public static readonly eMysterBoxRevealStateId SLIDE_IN = new eMysterBoxRevealStateId();

    public static readonly eMysterBoxRevealStateId TAP = new eMysterBoxRevealStateId();

    public static readonly eMysterBoxRevealStateId TENSION_TAP = new eMysterBoxRevealStateId();

    public static readonly eMysterBoxRevealStateId EXPLODE = new eMysterBoxRevealStateId();

    public static implicit operator eMysterBoxRevealStateId(string value) { return CastedImplicitOperator<eMysterBoxRevealStateId>(value); }

    public static implicit operator string(eMysterBoxRevealStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
