/*
 * Ends the stat page FTUX. The step completes at once and plays a ripple tap hint on the top HUD
 * back button. When the flow leaves this state, it tells the context to finish the FTUX.
 */
namespace PocketPonies.PonyStatsPage
{
    public class StatPageFTUXEndState : StatPageFTUXState
    {
        private const string TAP_HINT = "FTUX_TapHint";

        public override void OnBegin()
        {
            base.OnBegin();
            m_IsDone = true;
            SingletonComponent<HintManager>.Instance.PlayRippleHint(TAP_HINT, SingletonComponent<TopHUDController>.Instance.BackButtonPosition, 2, 5f, null, "GUI", 5f, float.MinValue);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // EndFTUX runs on leaving this state, not when the state begins.
            m_StatPageFTUXContext.EndFTUX();
        }
    }
}
