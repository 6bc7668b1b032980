using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The overworld's flow once the location shows: its states (the scene's OverworldFlowStates) play in
    /// turn from the start state; each decides, when the context is initialized with the view's parameters
    /// (the location, the player, the replay hint, whether the player comes from a room or a payoff), whether
    /// it plays this time. StartFlow's callback runs once no state is left.
    /// </summary>
    public class OverworldFlowContext : FlowContext
    {
        [SerializeField]
        [TypeSafeEnum(typeof(eOverworldFlowStateId))]
        private string m_StartStateId;

        private readonly List<string> m_InitializedStates = new List<string>();
        private Action m_OnDone;

        public Location Location { get; private set; }

        public PlayableCharacterController Player { get; private set; }

        public HintIcon ReplayHint { get; private set; }

        public bool IsFromRoom { get; private set; }

        public bool IsFromPayoff { get; private set; }

        protected override string StartStateId { get { return m_StartStateId; } }

        public override void Initialize(Dictionary<string, object> parameters)
        {
            base.Initialize(parameters);

            Location = (Location)parameters[FlowConstants.PARAMETER_LOCATION_ID];
            Player = (PlayableCharacterController)parameters[FlowConstants.PARAMETER_PLAYER_CONTROLLER];
            IsFromPayoff = parameters.ContainsKey(FlowConstants.PARAMETER_HAS_PAYOFF) && (bool)parameters[FlowConstants.PARAMETER_HAS_PAYOFF];
            ReplayHint = parameters["REPLAY_HINT"] as HintIcon;
            IsFromRoom = (bool)parameters["IS_FROM_ROOM"];

            m_InitializedStates.Clear();
            foreach (OverworldFlowState state in GetComponentsInChildren<OverworldFlowState>(true))
            {
                state.AssignContext(this);
                if (state.Initialize())
                {
                    m_InitializedStates.Add(state.StateId);
                }
            }
        }

        /// <summary>
        /// Whether the state plays this time.
        /// </summary>
        public bool IsStateInitialized(string stateId)
        {
            return m_InitializedStates.Contains(stateId);
        }

        public void StartFlow(Action onDone)
        {
            m_OnDone = onDone;
            base.StartFlow();
        }

        public override void SetCurrentState(string stateId)
        {
            base.SetCurrentState(stateId);

            if (m_CurrentState == null && m_OnDone != null)
            {
                Action onDone = m_OnDone;
                m_OnDone = null;
                onDone();
            }
        }

        public override void CloseView(Dictionary<string, object> parameters)
        {
            m_OnDone = null;
            base.CloseView(parameters);
        }
    }
}
