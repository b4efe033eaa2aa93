/*
 * xUnit tests that call the library's SendMail methods and then look for the sent mail among the
 * files in the directory named by STUB_MAIL, matching it by its decoded Subject header. Every
 * subject gets a fresh GUID, so a test finds only its own mail. A static handler on
 * Application.Idle closes every open form and counts it. This lets tests check that a quiet
 * failure shows no box, while a wrong password shows one. AssertSent and AssertNotSent wrap a send
 * delegate with these checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace WorkLibrary.MailSender.Tests
{
    /// <summary>
    /// Sends through the stand-in SMTP server that stubs/run starts; its accounts are in stubs/accounts.
    /// </summary>
    public class MailSenderTests
    {
        /// <summary>
        /// Static and shared by every test; tests read it before and after a send and compare the
        /// two values.
        /// </summary>
        private static int boxesShown;

        static MailSenderTests()
        {
            // Closes each message box that the library shows, and counts it.
            Application.Idle += (sender, e) =>
            {
                // ToArray copies the open forms first, because closing a form removes it from
                // Application.OpenForms, which must not change while it is enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    form.Close();
                    boxesShown++;
                }
            };
        }

        private static MailMessage NewMail(string from, string subject = "Test", string body = "Hello")
        {
            // The GUID in N format adds 32 hex digits, so Received cannot match a mail stored by
            // an earlier run or another test.
            return new MailMessage(from, "friend@example.org", subject + " " + Guid.NewGuid().ToString("N"), body);
        }

        /// <summary>
        /// A header of a stored mail, with a UTF-8 encoded word decoded.
        /// </summary>
        private static string Header(string text, string name)
        {
            // Matches the first line starting with the name, a colon and a space. The optional \r
            // lets CRLF lines match, since $ in Multiline mode stops only before \n. A missing
            // header gives an empty string.
            string value = Regex.Match(text, "^" + name + ": (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value;
            // Only a value that is one whole Q-encoded word with lowercase utf-8 is decoded; any
            // other value is returned as it is.
            Match word = Regex.Match(value, @"^=\?utf-8\?Q\?(.*)\?=$");
            if (!word.Success)
            {
                return value;
            }
            // An underscore stands for a space and =XX for one byte in uppercase hex; each byte
            // first becomes one char, so =D0 becomes char 0xD0.
            string bytes = Regex.Replace(word.Groups[1].Value.Replace('_', ' '), "=([0-9A-F]{2})",
                m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
            // The chars go back to the same bytes through code page 28591, and those bytes are
            // read as UTF-8, so =D0=A2 yields one Cyrillic letter.
            return Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(bytes));
        }

        /// <summary>
        /// What the stand-in stored under the subject of the mail, or null.
        /// </summary>
        private static string Received(MailMessage mail)
        {
            // Reads each stored file and returns the first whose Subject equals the mail's
            // subject. Non-ASCII subjects match only because Header decodes them.
            return Directory.GetFiles(Environment.GetEnvironmentVariable("STUB_MAIL")).Select(File.ReadAllText)
                .FirstOrDefault(text => Header(text, "Subject") == mail.Subject);
        }

        private static string AssertSent(Func<MailMessage, bool> send, MailMessage mail, string serverName)
        {
            Assert.True(send(mail));
            string text = Received(mail);
            Assert.NotNull(text);
            // The server name tells which host the library picked; the login and From checks tie
            // the send to the sender's address.
            Assert.Equal(serverName, Header(text, "X-Stub-Server-Name"));
            Assert.Equal(mail.From.Address, Header(text, "X-Stub-Login"));
            Assert.Equal(mail.From.Address, Header(text, "From"));
            return text;
        }

        private static void AssertNotSent(Func<MailMessage, bool> send, MailMessage mail)
        {
            int boxes = boxesShown;
            Assert.False(send(mail));
            Assert.Equal(boxes, boxesShown);
            // A null mail has no subject to search for, so the stored-mail check is skipped.
            if (mail != null)
            {
                Assert.Null(Received(mail));
            }
        }

        [Fact]
        public void IsValidEmail_AcceptsOnlyAPlainAddress()
        {
            Assert.True(MailGeneral.IsValidEmail("anna@gmail.com"));
            foreach (string email in new[] { null, "", "  ", "anna.gmail.com", "Anna <anna@gmail.com>" })
            {
                Assert.False(MailGeneral.IsValidEmail(email));
            }
        }

        [Fact]
        public void MailGeneral_SendsThroughTheSendersProvider()
        {
            AssertSent(mail => MailGeneral.SendMail("gmail-pass", mail, EMailProtocolType.Smtp), NewMail("anna@gmail.com"), "smtp.gmail.com");
            AssertSent(mail => MailGeneral.SendMail("yandex-pass", mail, EMailProtocolType.Smtp), NewMail("gleb@yandex.ru"), "smtp.yandex.ru");
            // The mixed-case Mail.RU must still reach smtp.mail.ru, so the domain has to be
            // matched regardless of case.
            AssertSent(mail => MailGeneral.SendMail("mailru-pass", mail, EMailProtocolType.Smtp), NewMail("vera@Mail.RU"), "smtp.mail.ru");
        }

        [Fact]
        public void MailGeneral_GivesFalseWithoutSending()
        {
            // The cases are a domain with no known provider, a blank password, a null mail and an
            // empty MailMessage. Each must return false with no box and no stored mail.
            AssertNotSent(mail => MailGeneral.SendMail("gmail-pass", mail, EMailProtocolType.Smtp), NewMail("anna@example.org"));
            AssertNotSent(mail => MailGeneral.SendMail("  ", mail, EMailProtocolType.Smtp), NewMail("anna@gmail.com"));
            AssertNotSent(mail => MailGeneral.SendMail("gmail-pass", mail, EMailProtocolType.Smtp), null);
            AssertNotSent(mail => MailGeneral.SendMail("gmail-pass", mail, EMailProtocolType.Smtp), new MailMessage());
        }

        [Fact]
        public void Providers_SendToTheirOwnHosts()
        {
            AssertSent(mail => MailRambler.SendMail("rambler-pass", mail, EMailProtocolType.Smtp), NewMail("boris@rambler.ru"), "smtp.rambler.ru");
            AssertSent(mail => MailRu.SendMail("mailru-pass", mail, EMailProtocolType.Smtp), NewMail("vera@mail.ru"), "smtp.mail.ru");
        }

        [Fact]
        public void OwnServer_SendsSubjectAndBodyInUtf8()
        {
            string text = AssertSent(mail => MailGoogle.SendMail("gmail-pass", mail, new MailProtocol("localhost", 587, EMailProtocolType.Smtp)),
                NewMail("anna@gmail.com", "Тест", "Привет, мир"), "localhost");
            Assert.Contains("charset=utf-8", text);
            // The body starts after the first blank line ending the headers, and is expected as
            // base64 of the UTF-8 text.
            string body = text.Substring(text.IndexOf("\r\n\r\n") + 4);
            Assert.Equal("Привет, мир", Encoding.UTF8.GetString(Convert.FromBase64String(body)));
        }

        [Fact]
        public void OwnServer_GivesFalseForEmptyHostOrNegativePort()
        {
            AssertNotSent(mail => MailYandex.SendMail("yandex-pass", mail, new MailProtocol("", 587, EMailProtocolType.Smtp)), NewMail("gleb@yandex.ru"));
            AssertNotSent(mail => MailYandex.SendMail("yandex-pass", mail, new MailProtocol("localhost", -1, EMailProtocolType.Smtp)), NewMail("gleb@yandex.ru"));
        }

        [Fact]
        public void WrongPassword_ShowsAMessageBoxAndGivesFalse()
        {
            MailMessage mail = NewMail("anna@gmail.com");
            int boxes = boxesShown;
            // Unlike the quiet failures above, a rejected login is expected to show exactly one
            // box.
            Assert.False(MailGoogle.SendMail("wrong-pass", mail, EMailProtocolType.Smtp));
            Assert.Equal(boxes + 1, boxesShown);
            Assert.Null(Received(mail));
        }
    }
}
