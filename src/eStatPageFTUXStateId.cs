/// <summary>
/// The steps of the stats page tutorial (a StatPageFTUXState's id; PonyStatsView's FTUXState parameter
/// names the first).
/// </summary>
public class eStatPageFTUXStateId : TypeSafeEnum
{
    public static readonly eStatPageFTUXStateId INTRO_STATE = new eStatPageFTUXStateId();
    public static readonly eStatPageFTUXStateId POWER_LEVEL_STATE = new eStatPageFTUXStateId();
    public static readonly eStatPageFTUXStateId COMPLETED_DIORAMA_STATE = new eStatPageFTUXStateId();
    public static readonly eStatPageFTUXStateId END_STATE = new eStatPageFTUXStateId();

    public static implicit operator eStatPageFTUXStateId(string value)
    {
        return CastedImplicitOperator<eStatPageFTUXStateId>(value);
    }

    public static implicit operator string(eStatPageFTUXStateId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
