/*
 * Validates address text and routes a message to a provider sender chosen by the end of its From
 * address. Each provider class sets its own SMTP host and port and passes the message on to
 * MailProtocols.
 */
using System;
using System.Net.Mail;

namespace WorkLibrary.MailSender
{
    public class MailGeneral
    {
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            try
            {
                MailAddress addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        public static bool SendMail(string pass, MailMessage mail, EMailProtocolType protocolType)
        {
            bool isSuccess = false;
            // Returns false before any routing when the password is blank, or the message or its
            // From is null.
            if (string.IsNullOrWhiteSpace(pass) || mail?.From == null)
            {
                return isSuccess;
            }
            if (mail.From.Address.EndsWith("gmail.com", StringComparison.OrdinalIgnoreCase))
            {
                isSuccess = MailGoogle.SendMail(pass, mail, EMailProtocolType.Smtp);
            }
            else if (mail.From.Address.EndsWith("rambler.ru", StringComparison.OrdinalIgnoreCase))
            {
                isSuccess = MailRambler.SendMail(pass, mail, EMailProtocolType.Smtp);
            }
            else if (mail.From.Address.EndsWith("mail.ru", StringComparison.OrdinalIgnoreCase))
            {
                isSuccess = MailRu.SendMail(pass, mail, EMailProtocolType.Smtp);
            }
            else if (mail.From.Address.EndsWith("yandex.ru", StringComparison.OrdinalIgnoreCase))
            {
                isSuccess = MailYandex.SendMail(pass, mail, EMailProtocolType.Smtp);
            }
            // Stays false when no suffix matches, so an unknown domain never gets a send attempt.
            return isSuccess;
        }
    }

    public enum EMailProtocolType
    {
        Smtp,
    }
}
