/*
 * Object shape of a camt.008.001.05 cancel-transaction request for XmlSerializer: a message header
 * and the long business id of the one payment to cancel, made of the transaction id, the
 * settlement date and the instructing and instructed agents.
 */
using System;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022.camt00800105
{
    public class Document
    {
        public CancelTransactionV05 CclTx { get; set; }
    }

    public class CancelTransactionV05
    {
        public MessageHeader1 MsgHdr { get; set; }

        public PaymentIdentification2Choice PmtId { get; set; }
    }

    public class MessageHeader1
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class PaymentIdentification2Choice
    {
        public LongPaymentIdentification1 LngBizId { get; set; }
    }

    public class LongPaymentIdentification1
    {
        public string TxId { get; set; }

        /// <summary>
        /// Written as a date only, with the time part dropped.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstgAgt { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstdAgt { get; set; }
    }
}
