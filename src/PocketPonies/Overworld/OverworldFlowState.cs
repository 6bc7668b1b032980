using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// A state of the overworld's flow; the next one is set in the scene. A state that does not play this
    /// time (Initialize said so) is over as soon as it begins.
    /// </summary>
    public class OverworldFlowState : FlowState
    {
        [TypeSafeEnum(typeof(eOverworldFlowStateId))]
        [SerializeField]
        private string m_FlowStateId;

        [TypeSafeEnum(typeof(eOverworldFlowStateId))]
        [SerializeField]
        private string m_NextFlowStateId;

        private bool m_IsInitialized;

        protected OverworldFlowContext OverworldFlowContext { get { return (OverworldFlowContext)m_CurrentContext; } }

        public override void AssignContext(Context context)
        {
            base.AssignContext(context);
            StateId = m_FlowStateId;
        }

        /// <summary>
        /// Readies the state for this visit; true when it plays.
        /// </summary>
        public bool Initialize()
        {
            m_IsInitialized = ShouldPlay();
            return m_IsInitialized;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            m_IsDone = !m_IsInitialized;
        }

        public override string GetNextStateId()
        {
            return m_NextFlowStateId;
        }

        protected virtual bool ShouldPlay()
        {
            return false;
        }
    }
}
