namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// An inward item, as the RTGS adapter stores it.
    /// </summary>
    public class EdrIn
    {
        public long EdrInId { get; set; }
        public string TransactionId { get; set; }
        public string MessageId { get; set; }
        public string InstructionId { get; set; }
        public string EndToEndId { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        /// <summary>0 customer (pacs.008), 1 bank (pacs.009).</summary>
        public int LocalInstrument { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string ServiceLevel { get; set; }
        public string CategoryPurpose { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime SettlementDate { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string SenderAccount { get; set; }
        public string SenderName { get; set; }
        /// <summary>Routing number of the sending branch.</summary>
        public string OtherRtNo { get; set; }
        /// <summary>Code of the sending bank.</summary>
        public string OtherBank { get; set; }
        /// <summary>Id of the own (receiving) branch.</summary>
        public long OwnBranch { get; set; }
        public string FilenameItem { get; set; }
        /// <summary>T24 id of the posting.</summary>
        public string CbsTxId { get; set; }

        public Branch Branch { get; set; }
        public Bank Bank { get; set; }
    }
}
