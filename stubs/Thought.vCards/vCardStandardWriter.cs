// Stand-in for the Thought.vCards package, which is not served: writes a card as vCard 2.1 text.
using System;
using System.IO;
using System.Text;

namespace Thought.vCards
{
    /// <summary>
    /// Writes BEGIN:VCARD, VERSION:2.1, the filled properties and END:VCARD, one per line (CRLF).
    /// Commas, semicolons and backslashes in values are escaped with a backslash.
    /// </summary>
    public class vCardStandardWriter
    {
        public void Write(vCard card, TextWriter output)
        {
            if (card == null)
                throw new ArgumentNullException(nameof(card));
            if (output == null)
                throw new ArgumentNullException(nameof(output));

            WriteLine(output, "BEGIN:VCARD");
            WriteLine(output, "VERSION:2.1");

            if (!string.IsNullOrEmpty(card.FamilyName) || !string.IsNullOrEmpty(card.GivenName))
            {
                WriteLine(output, "N:" + Escape(card.FamilyName) + ";" + Escape(card.GivenName) + ";;;");
                WriteLine(output, "FN:" + Escape(string.Join(" ", new[] { card.GivenName, card.FamilyName }).Trim()));
            }

            if (!string.IsNullOrEmpty(card.Organization))
                WriteLine(output, "ORG:" + Escape(card.Organization));

            if (!string.IsNullOrEmpty(card.Title))
                WriteLine(output, "TITLE:" + Escape(card.Title));

            foreach (var phone in card.Phones)
                WriteLine(output, "TEL" + GetPhoneTypes(phone.PhoneType) + ":" + Escape(phone.FullNumber));

            foreach (var email in card.EmailAddresses)
                WriteLine(output, "EMAIL;INTERNET:" + Escape(email.Address));

            foreach (var website in card.Websites)
                WriteLine(output, "URL:" + website.Url);

            WriteLine(output, "END:VCARD");
        }

        private static string GetPhoneTypes(vCardPhoneTypes types)
        {
            var builder = new StringBuilder();
            if ((types & vCardPhoneTypes.Cellular) != 0) builder.Append(";CELL");
            if ((types & vCardPhoneTypes.Fax) != 0) builder.Append(";FAX");
            if ((types & vCardPhoneTypes.Home) != 0) builder.Append(";HOME");
            if ((types & vCardPhoneTypes.Work) != 0) builder.Append(";WORK");
            if ((types & vCardPhoneTypes.Voice) != 0) builder.Append(";VOICE");
            return builder.ToString();
        }

        private static string Escape(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;");
        }

        private static void WriteLine(TextWriter output, string line)
        {
            output.Write(line);
            output.Write("\r\n");
        }
    }
}
