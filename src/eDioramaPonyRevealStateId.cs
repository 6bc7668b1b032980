/// <summary>
/// Ids of the diorama pony reveal steps: the diorama slides in, then the title and arrows.
/// </summary>
public class eDioramaPonyRevealStateId : TypeSafeEnum
{
    public static readonly eDioramaPonyRevealStateId SLIDE_IN = new eDioramaPonyRevealStateId();

    public static readonly eDioramaPonyRevealStateId UI = new eDioramaPonyRevealStateId();

    public static implicit operator eDioramaPonyRevealStateId(string value) { return CastedImplicitOperator<eDioramaPonyRevealStateId>(value); }

    public static implicit operator string(eDioramaPonyRevealStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
