using System.Collections.Generic;
using PocketPonies.Overworld;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The mission panels slide in with the board and scroll to the character's next mission (else its last
  /// playable one). Once the scroller settles, the grinding tutorial's dialog steps play where they are due
  /// (a locked panel: the ponies cannot do it yet; then the panel to replay); the idle hint points at the panel. The player then picks a
  /// mission (the context starts it) or goes back (the panels slide out).
  /// </summary>
  public class CharacterDialogPanelSlideInState : CharacterDialogState
  {
    private const float SCROLL_SPEED = 1200f;
    private const string GRINDING_VO = "FTUX_GRINDING_INGAME";

    public override void OnBegin()
    {
      base.OnBegin();

      CharacterDialogContext context = DialogContext;
      context.Board.Alpha = 1f;
      context.ScrollerPanel.Show(true, false, true);
      context.MissionScrollData.ToggleRevealPanels(context.ChallengeEntityData, true);
      FlowManager.Instance.OnBackButtonPressed = context.OnBackButtonFired;

      List<MissionPanelScrollDataItem> items = context.MissionScrollData.MissionItems;
      string nextMissionId = MissionProgressionManager.Instance.GetNextMissionID();
      MissionPanelScrollDataItem target = items.Find(item => item.ItemId == nextMissionId);
      int lastAvailable = context.MissionScrollData.GetLastAvailableMission();
      if (target == null && lastAvailable >= 0)
      {
        target = items[lastAvailable];
      }
      if (target != null)
      {
        context.TryScrollToPanel(SCROLL_SPEED, target.ItemId);
      }
    }

    public override void OnScrollerFinished()
    {
      CharacterDialogContext context = DialogContext;
      MissionPanelScrollDataItem centred = context.MissionItemController.GetSelectedComponent() as MissionPanelScrollDataItem;
      int step = SaveManager.Instance.GrindingFTUXCount;

      context.EnableInactivityHint(true);
      if (centred != null && ((step == (int)SaveManager.eGrindingFTUXSteps.PLAY_LOCKED_MISSION_CIRCLE_HINT && centred.Panel.IsLocked)
        || (step == (int)SaveManager.eGrindingFTUXSteps.PLAY_CHARACTER_DIALOG_CIRCLE_HINT && context.GrindingFTUXController.CanPlayReplayIconFTUX())))
      {
        context.GrindingFTUXController.StartFTUX(centred.Panel.PlayButtonPosition, null, context.RestartInactivityHint, GRINDING_VO);
      }
      else
      {
        context.RestartInactivityHint();
      }
    }
  }
}
