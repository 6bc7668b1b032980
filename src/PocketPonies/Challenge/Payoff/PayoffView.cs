using System.Collections.Generic;
using UnityEngine;
using PocketPonies.Challenge.Payoff.StateMachine;

namespace PocketPonies.Challenge.Payoff
{
    /// <summary>
    /// The payoff screen after a challenge (won or lost): it runs its PayoffContext with the parameters it
    /// is opened with (the ChallengeDefinition and the PayoffDefinition), starts it once open, and passes
    /// focus changes and the close on to it.
    /// </summary>
    public class PayoffView : View
    {
        [SerializeField]
        private PayoffContext m_PayoffContext = null;

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);
            m_PayoffContext.Initialize(m_Parameters);
        }

        public override void CloseView(Dictionary<string, object> parameters)
        {
            m_PayoffContext.CloseView(parameters);
            base.CloseView(parameters);
        }

        public override void LoseFocus(Dictionary<string, object> parameters)
        {
            m_PayoffContext.LoseFocus(parameters);
            m_PayoffContext.OnFocusLost();
            base.LoseFocus(parameters);
        }

        public override void GainFocus(Dictionary<string, object> parameters)
        {
            m_PayoffContext.OnFocusGain();
            m_PayoffContext.GainFocus(parameters);
            base.GainFocus(parameters);
        }

        protected override void OnViewOpened()
        {
            base.OnViewOpened();
            m_PayoffContext.StartFlow();
        }
    }
}
