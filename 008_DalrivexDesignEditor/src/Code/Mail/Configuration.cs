/*
 * Plain holder of SMTP mail settings: server, port, SSL flag, authentication mode, sender,
 * credentials and template file, defaulting to port 25, no authentication and MailTemplate.txt.
 */
namespace Dalrivex.DesignEditor.Code.Mail
{
    public class Configuration
    {
        public bool SslEnabled;
        public ushort Port = 25;
        public string SmtpServerName;
        public AuthMode AuthMethod = AuthMode.None;
        public string From;
        public string Login;
        public string Password;
        public string TemplateFileName = "MailTemplate.txt";

        public enum AuthMode
        {
            Login,
            Auto,
            None
        }
    }

}
