/*
 * Classes that XmlSerializer turns into a pacs.004 payment return. PmtRtr holds a group header
 * with settlement data, the original group's identity and return reasons, and one TxInf per
 * returned transaction. Each transaction names its return id, the original ids, the returned
 * amount, the agents, the parties with their accounts, and a reference block for the original
 * transaction. Null reference members are left out of the XML. Value-type members are always
 * written unless a matching Specified flag is false.
 */
using System;
using System.Xml.Serialization;

namespace Core.i20022.pacs00400104
{
    public class Document
    {
        public PaymentReturnV04 PmtRtr { get; set; }
    }

    public class PaymentReturnV04
    {
        public GroupHeader54 GrpHdr { get; set; }

        public OriginalGroupHeader2 OrgnlGrpInf { get; set; }

        [XmlElement("TxInf")]
        public PaymentTransaction44[] TxInf { get; set; }
    }

    public class GroupHeader54
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }

        /// <summary>
        /// NbOfTxs is plain text set by the caller; nothing here keeps it in step with the length
        /// of TxInf.
        /// </summary>
        public string NbOfTxs { get; set; }

        public SettlementInstruction1 SttlmInf { get; set; }
    }

    public class SettlementInstruction1
    {
        /// <summary>
        /// SttlmMtd has no Specified flag, so it is always written, and CLRG is its only value.
        /// </summary>
        public SettlementMethod1Code SttlmMtd { get; set; }
    }

    public enum SettlementMethod1Code
    {
        CLRG
    }

    public class OriginalGroupHeader2
    {
        public string OrgnlMsgId { get; set; }

        public string OrgnlMsgNmId { get; set; }

        public DateTime OrgnlCreDtTm { get; set; }

        /// <summary>
        /// Each reason becomes its own RtrRsnInf element with no wrapper, and a null array writes
        /// none.
        /// </summary>
        [XmlElement("RtrRsnInf")]
        public PaymentReturnReason1[] RtrRsnInf { get; set; }
    }

    public class PaymentReturnReason1
    {
        public ReturnReason5Choice Rsn { get; set; }

        [XmlElement("AddtlInf")]
        public string[] AddtlInf { get; set; }
    }

    public class ReturnReason5Choice
    {
        /// <summary>
        /// Only Cd is possible. ItemChoiceType7 has the single value Cd, which is also its default,
        /// so ItemElementName need not be set.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType7 ItemElementName { get; set; }
    }

    public enum ItemChoiceType7
    {
        Cd
    }

    public class PaymentTransaction44
    {
        public string RtrId { get; set; }

        public string OrgnlInstrId { get; set; }

        public string OrgnlEndToEndId { get; set; }

        public string OrgnlTxId { get; set; }

        /// <summary>
        /// Ccy is written as an attribute and Value as the element text. For example, "USD" and
        /// 1250.50 give &lt;RtrdIntrBkSttlmAmt Ccy="USD"&gt;1250.50&lt;/RtrdIntrBkSttlmAmt&gt;.
        /// </summary>
        public ActiveCurrencyAndAmount RtrdIntrBkSttlmAmt { get; set; }

        /// <summary>
        /// DataType "date" writes only the calendar date (yyyy-MM-dd) and drops the time. The
        /// element appears only when IntrBkSttlmDtSpecified is true.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }

        [XmlIgnore]
        public bool IntrBkSttlmDtSpecified { get; set; }

        /// <summary>
        /// ChrgBr is written only when ChrgBrSpecified is true. Otherwise the charge bearer is
        /// omitted, whatever the enum holds.
        /// </summary>
        public ChargeBearerType1Code ChrgBr { get; set; }

        [XmlIgnore]
        public bool ChrgBrSpecified { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstgAgt { get; set; }

        public BranchAndFinancialInstitutionIdentification5 InstdAgt { get; set; }

        public OriginalTransactionReference16 OrgnlTxRef { get; set; }

        public PartyIdentification43 Dbtr { get; set; }

        public CashAccount24 DbtrAcct { get; set; }

        public BranchAndFinancialInstitutionIdentification5 DbtrAgt { get; set; }

        public CashAccount24 DbtrAgtAcct { get; set; }

        public BranchAndFinancialInstitutionIdentification5 CdtrAgt { get; set; }

        public CashAccount24 CdtrAgtAcct { get; set; }

        public PartyIdentification43 Cdtr { get; set; }

        public CashAccount24 CdtrAcct { get; set; }
    }

    public class ActiveCurrencyAndAmount
    {
        [XmlAttribute]
        public string Ccy { get; set; }

        [XmlText]
        public decimal Value { get; set; }
    }

    /// <summary>
    /// Same XML shape as ActiveCurrencyAndAmount, used here only for the original settlement amount
    /// in OrgnlTxRef.
    /// </summary>
    public class ActiveOrHistoricCurrencyAndAmount
    {
        [XmlAttribute]
        public string Ccy { get; set; }

        [XmlText]
        public decimal Value { get; set; }
    }

    /// <summary>
    /// All four ISO codes: the outward return parses the XmlChargeBearer setting into this enum.
    /// </summary>
    public enum ChargeBearerType1Code
    {
        DEBT,
        CRED,
        SHAR,
        SLEV
    }

    public class BranchAndFinancialInstitutionIdentification5
    {
        public FinancialInstitutionIdentification8 FinInstnId { get; set; }

        public BranchData2 BrnchId { get; set; }
    }

    public class FinancialInstitutionIdentification8
    {
        public string BICFI { get; set; }
    }

    public class BranchData2
    {
        public string Id { get; set; }
    }

    public class OriginalTransactionReference16
    {
        public ActiveOrHistoricCurrencyAndAmount IntrBkSttlmAmt { get; set; }

        /// <summary>
        /// Unlike the transaction's own settlement date, this one has no Specified flag, so it is
        /// always written; an unset DateTime comes out as the date of DateTime.MinValue.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime IntrBkSttlmDt { get; set; }

        public PaymentTypeInformation25 PmtTpInf { get; set; }

        /// <summary>
        /// PmtMtd is always written, and TRF is its only value.
        /// </summary>
        public PaymentMethod4Code PmtMtd { get; set; }
    }

    public class PaymentTypeInformation25
    {
        /// <summary>
        /// RTGS is the only clearing channel, and it is written only when ClrChanlSpecified is
        /// true.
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
        /// These choices write Cd, where the pacs.008 and pacs.009 classes write Prtry. A null Item
        /// omits the element.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType8 ItemElementName { get; set; }
    }

    public enum ItemChoiceType8
    {
        Cd
    }

    public class LocalInstrument2Choice
    {
        [XmlElement("Cd", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType9 ItemElementName { get; set; }
    }

    public enum ItemChoiceType9
    {
        Cd
    }

    public class CategoryPurpose1Choice
    {
        [XmlElement("Cd", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType10 ItemElementName { get; set; }
    }

    public enum ItemChoiceType10
    {
        Cd
    }

    public enum PaymentMethod4Code
    {
        TRF
    }

    public class PartyIdentification43
    {
        public string Nm { get; set; }
    }

    public class CashAccount24
    {
        public AccountIdentification4Choice Id { get; set; }
    }

    public class AccountIdentification4Choice
    {
        /// <summary>
        /// Item may hold only a GenericAccountIdentification1, written as Othr with its Id;
        /// XmlSerializer throws when serializing any other type.
        /// </summary>
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }
}
