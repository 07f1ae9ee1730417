/*
 * Object shape of a camt.007.001.05 modify-transaction request for XmlSerializer: a message header
 * and one or more modifications, each naming a payment by its long business id and giving the new
 * priority. The agents reuse the header's institution classes and take this document's namespace
 * when serialised.
 */
using System;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022.camt00700105
{
    public class Document
    {
        public ModifyTransactionV05 ModfyTx { get; set; }
    }

    public class ModifyTransactionV05
    {
        public MessageHeader1 MsgHdr { get; set; }

        /// <summary>
        /// Each array item is written as its own repeated Mod element with no wrapper element; a
        /// null array writes none.
        /// </summary>
        [XmlElement("Mod")]
        public TransactionModification5[] Mod { get; set; }
    }

    public class MessageHeader1
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class TransactionModification5
    {
        public PaymentIdentification2Choice PmtId { get; set; }

        public PaymentInstruction13 NewPmtValSet { get; set; }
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

    public class PaymentInstruction13
    {
        public Priority1Choice Prty { get; set; }
    }

    public class Priority1Choice
    {
        public string Prtry { get; set; }
    }
}
