/*
 * Sends through Gmail's SMTP host on port 587. The first overload builds the MailProtocol, and the
 * second takes a caller's own and forwards it to MailProtocols.SendMail.
 */
using System.Net.Mail;

namespace WorkLibrary.MailSender
{
    public class MailGoogle
    {
        public static bool SendMail(string pass, MailMessage mail, EMailProtocolType protocolType)
        {
            MailProtocol protocol = new MailProtocol {ProtocolType = protocolType, Address = "smtp.gmail.com", Port = 587};
            return SendMail(pass, mail, protocol);
        }
        public static bool SendMail(string pass, MailMessage mail, MailProtocol protocol)
        {
            return MailProtocols.SendMail(pass, mail, protocol);
        }
    }
}
