namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// Row of the view EdrBatchIn: an inward item with its own branch and the sending bank.
    /// </summary>
    public class EdrBatchIn
    {
        public long EdrInId { get; set; }
        public string TransactionId { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        public int LocalInstrument { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string ServiceLevel { get; set; }
        public string CategoryPurpose { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime SettlementDate { get; set; }
        /// <summary>Own branch (EdrIn.OwnBranch) and its bank.</summary>
        public long BranchId { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        public string RoutingNumber { get; set; }
        /// <summary>Sending bank and branch.</summary>
        public string OtherBankCode { get; set; }
        public string OtherBankName { get; set; }
        public string OtherRtNo { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string SenderAccount { get; set; }
        public string SenderName { get; set; }
        public string FilenameItem { get; set; }
        public string CbsTxId { get; set; }
    }
}
