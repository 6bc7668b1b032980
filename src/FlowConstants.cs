/// <summary>
/// Flow action, view and parameter keys shared by the views (they match XML/Flow).
/// </summary>
public static class FlowConstants
{
  #region Actions
  public const string FLOW_ACTION_GO_TO_MAP = "GO_TO_MAP";
  public const string FLOW_ACTION_GO_TO_CHARACTER_DIALOG = "GO_TO_CHARACTER_DIALOG";
  public const string GO_TO_CHALLENGE_PREP = "GO_TO_CHALLENGE_PREP";
  public const string GO_TO_CHALLENGE = "GO_TO_CHALLENGE";
  #endregion

  #region Views
  public const string VIEW_CHARACTER_DIALOG = "CHARACTER_DIALOG";
  #endregion

  #region Parameters
  public const string PARAMETER_LOCATION_ID = "LocationId";
  public const string PARAMETER_PLAYER_CONTROLLER = "PlayerController";
  public const string PARAMETER_DOOR_DATA = "DoorData";
  public const string PARAMETER_HAS_PAYOFF = "HasPayoff";
  public const string PARAMETER_PAYOFF_DEFINITION = "PayoffDefinition";
  #endregion
}
