namespace PocketPonies.PonyStatsPage
{
    /// <summary>
    /// Base for stats page tutorial steps; the state id comes from the serialized field.
    /// </summary>
    public class StatPageFTUXState : FlowState
    {
        [TypeSafeEnum(typeof(eStatPageFTUXStateId))]
        public string m_StatPageFTUXStateId;

        protected StatPageFTUXContext m_StatPageFTUXContext;

        protected virtual void Awake()
        {
            StateId = m_StatPageFTUXStateId;
        }

        protected override void Start()
        {
            base.Start();
            // The context is null if the flow context is of another type.
            m_StatPageFTUXContext = m_CurrentContext as StatPageFTUXContext;
        }
    }
}
