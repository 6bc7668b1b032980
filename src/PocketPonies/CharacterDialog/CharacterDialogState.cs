using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// A state of the character dialog; the next one is set in the scene. It is told when the mission
  /// scroller settles.
  /// </summary>
  public class CharacterDialogState : FlowState
  {
    [TypeSafeEnum(typeof(eCharacterDialogStateId))]
    [SerializeField]
    private string m_StateId;

    [TypeSafeEnum(typeof(eCharacterDialogStateId))]
    [SerializeField]
    private string m_NextStateId;

    protected CharacterDialogContext DialogContext { get { return (CharacterDialogContext)m_CurrentContext; } }

    public override void AssignContext(Context context)
    {
      base.AssignContext(context);
      StateId = m_StateId;
    }

    public override string GetNextStateId()
    {
      return m_NextStateId;
    }

    public virtual void OnScrollerFinished()
    {
    }
  }
}
