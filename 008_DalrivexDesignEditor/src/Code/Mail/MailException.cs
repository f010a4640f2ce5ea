using System;

namespace Dalrivex.DesignEditor.Code.Mail
{
    /// <summary>
    /// Raised when a mail cannot be sent: a broken configuration or template, or a failed send.
    /// </summary>
    public class MailException : Exception
    {
        public MailException(string message) : base(message)
        {
        }

        public MailException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
