namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// One entry of a balance report (BalanceId = BankAccountBalance052.Id).
    /// </summary>
    public class BankAccountEntry052
    {
        public long Id { get; set; }
        public long BalanceId { get; set; }
        public DateTime EntryTime { get; set; }
        public string TransactionId { get; set; }
        /// <summary>"CRDT" or "DBIT".</summary>
        public string CrDr { get; set; }
        public decimal Amount { get; set; }
        public string Reference { get; set; }
    }
}
