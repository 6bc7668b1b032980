/// <summary>
/// Ids of the diorama tutorial steps run after a pony reveal.
/// </summary>
public class eDioramaPonyFTUXStateId : TypeSafeEnum
{
    public static readonly eDioramaPonyFTUXStateId CHEST = new eDioramaPonyFTUXStateId();

    public static implicit operator eDioramaPonyFTUXStateId(string value) { return CastedImplicitOperator<eDioramaPonyFTUXStateId>(value); }

    public static implicit operator string(eDioramaPonyFTUXStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
