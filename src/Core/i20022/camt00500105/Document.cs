/*
 * Object shape of a camt.005.001.05 get-transaction request for XmlSerializer: each class becomes
 * an element named after its property, nested from Document down to the payment search. The member
 * BIC reuses the header's institution classes, which take this document's namespace when they are
 * serialised through MessageBuilderBase.
 */
using System;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022.camt00500105
{
    public class Document
    {
        public GetTransactionV05 GetTx { get; set; }
    }

    public class GetTransactionV05
    {
        public MessageHeader9 MsgHdr { get; set; }

        public TransactionQuery4 TxQryDef { get; set; }
    }

    public class MessageHeader9
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }

        public RequestType4Choice ReqTp { get; set; }
    }

    public class RequestType4Choice
    {
        public GenericIdentification1 Prtry { get; set; }
    }

    public class GenericIdentification1
    {
        public string Id { get; set; }
    }

    public class TransactionQuery4
    {
        public TransactionCriteria4Choice TxCrit { get; set; }
    }

    public class TransactionCriteria4Choice
    {
        public TransactionCriteria4 NewCrit { get; set; }
    }

    public class TransactionCriteria4
    {
        public TransactionSearchCriteria4 SchCrit { get; set; }
    }

    public class TransactionSearchCriteria4
    {
        public SystemSearch3 PmtFr { get; set; }

        public PaymentSearch4 PmtSch { get; set; }
    }

    public class SystemSearch3
    {
        public BranchAndFinancialInstitutionIdentification5 MmbId { get; set; }
    }

    public class PaymentSearch4
    {
        public PaymentIdentification2Choice PmtId { get; set; }

        /// <summary>
        /// Written as a date only, with no time or zone.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }

        /// <summary>
        /// XmlSerializer writes IntrBkSttlmDt only when this is true; otherwise the element is left
        /// out, whatever date is set.
        /// </summary>
        [XmlIgnore]
        public bool IntrBkSttlmDtSpecified { get; set; }
    }

    public class PaymentIdentification2Choice
    {
        public string TxId { get; set; }
    }
}
