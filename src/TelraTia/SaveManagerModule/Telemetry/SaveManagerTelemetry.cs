/*
 * Turns save-module outcomes into one analytics event named SaveManager. Its string parameters are
 * the caller's tag, the event type and, when one is given, the exception's type and message. All
 * public entry points funnel into Send.
 */
using System;
using System.Collections.Generic;
using TelraTia.Telemetry;

namespace TelraTia.SaveManagerModule.Telemetry
{
    /// <summary>
    /// Reports the save module's events and failures to the analytics service (EllaRix).
    /// </summary>
    public static class SaveManagerTelemetry
    {
        #region ENUMS

        /// <summary>
        /// The names are sent as text through ToString, so renaming a member changes the reported
        /// value.
        /// </summary>
        public enum eEventType
        {
            INVALID_SIGNATURE,
            MODULE_UPDATE_SUCCESS,
            MODULE_UPDATE_FAILURE,
            SAVE_FILE_READ_EXCEPTION,
            SAVE_FILE_WRITE_EXCEPTION
        }

        #endregion

        #region CONST

        private const string EVENT_NAME = "SaveManager";

        #endregion

        #region FUNCTIONS

        public static void SendEvent(string tag, eEventType eventType)
        {
            Send(tag, eventType, null);
        }

        /// <summary>
        /// A signature that does not match is reported as INVALID_SIGNATURE.
        /// </summary>
        public static void SendException(string tag, InvalidSignatureException exception)
        {
            Send(tag, eEventType.INVALID_SIGNATURE, exception);
        }

        public static void SendException(string tag, eEventType eventType, Exception exception)
        {
            Send(tag, eventType, exception);
        }

        /// <summary>
        /// Parameters are built fresh on each call, so nothing is shared between events.
        /// </summary>
        private static void Send(string tag, eEventType eventType, Exception exception)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "Tag", tag },
                { "Type", eventType.ToString() }
            };
            if (exception != null)
            {
                // Only the exception's type name and message are sent, without a stack trace. For
                // example, an IOException with the message "Disk full" becomes "IOException: Disk
                // full".
                parameters.Add("Exception", exception.GetType().Name + ": " + exception.Message);
            }
            EllaRix.LogEvent(EVENT_NAME, parameters, true);
        }

        #endregion
    }
}
