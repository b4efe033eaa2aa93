/*
 * Sends through Yandex's SMTP host on port 587. One overload builds that protocol, and the other
 * lets a caller supply host and port and forwards them to MailProtocols.SendMail.
 */
using System.Net.Mail;

namespace WorkLibrary.MailSender
{
    public class MailYandex
    {
        public static bool SendMail(string pass, MailMessage mail, EMailProtocolType protocolType)
        {
            MailProtocol protocol = new MailProtocol { ProtocolType = protocolType, Address = "smtp.yandex.ru", Port = 587 };
            return SendMail(pass, mail, protocol);
        }

        public static bool SendMail(string pass, MailMessage mail, MailProtocol protocol)
        {
            return MailProtocols.SendMail(pass, mail, protocol);
        }
    }
}
