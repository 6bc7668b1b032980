namespace PocketPonies.PonyStatsPage
{
    /// <summary>
    /// Flow context for the stat page tutorial. StartFTUX and EndFTUX must be paired, or touches
    /// stay off.
    /// </summary>
    public class StatPageFTUXContext : FlowContext
    {
        #region Public Functions

        public void StartFTUX( string stateId )
        {
            //Pause touch manager to prevent ftux taps to also be registered on pocket ponies scroller
            TouchManager.Instance.IsHandlingTouches = false;

            //Start FTUX
            SetCurrentState( stateId );
        }

        public void EndFTUX()
        {
            //Restart the pause ponies scrolling stopped by FTUX
            TouchManager.Instance.IsHandlingTouches = true;
        }

        #endregion
    }
}
