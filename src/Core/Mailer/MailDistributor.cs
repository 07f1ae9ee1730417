/*
 * Builds a plain-text transaction mail from a MailingModel and sends it over SMTP.
 * SendMailToSpecific checks the receiver address and reads the server settings on every call. It
 * then fills the message through Subject and Body and sends it. Failures are logged and reported
 * as false instead of thrown.
 */
namespace Core.Mailer
{
    using System;
    using System.Configuration;
    using System.Net.Mail;
    using System.Text;
    using Core.Utilities;

    /// <summary>
    /// Sends mails over SMTP. The server is given by the appSettings SmtpHost and SmtpPort, the
    /// sender address by SmtpFrom.
    /// </summary>
    public static class MailDistributor
    {
        /// <summary>
        /// Mails the receiver of the model. Returns false, without throwing, when the model has no
        /// address or the mail cannot be sent.
        /// </summary>
        public static bool SendMailToSpecific(MailingModel model, MailingType type, long userId)
        {
            // A missing model or a blank receiver address ends here, before any setting is read,
            // so nothing is logged for it.
            if (model == null || string.IsNullOrWhiteSpace(model.MailReceiverEmailAddress)) return false;

            try
            {
                var host = ConfigurationManager.AppSettings["SmtpHost"];
                // A missing SmtpPort falls back to 25. A non-numeric value throws and lands in the
                // catch below, as does any failure to build or send the message.
                var port = Convert.ToInt32(ConfigurationManager.AppSettings["SmtpPort"] ?? "25");
                var from = ConfigurationManager.AppSettings["SmtpFrom"];

                using (var message = new MailMessage(from, model.MailReceiverEmailAddress))
                using (var client = new SmtpClient(host, port))
                {
                    message.Subject = Subject(type);
                    message.Body = Body(model, type);
                    client.Send(message);
                }
                // userId is used only in this log line.
                Logger.Info(string.Format("Mail {0} sent to {1} (user {2})", type, model.MailReceiverEmailAddress, userId));
                return true;
            }
            catch (Exception ex)
            {
                // The address is known to be non-blank here, because the guard above returned for
                // a blank one.
                Logger.Error("Mail not sent to " + model.MailReceiverEmailAddress + ": " + ex.FullMessage());
                return false;
            }
        }

        private static string Subject(MailingType type)
        {
            switch (type)
            {
                case MailingType.IncomingTransaction:
                    return "RTGS: incoming transaction";
                default:
                    // Other types get the enum name, or its number for an undefined value.
                    return "RTGS: " + type;
            }
        }

        private static string Body(MailingModel m, MailingType type)
        {
            var body = new StringBuilder();
            body.AppendLine("Dear " + m.MailReceiverName + ",");
            body.AppendLine();
            // Only incoming transactions get the credit sentence; every type gets the detail lines
            // below.
            if (type == MailingType.IncomingTransaction)
            {
                body.AppendLine(string.Format("Your account {0} has been credited with {1} {2:N2} through RTGS.",
                    m.MailReceiverAccountNumber, m.TransactionCurrency, m.TransactionAmount));
                body.AppendLine();
            }
            body.AppendLine("Transaction ID: " + m.TransactionId);
            body.AppendLine("Reference: " + m.TransactionReference);
            body.AppendLine("Receiver: " + m.TransactionReceiverName);
            body.AppendLine("Account: " + m.TransactionAccountNumber);
            // N2 follows the current culture, so under en-US 1234.5 becomes 1,234.50.
            body.AppendLine("Amount: " + m.TransactionCurrency + " " + m.TransactionAmount.ToString("N2"));
            body.AppendLine("Sending bank: " + m.BankName);
            body.AppendLine("Sending branch: " + m.BranchName);
            return body.ToString();
        }
    }
}
