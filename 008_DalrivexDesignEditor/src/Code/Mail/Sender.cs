/*
 * Sends a text notification to a list of addresses over SMTP, taking the server, credentials,
 * sender and template path from mail.config in the given folder. The caller's text and the current
 * time are merged into a template file, or into a built-in one-line format when that file is
 * absent. Problems with the configuration, the template or delivery surface as exceptions, mostly
 * MailException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using HigLabo.Net;
using HigLabo.Net.Mail;
using HigLabo.Net.Smtp;

namespace Dalrivex.DesignEditor.Code.Mail
{
    /// <summary>
    /// Send messages
    /// </summary>
    public static class Sender
    {
        /// <summary>
        /// Send message
        /// </summary>
        /// <param name="configurationFolder">The mapped folder of mail.config (~/Configuration/email)</param>
        /// <param name="subject">Message subject</param>
        /// <param name="message">Message text</param>
        public static void Send(string configurationFolder, IEnumerable<string> emails, string subject, string message)
        {
            // The configuration is read on every call, so edits to mail.config apply to the next
            // send; a missing file or malformed XML throws here before any SMTP work.
            var xs = new XmlSerializer(typeof (Configuration));
            Configuration configuration;
            var fileName = Path.Combine(configurationFolder, "mail.config");
            using (var fs = new StreamReader(fileName))
            {
                configuration = xs.Deserialize(fs) as Configuration;
            }

            // Catches a document that deserializes to null or to another type.
            if (configuration == null)
            {
                throw new MailException(string.Format("Mail configuration file {0} corrupted", fileName));
            }

            // A relative name resolves beside mail.config, e.g. "template.txt" becomes that file
            // inside configurationFolder.
            if (!Path.IsPathRooted(configuration.TemplateFileName))
            {
                configuration.TemplateFileName = Path.Combine(configurationFolder, configuration.TemplateFileName);
            }

            using (
                var client = new SmtpClient() 
                {
                    ServerName = configuration.SmtpServerName, Port = (int)configuration.Port, 
                    Ssl = configuration.SslEnabled, UserName = configuration.Login, Password = configuration.Password
                })
            {
                // An AuthMethod value outside these three cases leaves the client's default mode.
                switch (configuration.AuthMethod)
                {
                    case Configuration.AuthMode.None:
                        client.AuthenticateMode = SmtpAuthenticateMode.None;
                        break;
                    case Configuration.AuthMode.Login:
                        client.AuthenticateMode = SmtpAuthenticateMode.Login;
                        break;
                    case Configuration.AuthMode.Auto:
                        client.AuthenticateMode = SmtpAuthenticateMode.Auto;
                        break;
                }

                string data;
                // Only a missing file selects the built-in template; an existing but unreadable
                // one throws.
                if (File.Exists(configuration.TemplateFileName))
                {
                    try
                    {
                        data = File.ReadAllText(configuration.TemplateFileName);
                    }
                    catch (Exception exception)
                    {
                        throw new MailException(string.Format("Unable read template file {0}: {1}",
                                                              configuration.TemplateFileName,
                                                              exception.Message), exception);
                    }
                }
                else
                {
                    data = @"[TIMESTAMP]: [MESSAGE]";
                }

                // [TIMESTAMP] is replaced first, so a literal "[TIMESTAMP]" inside the caller's
                // text reaches the recipients unchanged.
                message = data.Replace(@"[TIMESTAMP]",
                                       DateTime.Now.ToString(@"d MMM yyyy HH:m:s tt zzz", CultureInfo.InvariantCulture))
                              .Replace(@"[MESSAGE]", message);

                var smtpMessage = new SmtpMessage()
                { ContentTransferEncoding = TransferEncoding.Base64, HeaderTransferEncoding = TransferEncoding.Base64
                , Subject = subject, BodyText = message, From = new MailAddress(configuration.From)};

                // All addresses go onto one message; an empty sequence leaves the To list empty.
                foreach (var email in emails)
                {
                    smtpMessage.To.Add(new MailAddress(email));
                }

                var result = client.SendMail(smtpMessage);

                // The client reports failure in the result rather than as an exception, so it is
                // rethrown here with the reported state.
                if (!result.SendSuccessful)
                {
                    throw new MailException(string.Format("Send mail failed on {0}", result.State));
                }
            }
        }
    }
}
