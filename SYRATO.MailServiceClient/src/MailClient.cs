using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using Newtonsoft.Json;

namespace SYRATO.MailServiceClient
{
    /// <summary>
    /// Hands mails to the SYRATO mail service: POST {MailServiceAddress}/api/mail with the mail as JSON
    /// (From, To, Cc, Bcc, Subject, Body, IsBodyHtml). The address is the appSetting "MailServiceAddress" of the
    /// SYRATO.config next to the program.
    /// </summary>
    public class MailClient
    {
        public const string MailServiceAddressSettingKey = "MailServiceAddress";

        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public HttpStatusCode SendMail(string to, string subject, string body)
        {
            var mail = new MailMessage { From = new MailAddress("sellezo@vendor.example", "SYRATO SELLEZO"), Subject = subject, Body = body };
            mail.To.Add(to);
            return SendMail(mail);
        }

        /// <summary>
        /// Returns the service's answer; a missing address or an unreachable service throws.
        /// </summary>
        public HttpStatusCode SendMail(MailMessage mailMessage)
        {
            var json = JsonConvert.SerializeObject(new
            {
                From = mailMessage.From?.ToString(),
                To = mailMessage.To.Select(x => x.ToString()).ToArray(),
                CC = mailMessage.CC.Select(x => x.ToString()).ToArray(),
                Bcc = mailMessage.Bcc.Select(x => x.ToString()).ToArray(),
                mailMessage.Subject,
                mailMessage.Body,
                mailMessage.IsBodyHtml
            });
            using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (var response = HttpClient.PostAsync(new Uri(GetMailServiceAddress(), "api/mail"), content).Result)
            {
                return response.StatusCode;
            }
        }

        private static Uri GetMailServiceAddress()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYRATO.config") };
            var address = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings[MailServiceAddressSettingKey]?.Value;
            if (string.IsNullOrWhiteSpace(address))
                throw new InvalidOperationException("Die Adresse des Mail-Dienstes (" + MailServiceAddressSettingKey + ") ist in SYRATO.config nicht gesetzt.");
            return new Uri(address.EndsWith("/") ? address : address + "/");
        }
    }
}
