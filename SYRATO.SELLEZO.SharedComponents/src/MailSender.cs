/*
 * Builds three kinds of plain-text notification mails with fixed senders and fixed German texts,
 * and hands each to SendMail, which delivers through MailClient and logs failures instead of
 * rethrowing them. The release-process mail goes to a caller-supplied recipient list, the license
 * mail to one customer, and the general mail to a fixed internal recipient.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using Common.Logging;
using SYRATO.MailServiceClient;
using SYRATO.SELLEZO.OperationContracts_.Shared;

namespace SYRATO.SELLEZO.SharedComponents_;

public class MailSender : IMailSender
{
    private readonly ILog _logger = LogManager.GetLogger<MailSender>();
    private readonly MailClient _mailClient = new MailClient();

    public void SendReleaseProcessStatusMailToSyrato(string? subjectText, string? bodyText, string releaseProcessVersion, string activeReleaseProcessEmailAddresses)
    {
        // With an empty recipient string, nothing is built or sent.
        if (activeReleaseProcessEmailAddresses == string.Empty)
        {
            return;
        }

        // Example: version "2.3" and subject text "gestartet" give "Freigabeprozess 2.3 -
        // gestartet " with a trailing space; a null subject text leaves "Freigabeprozess 2.3 -  ".
        var subject = "Freigabeprozess " + releaseProcessVersion + " - " + subjectText + " ";

        var mail = new MailMessage
        {
            From = new MailAddress("serviceinfo@vendor.example", "OLS (Freigabeprozess)"),
            Subject = subject,
            Body = CreateMailBodyForActiveReleaseProcess(subject, bodyText, releaseProcessVersion)
        };
        // MailAddressCollection.Add(string) accepts several comma-separated addresses; a malformed
        // address throws FormatException here, before SendMail's catch can see it.
        mail.To.Add(activeReleaseProcessEmailAddresses);
        SendMail(mail);
    }

    public void SendLicenseAddedMailToCustomer(string customerEmail)
    {
        var mail = new MailMessage
        {
            From = new MailAddress("support@vendor.example", "CALTEZA//SYRATO Lizenzinformation"),
            Subject = "Ihre neuen CALTEZA//SYRATO Lizenzen stehen zur Verfügung",
            Body = BuildSendLicenseAddedMailToCustomerBody(),
            IsBodyHtml = false
        };
        mail.To.Add(customerEmail);
        SendMail(mail);
    }

    public void SendMailToSyrato(string subjectText, string bodyText)
    {
        var mail = new MailMessage
        {
            From = new MailAddress("serviceinfo@vendor.example", "OLS (Offene Registrierungen)"),
            Subject = subjectText,
            Body = bodyText,
            IsBodyHtml = false
        };
        mail.To.Add("lizenz@vendor.example");
        SendMail(mail);
    }

    /// <summary>
    /// Fixed text with no caller data inserted; it starts with two blank lines.
    /// </summary>
    private string BuildSendLicenseAddedMailToCustomerBody()
    {
        var bodyText = new StringBuilder();
        bodyText.AppendLine("");
        bodyText.AppendLine("");
        bodyText.AppendLine("Liebe CALTEZA//SYRATO-Anwender/innen,");
        bodyText.AppendLine("");
        bodyText.AppendLine("soeben wurden Ihre bestellten Lizenzen bereitgestellt.");
        bodyText.AppendLine("");
        bodyText.AppendLine("Innerhalb der nächsten 24 Stunden stehen diese in Ihrem Lizenzsystem (SELLEZO) zur Verfügung.");
        bodyText.AppendLine("");
        bodyText.AppendLine("");
        bodyText.AppendLine("");
        bodyText.AppendLine("Sollten Sie weitere Fragen zur Lizenzvergabe haben wenden Sie sich bitte an unseren Support.");
        bodyText.AppendLine("");
        bodyText.AppendLine("unter: https://kundenportal.vendor.example/ oder ganz einfach über die Supportanfrage innerhalb der CALTEZA//SYRATO-Anwendungen.");
        bodyText.AppendLine("");
        bodyText.AppendLine("Freundliche Grüße aus Neu-Ulm");
        bodyText.AppendLine("");
        bodyText.AppendLine("Ihr Support-Team der");
        bodyText.AppendLine("Calteza SYRATO GmbH");
        bodyText.AppendLine("");
        return bodyText.ToString();
    }

    /// <summary>
    /// Body layout: the subject line, a blank line, "Version: x", then the caller's text, or
    /// nothing when that text is null.
    /// </summary>
    private string CreateMailBodyForActiveReleaseProcess(string subject, string bodyText, string releaseProcessVersion ) 
    {
        var body = new StringBuilder();
        body.AppendLine(subject);
        body.AppendLine();
        body.AppendLine("Version: " + releaseProcessVersion);
        body.AppendLine(bodyText ?? "");

        return body.ToString();
    }

    /// <summary>
    /// Any exception from the client is logged as a warning and swallowed, so callers cannot tell
    /// whether a mail went out; the returned HTTP status is only traced, not checked.
    /// </summary>
    private void SendMail(MailMessage mailMessage)
    {
        try
        {
            _logger.Trace(m => m("Sending Mail to: {0}", mailMessage.To));
            HttpStatusCode status = _mailClient.SendMail(mailMessage);
            _logger.Trace(m => m("Response of MailService: {0}", status));
        }
        catch (Exception e)
        {
            _logger.Warn(m => m("MailServiceClient threw exception"), e);
        }
    }
}
