namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The states of a quest item's reveal after a payoff dialog.
  /// </summary>
  public class eQuestItemPayoffStateId : TypeSafeEnum
  {
    public static readonly eQuestItemPayoffStateId GO_TO_CENTER_STATE = new eQuestItemPayoffStateId();

    public static implicit operator eQuestItemPayoffStateId(string value)
    {
      return CastedImplicitOperator<eQuestItemPayoffStateId>(value);
    }

    public static implicit operator string(eQuestItemPayoffStateId typeSafeEnum)
    {
      return typeSafeEnum.Value;
    }
  }
}
