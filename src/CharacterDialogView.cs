using System.Collections.Generic;
using PocketPonies.CharacterDialog;
using UnityEngine;

/// <summary>
/// The character dialog screen (GO_TO_CHARACTER_DIALOG{LocationId, NPCId}): it initializes its dialog
/// context with the parameters it is opened with and runs it once open; focus changes and the close go on
/// to it.
/// </summary>
public class CharacterDialogView : View
{
  [SerializeField]
  private CharacterDialogContext m_DialogContext = null;

  public override void OnViewLoaded(Dictionary<string, object> parameters)
  {
    base.OnViewLoaded(parameters);
    m_DialogContext.Initialize(m_Parameters);
  }

  protected override void OnViewOpened()
  {
    base.OnViewOpened();
    m_DialogContext.StartFlow();
  }

  public override void LoseFocus(Dictionary<string, object> parameters)
  {
    m_DialogContext.LoseFocus(parameters);
    base.LoseFocus(parameters);
  }

  public override void GainFocus(Dictionary<string, object> parameters)
  {
    m_DialogContext.GainFocus(parameters);
    base.GainFocus(parameters);
  }

  public override void CloseView(Dictionary<string, object> parameters)
  {
    m_DialogContext.CloseView(parameters);
    base.CloseView(parameters);
  }
}
