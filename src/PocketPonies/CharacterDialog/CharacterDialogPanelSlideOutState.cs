namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The mission panels slide out and the dialog ends (to the overworld, the map or the final payoff).
  /// </summary>
  public class CharacterDialogPanelSlideOutState : CharacterDialogState
  {
    public override void OnBegin()
    {
      base.OnBegin();

      CharacterDialogContext context = DialogContext;
      context.EnableInactivityHint(false);
      FlowManager.Instance.OnBackButtonPressed = null;
      context.ScrollerPanel.PanelAnimationComplete += OnPanelHidden;
      context.ScrollerPanel.Hide(true, true, false);
    }

    private void OnPanelHidden(bool isHidden)
    {
      DialogContext.ScrollerPanel.PanelAnimationComplete -= OnPanelHidden;
      DialogContext.EndFlow();
    }
  }
}
