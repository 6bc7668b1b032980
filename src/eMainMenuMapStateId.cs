/// <summary>
/// Type-safe enumeration of the main-menu map flow states, from the FTUX and popup states through
/// END_STATE; each static readonly instance is one state id. The implicit conversions let a state
/// stand where a string is expected and the reverse. That is how MainMenuMapContext's string start
/// state id, picked in the inspector through TypeSafeEnumAttribute, maps to these values.
/// Converting to a string returns Value, so a null state throws there, and converting from a string
/// goes through CastedImplicitOperator.
/// </summary>
public class eMainMenuMapStateId : TypeSafeEnum
{
    //MainMenu Flows
    public static readonly eMainMenuMapStateId SHOW_ALL_LOCATION_FTUX_STATE = new eMainMenuMapStateId();

    public static readonly eMainMenuMapStateId SHOW_QUEST_TAB_FTUX_STATE = new eMainMenuMapStateId();

    public static readonly eMainMenuMapStateId SHOW_DAILY_REWARD_STATE = new eMainMenuMapStateId();
    
    public static readonly eMainMenuMapStateId SHOW_WINTER_CIRCLE_HINT_STATE = new eMainMenuMapStateId();
    
    public static readonly eMainMenuMapStateId SHOW_NEW_LOCATION_REVEAL_STATE = new eMainMenuMapStateId();
    public static readonly eMainMenuMapStateId SHOW_DETECTED_PROGRESSION_STATE = new eMainMenuMapStateId();
    public static readonly eMainMenuMapStateId SHOW_FINAL_PAYOFF_STATE = new eMainMenuMapStateId();
    
    public static readonly eMainMenuMapStateId SHOW_ADVERTISEMENT_STATE = new eMainMenuMapStateId();
    public static readonly eMainMenuMapStateId SHOW_TIMED_EVENT_POPUP_STATE = new eMainMenuMapStateId();

    public static readonly eMainMenuMapStateId SHOW_NEW_PONIES_POPUP_STATE = new eMainMenuMapStateId();

    public static readonly eMainMenuMapStateId SHOW_DISCORD_FTUX_STATE = new eMainMenuMapStateId();
    public static readonly eMainMenuMapStateId SHOW_DISCORD_CHALLENGE_ICON_FTUX_STATE = new eMainMenuMapStateId();

    public static readonly eMainMenuMapStateId END_STATE = new eMainMenuMapStateId();

    public static implicit operator eMainMenuMapStateId(string value)
    {
        return CastedImplicitOperator<eMainMenuMapStateId>(value);
    }

    public static implicit operator string(eMainMenuMapStateId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
