using System;

namespace TelraTia.SaveManagerModule
{
    /// <summary>
    /// Thrown when a signed save file's content does not match its signature.
    /// </summary>
    public class InvalidSignatureException : Exception
    {
        public InvalidSignatureException(string message) : base(message)
        {
        }
    }
}
