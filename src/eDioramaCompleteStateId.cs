/// <summary>
/// Ids of the diorama completion steps: the currency reward, then the double XP reveal.
/// </summary>
public class eDioramaCompleteStateId : TypeSafeEnum
{
    public static readonly eDioramaCompleteStateId CURRENCY_STATE = new eDioramaCompleteStateId();

    public static readonly eDioramaCompleteStateId DOUBLE_XP_STATE = new eDioramaCompleteStateId();

    public static implicit operator eDioramaCompleteStateId(string value) { return CastedImplicitOperator<eDioramaCompleteStateId>(value); }

    public static implicit operator string(eDioramaCompleteStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
