/*
 * Command-line entry that checks the argument count and both addresses, then builds one
 * MailMessage from them. With five arguments it sends through MailGeneral; with seven it passes
 * args[5] as host and args[6] as port to MailGoogle. The exit code is 0 when the mail was sent, 1
 * when it was not, and 2 on a wrong argument count or an invalid address.
 */
using System;
using System.Net.Mail;

namespace WorkLibrary.MailSender.Example
{
    /// <summary>
    /// Sends one mail: by the sender's provider, or through the given host and port.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 5 && args.Length != 7)
            {
                Console.WriteLine("Usage: Example.exe SENDER PASSWORD RECIPIENT SUBJECT BODY [HOST PORT]");
                return 2;
            }
            // The sender is tested first, so when both addresses are invalid only the sender is
            // named.
            string invalid = !MailGeneral.IsValidEmail(args[0]) ? "sender " + args[0]
                : !MailGeneral.IsValidEmail(args[2]) ? "recipient " + args[2] : null;
            if (invalid != null)
            {
                Console.WriteLine("The " + invalid + " is not a valid address.");
                return 2;
            }
            MailMessage mail = new MailMessage(args[0], args[2], args[3], args[4]);
            bool isSent = args.Length == 5
                ? MailGeneral.SendMail(args[1], mail, EMailProtocolType.Smtp)
                : MailGoogle.SendMail(args[1], mail, new MailProtocol(args[5], int.Parse(args[6]), EMailProtocolType.Smtp));
            Console.WriteLine(isSent ? "The mail was sent." : "The mail was not sent.");
            return isSent ? 0 : 1;
        }
    }
}
