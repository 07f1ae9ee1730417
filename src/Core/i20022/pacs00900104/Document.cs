/*
 * Classes that XmlSerializer turns into a pacs.009 institution credit transfer. FICdtTrf holds a
 * group header and one CdtTrfTxInf per transfer. Each transfer carries ids, payment type, amount,
 * an optional settlement date, the agents, the debtor and creditor institutions with their
 * accounts, and instructions for the next agent; it has no charge bearer or remittance block. Null
 * members are left out, and Specified flags govern the optional value types.
 */
using System;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022.pacs00900104
{
    public class Document
    {
        public FinancialInstitutionCreditTransferV04 FICdtTrf { get; set; }
    }

    public class FinancialInstitutionCreditTransferV04
    {
        public GroupHeader49 GrpHdr { get; set; }

        [XmlElement("CdtTrfTxInf")]
        public CreditTransferTransaction8[] CdtTrfTxInf { get; set; }
    }

    public class GroupHeader49
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }

        /// <summary>
        /// NbOfTxs is text set by the caller. Unlike the pacs.008 header, this one has no total
        /// amount or settlement date.
        /// </summary>
        public string NbOfTxs { get; set; }

        public SettlementInstruction1 SttlmInf { get; set; }
    }

    public class SettlementInstruction1
    {
        public SettlementMethod1Code SttlmMtd { get; set; }
    }

    public enum SettlementMethod1Code
    {
        CLRG
    }

    /// <summary>
    /// The debtor and creditor are financial institutions here.
    /// </summary>
    public class CreditTransferTransaction8
    {
        public PaymentIdentification3 PmtId { get; set; }

        public PaymentTypeInformation21 PmtTpInf { get; set; }

        public ActiveCurrencyAndAmount IntrBkSttlmAmt { get; set; }

        /// <summary>
        /// Date only, written only when IntrBkSttlmDtSpecified is true.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }

        [XmlIgnore]
        public bool IntrBkSttlmDtSpecified { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstgAgt { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstdAgt { get; set; }

        /// <summary>
        /// Dbtr and Cdtr use the agents' identification type, a BICFI plus an optional branch,
        /// instead of a name.
        /// </summary>
        public BranchAndFinancialInstitutionIdentification5 Dbtr { get; set; }

        public CashAccount24 DbtrAcct { get; set; }

        public BranchAndFinancialInstitutionIdentification5 Cdtr { get; set; }

        public CashAccount24 CdtrAcct { get; set; }

        /// <summary>
        /// Each entry becomes its own InstrForNxtAgt element; a null array writes none.
        /// </summary>
        [XmlElement("InstrForNxtAgt")]
        public InstructionForNextAgent1[] InstrForNxtAgt { get; set; }
    }

    public class PaymentIdentification3
    {
        public string InstrId { get; set; }

        public string EndToEndId { get; set; }

        public string TxId { get; set; }
    }

    public class PaymentTypeInformation21
    {
        /// <summary>
        /// RTGS is the only value, and it is written only when ClrChanlSpecified is true.
        /// </summary>
        public ClearingChannel2Code ClrChanl { get; set; }

        [XmlIgnore]
        public bool ClrChanlSpecified { get; set; }

        public ServiceLevel8Choice SvcLvl { get; set; }

        public LocalInstrument2Choice LclInstrm { get; set; }

        public CategoryPurpose1Choice CtgyPurp { get; set; }
    }

    public enum ClearingChannel2Code
    {
        RTGS
    }

    public class ServiceLevel8Choice
    {
        /// <summary>
        /// Only Prtry can be written; it is ItemChoiceType5's only value and its default. A null
        /// Item writes nothing.
        /// </summary>
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType5 ItemElementName { get; set; }
    }

    public enum ItemChoiceType5
    {
        Prtry
    }

    public class LocalInstrument2Choice
    {
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType6 ItemElementName { get; set; }
    }

    public enum ItemChoiceType6
    {
        Prtry
    }

    public class CategoryPurpose1Choice
    {
        [XmlElement("Prtry", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType7 ItemElementName { get; set; }
    }

    public enum ItemChoiceType7
    {
        Prtry
    }

    /// <summary>
    /// Its own class (the builder aliases it); the branch uses the header's BranchData2.
    /// </summary>
    public class BranchAndFinancialInstitutionIdentification5
    {
        public FinancialInstitutionIdentification8 FinInstnId { get; set; }

        public BranchData2 BrnchId { get; set; }
    }

    public class FinancialInstitutionIdentification8
    {
        public string BICFI { get; set; }
    }

    public class CashAccount24
    {
        public AccountIdentification4Choice Id { get; set; }
    }

    public class AccountIdentification4Choice
    {
        /// <summary>
        /// Only a GenericAccountIdentification1 fits here, written as Othr; other types throw when
        /// serialized.
        /// </summary>
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }

    public class ActiveCurrencyAndAmount
    {
        [XmlAttribute]
        public string Ccy { get; set; }

        /// <summary>
        /// The decimal is written as the element text, with Ccy as an attribute on the same
        /// element.
        /// </summary>
        [XmlText]
        public decimal Value { get; set; }
    }

    public class InstructionForNextAgent1
    {
        public string InstrInf { get; set; }
    }
}
