using System.Collections.Generic;
using PocketPonies.Challenge.Payoff;
using PocketPonies.MysteryBoxes.Probabilities;
using PocketPonies.Overworld;
using UnityEngine;

namespace PocketPonies.CharacterDialog
{
  /// <summary>
  /// The character's dialog for this visit (none when it was already seen): the character fades in and the
  /// lines show one by one, the board revealing itself on the tutorial's board line. A seen dialog is saved
  /// under its name; after the first hallway, the tutorial's challenge dialog, then its after-challenge
  /// dialog, play once each. In the first hallway's tutorial the missions stay hidden: the welcome leads to the
  /// first mystery box (the ranking draw), whose pony brings the player back here, and the dialog after it is the
  /// tutorial's last, which ends it. After a payoff's dialog, the payoff's dialog moment is reached (with its quest
  /// item added and revealed, when the mission gives one) and the dialog ends; otherwise the mission panels come.
  /// </summary>
  public class CharacterDialogLinesState : CharacterDialogState
  {
    [SerializeField]
    private float m_FadeInTime = 0.3f;

    public override void OnBegin()
    {
      base.OnBegin();

      CharacterDialogContext context = DialogContext;
      context.InactivityTimer.StartTime = ConfigurationManager.Instance.GetFloatValue(OverworldView.INACTIVITY_HINT_TIME_CONFIG_KEY, OverworldView.DEFAULT_HINT_INACTIVITY_TIME);
      if (!context.DialogLoader.LoadDialogObject(context.ChallengeEntityData.MissionDatas, context.NPCId))
      {
        OnDialogDone();
        return;
      }

      context.DialogNPC.FadeIn(m_FadeInTime);
      context.BubbleController.OnGameBoardDialogPlay = context.BoardReveal.StartReveal;
      context.BubbleController.Initialize(context.DialogLoader.DialogObject, context.DialogNPC.Animation, context.RestartInactivityHint);
      context.EnableInactivityHint(true);
      context.BubbleController.StartDialog(OnDialogDone);
    }

    public override string GetNextStateId()
    {
      return DialogContext.HasPayoff || !SaveManager.Instance.ShowMissionsForLocation(DialogContext.LocationId) ? (string)eCharacterDialogStateId.PANEL_SLIDE_OUT_STATE : base.GetNextStateId();
    }

    private void OnDialogDone()
    {
      CharacterDialogContext context = DialogContext;
      context.EnableInactivityHint(false);
      if (context.DialogLoader.DialogObject != null)
      {
        SaveManager.Instance.Save(context.DialogLoader.DialogObject.name, true);
        if (!SaveManager.Instance.Hallway1FTUX && SaveManager.Instance.TwilightSparkleChallengeDialogFTUX)
        {
          SaveManager.Instance.TwilightSparkleChallengeDialogFTUX = false;
        }
        else if (!SaveManager.Instance.Hallway1FTUX && !context.DialogLoader.IsStart)
        {
          SaveManager.Instance.TwilightSparklePostChallengeFTUX = false;
        }
      }

      if (SaveManager.Instance.Hallway1FTUX)
      {
        if (MysteryBoxProbabilityManager.Instance.MysteryBoxAttemptCount == 0)
        {
          if (!MysteryBoxProbabilityManager.Instance.IsNextRewardRanking)
          {
            MysteryBoxProbabilityManager.Instance.SetNextRewardAsRanking();
          }
          FlowConstants.TriggerMysteryBoxSequence(new Dictionary<string, object> { { "PonyId", MysteryBoxProbabilityManager.Instance.GetNextReward(eMysteryBoxType.COMMON).PonyId } });
          return;
        }
        SaveManager.Instance.HasSeenLastNpcDialogFTUX = true;
      }

      if (!context.HasPayoff)
      {
        m_IsDone = true;
        return;
      }

      MissionData mission = MissionDataManager.Instance.GetMissionData(PayoffWrapper.Instance.MissionId);
      if (mission == null || mission.MissionReward == eQuestItem.NONE)
      {
        PayoffWrapper.Instance.HasSeenDialog = true;
        m_IsDone = true;
        return;
      }

      context.QuestUI.AddItem(mission.MissionReward);
      MissionPanelScrollDataItem item = context.MissionScrollData.MissionItems.Find(missionItem => missionItem.ItemId == mission.MissionId);
      context.QuestItemPayoff.StartReveal(context.QuestUI.GetRevealItem(mission.MissionReward), item == null ? null : item.Panel, delegate { m_IsDone = true; });
    }
  }
}
