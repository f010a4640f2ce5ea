// Stand-in for the HigLabo mail package, which is not served: an SMTP client over a TCP socket.
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using HigLabo.Net.Mail;

namespace HigLabo.Net.Smtp
{
    /// <summary>
    /// Sends a message by SMTP (RFC 5321): EHLO, optional AUTH PLAIN/LOGIN, MAIL FROM, RCPT TO,
    /// DATA, QUIT. Ssl opens the connection with TLS from the start.
    /// </summary>
    public class SmtpClient : IDisposable
    {
        public string ServerName { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 25;
        public bool Ssl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public SmtpAuthenticateMode AuthenticateMode { get; set; } = SmtpAuthenticateMode.Auto;
        public int ReceiveTimeout { get; set; } = 100000;

        private TcpClient _tcp;
        private StreamReader _reader;
        private Stream _stream;

        public SendMailResult SendMail(SmtpMessage message)
        {
            var step = SendMailResultState.Connection;
            try
            {
                _tcp = new TcpClient { ReceiveTimeout = ReceiveTimeout, SendTimeout = ReceiveTimeout };
                _tcp.Connect(ServerName, Port);
                _stream = _tcp.GetStream();
                if (Ssl)
                {
                    step = SendMailResultState.Ssl;
                    var ssl = new SslStream(_stream);
                    ssl.AuthenticateAsClient(ServerName);
                    _stream = ssl;
                }
                _reader = new StreamReader(_stream, Encoding.ASCII);
                step = SendMailResultState.Connection;
                Expect(220);

                step = SendMailResultState.Helo;
                var ehlo = Command("EHLO " + System.Net.Dns.GetHostName(), 250);
                var authLine = ehlo.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 4 && l.Substring(4).StartsWith("AUTH", StringComparison.OrdinalIgnoreCase));

                step = SendMailResultState.Authenticate;
                Authenticate(authLine);

                step = SendMailResultState.MailFrom;
                Command($"MAIL FROM:<{message.From.Address}>", 250);
                step = SendMailResultState.Rcpt;
                foreach (var to in message.To)
                {
                    Command($"RCPT TO:<{to.Address}>", 250, 251);
                }
                step = SendMailResultState.Data;
                Command("DATA", 354);
                Write(Compose(message));
                Command(".", 250);
                Command("QUIT", 221);
                return new SendMailResult(SendMailResultState.Success);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is SmtpReplyException || e is System.Security.Authentication.AuthenticationException)
            {
                return new SendMailResult(step, e.Message);
            }
            finally
            {
                Close();
            }
        }

        private void Authenticate(string authLine)
        {
            if (AuthenticateMode == SmtpAuthenticateMode.None || string.IsNullOrEmpty(UserName))
            {
                return;
            }
            var offered = (authLine ?? string.Empty).ToUpperInvariant();
            var mode = AuthenticateMode;
            if (mode == SmtpAuthenticateMode.Auto)
            {
                if (offered.Contains("PLAIN")) mode = SmtpAuthenticateMode.Plain;
                else if (offered.Contains("LOGIN")) mode = SmtpAuthenticateMode.Login;
                else return;
            }
            if (mode == SmtpAuthenticateMode.Plain)
            {
                Command("AUTH PLAIN " + Base64("\0" + UserName + "\0" + Password), 235);
            }
            else
            {
                Command("AUTH LOGIN", 334);
                Command(Base64(UserName), 334);
                Command(Base64(Password), 235);
            }
        }

        private static string Compose(SmtpMessage message)
        {
            var text = new StringBuilder();
            text.Append("From: ").Append(message.From).Append("\r\n");
            text.Append("To: ").Append(string.Join(", ", message.To)).Append("\r\n");
            text.Append("Subject: ").Append(EncodeHeader(message.Subject ?? string.Empty, message.HeaderTransferEncoding)).Append("\r\n");
            text.Append("Date: ").Append(DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture))
                .Append(DateTime.Now.ToString("zzz").Replace(":", "")).Append("\r\n");
            text.Append("MIME-Version: 1.0\r\n");
            text.Append("Content-Type: text/plain; charset=utf-8\r\n");
            var body = message.BodyText ?? string.Empty;
            if (message.ContentTransferEncoding == TransferEncoding.Base64)
            {
                text.Append("Content-Transfer-Encoding: base64\r\n\r\n");
                var encoded = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(body));
                for (var i = 0; i < encoded.Length; i += 76)
                {
                    text.Append(encoded.Substring(i, Math.Min(76, encoded.Length - i))).Append("\r\n");
                }
            }
            else
            {
                text.Append("Content-Transfer-Encoding: 8bit\r\n\r\n");
                foreach (var line in body.Replace("\r\n", "\n").Split('\n'))
                {
                    // A line starting with a dot is doubled so it cannot end the data.
                    text.Append(line.StartsWith(".") ? "." + line : line).Append("\r\n");
                }
            }
            return text.ToString();
        }

        private static string EncodeHeader(string value, TransferEncoding encoding)
        {
            return encoding == TransferEncoding.Base64
                ? "=?utf-8?B?" + Base64(value) + "?="
                : value;
        }

        private static string Base64(string value) => System.Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

        private string Command(string line, params int[] expected)
        {
            Write(line + "\r\n");
            return Expect(expected);
        }

        private void Write(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
        }

        /// <summary>
        /// Reads one reply (all its lines) and checks its code.
        /// </summary>
        private string Expect(params int[] expected)
        {
            var reply = new StringBuilder();
            string line;
            do
            {
                line = _reader.ReadLine() ?? throw new IOException("The server closed the connection.");
                reply.Append(line).Append('\n');
            } while (line.Length > 3 && line[3] == '-');

            if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), out var code) || !expected.Contains(code))
            {
                throw new SmtpReplyException(reply.ToString().Trim());
            }
            return reply.ToString();
        }

        private void Close()
        {
            _reader?.Dispose();
            _stream?.Dispose();
            _tcp?.Close();
            _reader = null;
            _stream = null;
            _tcp = null;
        }

        public void Dispose()
        {
            Close();
        }

        private class SmtpReplyException : Exception
        {
            public SmtpReplyException(string reply) : base(reply)
            {
            }
        }
    }
}
