namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The states of the character dialog: the dialog's lines, the mission panels sliding in (where the player
  /// picks a mission), and the panels sliding out as the dialog ends.
  /// </summary>
  public class eCharacterDialogStateId : TypeSafeEnum
  {
    public static readonly eCharacterDialogStateId DIALOG_STATE = new eCharacterDialogStateId();
    public static readonly eCharacterDialogStateId PANEL_SLIDE_IN_STATE = new eCharacterDialogStateId();
    public static readonly eCharacterDialogStateId PANEL_SLIDE_OUT_STATE = new eCharacterDialogStateId();

    public static implicit operator eCharacterDialogStateId(string value)
    {
      return CastedImplicitOperator<eCharacterDialogStateId>(value);
    }

    public static implicit operator string(eCharacterDialogStateId typeSafeEnum)
    {
      return typeSafeEnum.Value;
    }
  }
}
