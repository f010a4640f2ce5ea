// Stand-in for the HigLabo mail package, which is not served: message, address and encoding types.
using System;
using System.Collections.Generic;

namespace HigLabo.Net.Mail
{
    public enum TransferEncoding
    {
        None,
        SevenBit,
        Base64,
    }

    public class MailAddress
    {
        public MailAddress(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException("The address is empty.", nameof(value));
            Value = value.Trim();
        }

        /// <summary>
        /// The bare address: the part in angle brackets if there is one.
        /// </summary>
        public string Value { get; }

        internal string Address
        {
            get
            {
                var start = Value.LastIndexOf('<');
                var end = Value.LastIndexOf('>');
                return start >= 0 && end > start ? Value.Substring(start + 1, end - start - 1) : Value;
            }
        }

        public override string ToString() => Value;
    }
}

namespace HigLabo.Net.Smtp
{
    using HigLabo.Net.Mail;

    public class SmtpMessage
    {
        public MailAddress From { get; set; }
        public List<MailAddress> To { get; } = new List<MailAddress>();
        public string Subject { get; set; }
        public string BodyText { get; set; }
        public TransferEncoding ContentTransferEncoding { get; set; } = TransferEncoding.SevenBit;
        public TransferEncoding HeaderTransferEncoding { get; set; } = TransferEncoding.SevenBit;
    }

    public enum SmtpAuthenticateMode
    {
        None,
        Auto,
        Plain,
        Login,
    }

    /// <summary>
    /// The step a send stopped at, or Success.
    /// </summary>
    public enum SendMailResultState
    {
        Success,
        Connection,
        Ssl,
        Helo,
        Authenticate,
        MailFrom,
        Rcpt,
        Data,
        Error,
    }

    public class SendMailResult
    {
        public SendMailResult(SendMailResultState state, string message = null)
        {
            State = state;
            Message = message;
        }

        public SendMailResultState State { get; }
        public string Message { get; }
        public bool SendSuccessful => State == SendMailResultState.Success;
    }
}
