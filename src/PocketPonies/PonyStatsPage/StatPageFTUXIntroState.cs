/*
 * Fires the stat page introduction event and completes at once, with END_STATE as its next state.
 */
namespace PocketPonies.PonyStatsPage
{
    public class StatPageFTUXIntroState : StatPageFTUXState
    {
        public override void OnBegin()
        {
            base.OnBegin();
            GameEvents.Fire(GameEvent.FTUX_StatPageIntroduction, this);
            m_IsDone = true;
        }

        public override string GetNextStateId()
        {
            return eStatPageFTUXStateId.END_STATE;
        }
    }
}
