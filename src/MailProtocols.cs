/*
 * Performs the SMTP send for every provider class. Bad arguments return false. Otherwise it opens
 * an SSL client, logs in as the From address with the password, and shows any exception in a
 * message box.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace WorkLibrary.MailSender
{
    internal static class MailProtocols
    {
        internal static bool SendMail(string pass, MailMessage mail, MailProtocol protocol)
        {
            if (string.IsNullOrEmpty(pass) || mail == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(protocol.Address) || protocol.Port < 0)
            {
                return false;
            }
            try
            {
                SmtpClient client = null;
                // Only Smtp creates a client. Any other type leaves client null and falls through
                // to return false.
                switch (protocol.ProtocolType)
                {
                    case EMailProtocolType.Smtp:
                        client = new SmtpClient(protocol.Address, protocol.Port);
                        break;
                }
                if (client != null)
                {
                    using (client)
                    {
                        client.Credentials = new NetworkCredential(mail.From.Address, pass);
                        client.EnableSsl = true;
                        // The encodings are set on the caller's own MailMessage, so they stay
                        // after the call.
                        mail.SubjectEncoding = Encoding.UTF8;
                        mail.BodyEncoding = Encoding.UTF8;
                        client.Send(mail);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is shown to the user instead of being thrown, and the method then
                // returns false.
                MessageBox.Show(ex.ToString());
            }
            return false;
        }
    }
}
