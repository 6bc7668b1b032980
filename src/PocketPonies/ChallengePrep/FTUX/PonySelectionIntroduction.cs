namespace PocketPonies.ChallengePrep.FTUX
{
    /// <summary>
    /// The pony selection's introduction in the tutorial challenge (an FTUX entity of its location):
    /// Twilight tells the player to drag a pony onto the team, and the drag hint plays at once instead
    /// of after the idle time.
    /// </summary>
    public class PonySelectionIntroduction
    {
        private const string TEXT_KEY = "FTUX_PONY_SELECTION";

        private ChallengePrepView m_View;
        private bool m_IsStarted;

        public PonySelectionIntroduction(ChallengePrepView view)
        {
            m_View = view;
        }

        public bool WillStart
        {
            get { return m_View.IsFTUX; }
        }

        public bool TryStart()
        {
            if (!WillStart)
            {
                return false;
            }

            m_IsStarted = true;
            m_View.ChangeDragHintTime(0f);
            SingletonComponent<VisualFtuxManager>.Instance.Show(VisualFtuxPanel.ePanelType.OTHER, TEXT_KEY, VisualFtuxManager.ePanelPosition.TOP,
                null, null, null, null, null, VisualFtuxPanel.ePanelNarrator.TWILIGHT);
            SingletonComponent<VisualFtuxManager>.Instance.DisableSwallowTouches();
            return true;
        }

        public void TryStop()
        {
            if (m_IsStarted)
            {
                m_IsStarted = false;
                SingletonComponent<VisualFtuxManager>.Instance.Hide();
            }
        }
    }
}
