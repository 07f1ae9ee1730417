namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// Row of the view EdrBatchOut: an outward item with its own branch and the receiving bank/branch.
    /// </summary>
    public class EdrBatchOut
    {
        public long EdrOutId { get; set; }
        public string TransactionId { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        public int LocalInstrument { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string CategoryPurpose { get; set; }
        public string ServiceLevel { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime SettlementDate { get; set; }
        /// <summary>Own branch (EdrOut.OwnBranch) and its bank.</summary>
        public long BranchId { get; set; }
        public string RoutingNumber { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        /// <summary>Receiving bank and branch (from EdrOut.OtherBranch).</summary>
        public string OtherBankCode { get; set; }
        public string OtherBankName { get; set; }
        public string OtherBankSwiftCode { get; set; }
        public string OtherRoutingNo { get; set; }
        public string OtherBranchName { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string SenderAccount { get; set; }
        public string SenderName { get; set; }
        public string Purpose { get; set; }
        public string RemittanceInfo { get; set; }
        public string InstructionForNextAgent { get; set; }
        public string InstEndToEndId { get; set; }
        public string MakerName { get; set; }
        public string CbsTxIdParking { get; set; }
        /// <summary>Not mapped: the names that grid cells show where pages compare them with enum names (Remake, InwardReturn, SendItem055).</summary>
        public string ItemTypeName => ((Core.Utilities.ItemType)ItemType).ToString();
        public string TransactionTypeName => ((Core.Utilities.TransactionTypeRtgs)LocalInstrument).ToString();
    }
}
