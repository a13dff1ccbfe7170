/*
 * Sends one plain-text mail using SMTP settings read from ProxySettings.INI, which PortalService
 * points at the INI file it loads on start.
 */
using System;
using System.Net.Mail;
using System.Net;

namespace cydavia.PortalClient
{
    public static class MailTools
    {
        /// <summary>
        /// Sends an E-Mail.
        /// </summary>
        /// <param name="from">Sender of the E-Mail message.</param>
        /// <param name="to">Recipient of the E-Mail message.</param>
        /// <param name="subject">Subject line of the E-Mail message.</param>
        /// <param name="message">Body of the E-Mail message.</param>
        public static bool SendMail(string from, string to, string subject, string message)
        {
            try
            {
                MailMessage mm = new MailMessage();
                mm.From = new MailAddress(from);
                mm.To.Add(to);
                mm.Subject = subject;
                mm.Body = message;

                SmtpClient client = new SmtpClient();

                // Empty entries fall back to localhost and port 25; SSL is used only for the exact
                // value "1".
                client.Host = ProxySettings.INI["SMTPServer"] != "" ? ProxySettings.INI["SMTPServer"] : "localhost";
                client.Port = ProxySettings.INI["SMTPPort"] != "" ? int.Parse(ProxySettings.INI["SMTPPort"]) : 25;
                client.EnableSsl = ProxySettings.INI["SMTPSSL"] == "1";

                // Any non-empty SMTPAuth turns on credentials. The stored password is decrypted
                // with DESDecrypt and a fixed passphrase, so it must have been written by
                // DESEncrypt with the same passphrase.
                if (ProxySettings.INI["SMTPAuth"] != "")
                    client.Credentials = new NetworkCredential(
                        ProxySettings.INI["SMTPUser"],
                        Crypting.DESDecrypt(ProxySettings.INI["SMTPPassword"], "<GENERAL_PASSWORD>"));

                client.Send(mm);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a non-numeric SMTPPort, a bad address or a decryption
                // error, is written to the debug log and returned as false.
                Logging.Write(ex.ToString());
                return false;
            }
        }
    }
}
