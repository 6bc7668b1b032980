using System;
using System.Collections.Generic;
using TelraTia.BelnoTra.Views.Dialogs;
using UnityEngine.SceneManagement;

namespace TelraTia.AgeGates
{
    /// <summary>
    /// The parental gate a real-money purchase passes first. It is the game's own dialog
    /// (DIALOG_PROMPT) asking for a grown-up: its confirm button passes the gate, its cancel button
    /// fails it, and a failed gate hands RESULT = FAILED back to the view below.
    /// </summary>
    public class AgeGate
    {
        #region Enums

        public enum eResult
        {
            PASSED,
            FAILED
        }

        #endregion

        #region Constants

        private const string TITLE_KEY = "AGE_GATE_TITLE";
        private const string MESSAGE_KEY = "AGE_GATE_MSG";
        private const string CONFIRM_KEY = "CONFIRM_BUTTON_MSG";
        private const string CANCEL_KEY = "CANCEL_BUTTON_MSG";

        #endregion

        #region Fields

        private Action m_OnPassed;

        #endregion

        #region Public Methods

        /// <summary>
        /// Pops the gate; onPassed runs once a grown-up confirms.
        /// </summary>
        public void Show(Action onPassed)
        {
            m_OnPassed = onPassed;

            DialogBuilder builder = new DialogBuilder();
            builder.IsLocalized = true;
            builder.TitleText = TITLE_KEY;
            builder.MessageText = MESSAGE_KEY;
            builder.ConfirmButtonText = CONFIRM_KEY;
            builder.CancelButtonText = CANCEL_KEY;
            builder.Confirmed += OnConfirmed;
            builder.Cancelled += OnCancelled;
            builder.ShowDialog();
        }

        /// <summary>
        /// A gate that popped answers nothing any more (the player came back without the grown-up).
        /// </summary>
        public void Disable()
        {
            m_OnPassed = null;
        }

        #endregion

        #region Private Methods

        private void OnConfirmed()
        {
            Action onPassed = m_OnPassed;
            m_OnPassed = null;

            FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
            if (onPassed != null)
            {
                onPassed();
            }
        }

        private void OnCancelled()
        {
            m_OnPassed = null;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(View.PARAM_RESULT, eResult.FAILED);
            FlowManager.Instance.TriggerAction("CLOSE", parameters, null, LoadSceneMode.Additive);
        }

        #endregion
    }
}
