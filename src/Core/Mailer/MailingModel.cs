/*
 * Carries the values that MailDistributor puts into a transaction mail: the transaction details
 * for the body and the receiver's name, account and address.
 */
namespace Core.Mailer
{
    /// <summary>What a transaction mail tells its receiver.</summary>
    public class MailingModel
    {
        public string TransactionId { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string TransactionReceiverName { get; set; }
        public string TransactionAccountNumber { get; set; }
        public string TransactionReference { get; set; }
        public decimal TransactionAmount { get; set; }
        public string TransactionCurrency { get; set; }
        public string MailReceiverName { get; set; }
        public string MailReceiverAccountNumber { get; set; }
        /// <summary>
        /// SendMailToSpecific returns false without sending when this is null or blank.
        /// </summary>
        public string MailReceiverEmailAddress { get; set; }
    }
}
