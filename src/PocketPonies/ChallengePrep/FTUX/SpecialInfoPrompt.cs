using System;
using System.Collections.Generic;

namespace PocketPonies.ChallengePrep.FTUX
{
    /// <summary>
    /// The special info tutorial, while the save data says it is to come, in a prep after the first
    /// hallway tutorial (not the tutorial challenge): Twilight points at the special info button of a
    /// pony on screen with a ripple, and the idle hints wait until the info popup has been opened and
    /// closed; then the tutorial is done.
    /// </summary>
    public class SpecialInfoPrompt
    {
        private const string RIPPLE_HINT_ID = "SpecialInfoPromptHint";

        private ChallengePrepView m_View;

        public SpecialInfoPrompt(ChallengePrepView view)
        {
            m_View = view;
        }

        public bool WillStart
        {
            get { return SaveManager.Instance.ChallengePrepSpecialInfoFTUX && !SaveManager.Instance.Hallway1FTUX && !m_View.IsFTUX; }
        }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Starts only with a pony on screen to point at.
        /// </summary>
        public bool TryStart()
        {
            List<DisplayPonyPrep> ponies = m_View.ItemControllers.GetUnlockedVisiblePonies();
            if (!WillStart || ponies.Count == 0)
            {
                return false;
            }

            IsStarted = true;
            m_View.ToggleHints(false);
            GameEvents.Fire(GameEvent.FTUX_SpecialInfoButton, m_View);
            SingletonComponent<HintManager>.Instance.PlayRippleHint(RIPPLE_HINT_ID, ponies[0].SpecialButton.transform.position, -1);
            return true;
        }

        /// <summary>
        /// The info popup opens: the ripple goes first.
        /// </summary>
        public void OnPromptTriggered(Action onDone)
        {
            SingletonComponent<HintManager>.Instance.StopHint(RIPPLE_HINT_ID);
            onDone();
        }

        public void TryStop()
        {
            if (IsStarted)
            {
                IsStarted = false;
                SaveManager.Instance.ChallengePrepSpecialInfoFTUX = false;
                m_View.ToggleHints(true);
            }
        }
    }
}
