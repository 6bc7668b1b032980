using System.Collections.Generic;
using PocketPonies.Overworld;

/// <summary>
/// Flow action, view and parameter keys shared by the views (they match XML/Flow), and the flow moves
/// several views make.
/// </summary>
public static class FlowConstants
{
  #region Actions
  public const string FLOW_ACTION_GO_TO_MAP = "GO_TO_MAP";
  public const string FLOW_ACTION_GO_TO_CHARACTER_DIALOG = "GO_TO_CHARACTER_DIALOG";
  public const string GO_TO_CHALLENGE_PREP = "GO_TO_CHALLENGE_PREP";
  public const string GO_TO_CHALLENGE = "GO_TO_CHALLENGE";
  public const string ACTION_OPEN_SADDLEBAG_PONIES = "OPEN_SADDLEBAG_PONIES";
  public const string ACTION_OPEN_SADDLEBAG_STORE = "OPEN_SADDLEBAG_STORE";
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
  public const string PARAMETER_NPC_ID = "NPCId";
  public const string PARAMETER_OPEN_MYSTERY_BOX = "OPEN_MYSTERY_BOX_POP_UP";
  #endregion

  #region Flow
  /// <summary>
  /// The character's dialog at the location.
  /// </summary>
  public static void GoToCharacterDialog(eLocationId locationId, eOverworldNPCId npcId)
  {
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add(PARAMETER_LOCATION_ID, (string)locationId);
    parameters.Add(PARAMETER_NPC_ID, (string)npcId);
    FlowManager.Instance.TriggerAction(FLOW_ACTION_GO_TO_CHARACTER_DIALOG, parameters);
  }

  /// <summary>
  /// Opens the mystery boxes: the ponies tab of the saddlebag, told to open the box sequence with the
  /// caller's parameters (a pony bought, the box asset to reuse).
  /// </summary>
  public static void TriggerMysteryBoxSequence(Dictionary<string, object> parameters = null)
  {
    if (parameters == null)
    {
      parameters = new Dictionary<string, object>();
    }
    parameters[PARAMETER_OPEN_MYSTERY_BOX] = null;
    FlowManager.Instance.TriggerAction(ACTION_OPEN_SADDLEBAG_PONIES, parameters);
  }

  /// <summary>
  /// When the closing view leaves for the saddlebag (its ponies or store tab, the last action), the tab
  /// is told through the parameters whether it shows its bottom bar and, if the caller asks, that its back
  /// button returns to the challenge prep (the flow keeps that back action too).
  /// </summary>
  public static void CheckForSaddlebagRedirect(ref Dictionary<string, object> parameters, bool showBottomHUD, bool returnToChallengePrep)
  {
    string action = FlowManager.Instance.LastUsedActionKey;
    if (action != ACTION_OPEN_SADDLEBAG_PONIES && action != ACTION_OPEN_SADDLEBAG_STORE)
    {
      return;
    }

    if (parameters == null)
    {
      parameters = new Dictionary<string, object>();
    }
    if (!showBottomHUD)
    {
      parameters[SaddlebagTabView.PARAM_RESTRICT_BOTTOM_HUD] = true;
    }
    if (returnToChallengePrep)
    {
      parameters[SaddlebagTabView.BACK_ACTION_KEY] = GO_TO_CHALLENGE_PREP;
      FlowManager.Instance.SavedBackAction = GO_TO_CHALLENGE_PREP;
    }
  }
  #endregion
}
