/// <summary>
/// The steps of the level-up sequence: the white-out, then the bars filling to the new level.
/// </summary>
public class eLevelUpSequenceStateId : TypeSafeEnum
{
    public static readonly eLevelUpSequenceStateId WHITE_OUT_STATE = new eLevelUpSequenceStateId();
    public static readonly eLevelUpSequenceStateId UPDATE_BARS_STATE = new eLevelUpSequenceStateId();

    public static implicit operator eLevelUpSequenceStateId(string value)
    {
        return CastedImplicitOperator<eLevelUpSequenceStateId>(value);
    }

    public static implicit operator string(eLevelUpSequenceStateId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
