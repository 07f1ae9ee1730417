/*
 * Entity for an outward payment item, keyed by EdrOutId and tied to its sending branch through
 * OwnBranch. The context links Branch through OwnBranch and EdrOutReturn one-to-one, while the
 * receiving branch stays a plain routing-number string with no navigation.
 */
namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// An outward item.
    /// </summary>
    public class EdrOut
    {
        public long EdrOutId { get; set; }
        public string TransactionId { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        /// <summary>0 customer (pacs.008), 1 bank (pacs.009).</summary>
        public int LocalInstrument { get; set; }
        public int AdviceNo { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string CategoryPurpose { get; set; }
        /// <summary>Priority, "0011"/"0030"/"0098".</summary>
        public string ServiceLevel { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime SettlementDate { get; set; }
        /// <summary>Routing number of the receiving branch.</summary>
        public string OtherBranch { get; set; }
        /// <summary>Id of the own (sending) branch.</summary>
        public long OwnBranch { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string SenderName { get; set; }
        public string SenderAccount { get; set; }
        public string MakerName { get; set; }
        public string Purpose { get; set; }
        public string InternetBankingId { get; set; }
        public string RemittanceInfo { get; set; }
        public string InstructionForNextAgent { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }
        public string InstEndToEndId { get; set; }
        /// <summary>T24 id of the parking transfer.</summary>
        public string CbsTxIdParking { get; set; }

        /// <summary>
        /// The context joins this through OwnBranch to the branch's key.
        /// </summary>
        public Branch Branch { get; set; }
        /// <summary>
        /// Null while the item has no return; the return row holds the EdrOutId foreign key.
        /// </summary>
        public EdrOutReturn EdrOutReturn { get; set; }
    }
}
