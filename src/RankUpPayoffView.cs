using System.Collections.Generic;
using PocketPonies.Challenge.Payoff;
using PocketPonies.Overworld;
using UnityEngine;

/// <summary>
/// The rank moment of a payoff (RANK_UP_PAYOFF, over the overworld once the payoff's dialog is seen): the
/// avatar's rank card shows the progress towards the next rank, the mission just completed counted. Once
/// open, the moment is seen (the payoff, all its moments seen, is over) and the mission is no longer newly
/// completed. Its button closes it, and the overworld goes on.
/// </summary>
public class RankUpPayoffView : PopupView
{
    [SerializeField]
    private AvatarProgressionCard m_Card = null;

    [SerializeField]
    private UIButton m_NextButton = null;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_Card.Initialize(null);
        m_NextButton.ButtonFiredResponse += OnNextButtonFired;
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
        m_NextButton.ButtonFiredResponse -= OnNextButtonFired;
        base.CloseView(parameters);
    }

    protected override void OnPopupViewOpened()
    {
        base.OnPopupViewOpened();
        MissionProgressionManager.Instance.GetMissionProgression(PayoffWrapper.Instance.MissionId).IsNewlyCompleted = false;
        PayoffWrapper.Instance.HasSeenAvatarProgression = true;
    }

    private void OnNextButtonFired()
    {
        FlowManager.Instance.TriggerAction("CLOSE");
    }
}
