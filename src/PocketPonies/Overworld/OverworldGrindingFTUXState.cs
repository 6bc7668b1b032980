using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The overworld's steps of the grinding tutorial: the replay icon (with the icon to show) and the final
    /// reminder; the dialog plays the others. When its step is done it shows the top bar, which the overworld keeps
    /// hidden while this state plays.
    /// </summary>
    public class OverworldGrindingFTUXState : OverworldFlowState
    {
        [SerializeField]
        private GrindingFTUXController m_GrindingFTUXController;

        public override void OnBegin()
        {
            base.OnBegin();

            if (!m_IsDone)
            {
                m_GrindingFTUXController.StartFTUX(Vector3.zero, OverworldFlowContext.ReplayHint, delegate
                {
                    m_IsDone = true;
                    TopHUDController.Instance.Show(false, TopHUDBackButton.eState.Home, FlowConstants.FLOW_ACTION_GO_TO_MAP);
                });
            }
        }

        protected override bool ShouldPlay()
        {
            int step = SaveManager.Instance.GrindingFTUXCount;
            return (step == (int)SaveManager.eGrindingFTUXSteps.PLAY_REPLAY_CIRCLE_HINT && OverworldFlowContext.ReplayHint != null)
                || step == (int)SaveManager.eGrindingFTUXSteps.PLAY_FINAL_VO;
        }
    }
}
