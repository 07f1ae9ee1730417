/*
 * Object shape of a camt.054.001.04 debit/credit notification for XmlSerializer: a group header,
 * then for each account notification the account id and its entries, each entry holding
 * transaction details with references, parties and dates. Repeated parts are arrays written as
 * repeated elements with no wrapper. Choice elements are either object-typed or carry a choice
 * identifier, so the serializer knows which element name to write.
 */
using System;
using System.Xml.Serialization;

namespace Core.i20022.camt05400104
{
    public class Document
    {
        public BankToCustomerDebitCreditNotificationV04 BkToCstmrDbtCdtNtfctn { get; set; }
    }

    public class BankToCustomerDebitCreditNotificationV04
    {
        public GroupHeader58 GrpHdr { get; set; }

        [XmlElement("Ntfctn")]
        public AccountNotification7[] Ntfctn { get; set; }
    }

    public class GroupHeader58
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class AccountNotification7
    {
        public string Id { get; set; }

        public DateTime CreDtTm { get; set; }

        public CashAccount25 Acct { get; set; }

        [XmlElement("Ntry")]
        public ReportEntry4[] Ntry { get; set; }
    }

    public class CashAccount25
    {
        public AccountIdentification4Choice Id { get; set; }
    }

    public class AccountIdentification4Choice
    {
        /// <summary>
        /// Only a GenericAccountIdentification1 may be set here, and it is written as Othr; any
        /// other type makes serialisation fail, which Build reports through IsError.
        /// </summary>
        [XmlElement("Othr", typeof(GenericAccountIdentification1))]
        public object Item { get; set; }
    }

    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }

    public class ReportEntry4
    {
        public string NtryRef { get; set; }

        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }

        public CreditDebitCode CdtDbtInd { get; set; }

        public EntryStatus2Code Sts { get; set; }

        public DateAndDateTimeChoice ValDt { get; set; }

        [XmlElement("NtryDtls")]
        public EntryDetails3[] NtryDtls { get; set; }
    }

    public class ActiveOrHistoricCurrencyAndAmount
    {
        /// <summary>
        /// The currency code goes in an attribute and the amount in the element text; for example,
        /// Ccy EUR and Value 12.50 are written as an Amt element with attribute Ccy="EUR" and text
        /// 12.50.
        /// </summary>
        [XmlAttribute]
        public string Ccy { get; set; }

        [XmlText]
        public decimal Value { get; set; }
    }

    public enum CreditDebitCode
    {
        CRDT,
        DBIT
    }

    public enum EntryStatus2Code
    {
        /// <summary>
        /// BOOK is the only status this enum can express, so every entry is written as booked.
        /// </summary>
        BOOK
    }

    public class DateAndDateTimeChoice
    {
        /// <summary>
        /// Item is written under the name held in ItemElementName; since Dt is the only name
        /// defined, the value is always written as Dt, as a date with the time dropped.
        /// </summary>
        [XmlElement("Dt", typeof(DateTime), DataType = "date")]
        [XmlChoiceIdentifier("ItemElementName")]
        public DateTime Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType8 ItemElementName { get; set; }
    }

    public enum ItemChoiceType8
    {
        Dt
    }

    public class EntryDetails3
    {
        [XmlElement("TxDtls")]
        public EntryTransaction4[] TxDtls { get; set; }
    }

    public class EntryTransaction4
    {
        public TransactionReferences3 Refs { get; set; }

        public ActiveOrHistoricCurrencyAndAmount Amt { get; set; }

        public CreditDebitCode CdtDbtInd { get; set; }

        public TransactionParties3 RltdPties { get; set; }

        public TransactionDates2 RltdDts { get; set; }
    }

    public class TransactionReferences3
    {
        public string InstrId { get; set; }

        public string EndToEndId { get; set; }

        public string TxId { get; set; }
    }

    public class TransactionParties3
    {
        public PartyIdentification43 InitgPty { get; set; }

        public PartyIdentification43 Dbtr { get; set; }

        public PartyIdentification43 Cdtr { get; set; }
    }

    public class PartyIdentification43
    {
        public string Nm { get; set; }

        public Party11Choice Id { get; set; }
    }

    public class Party11Choice
    {
        [XmlElement("OrgId", typeof(OrganisationIdentification8))]
        public object Item { get; set; }
    }

    public class OrganisationIdentification8
    {
        public string AnyBIC { get; set; }
    }

    public class TransactionDates2
    {
        public DateTime TxDtTm { get; set; }

        /// <summary>
        /// When false, TxDtTm is left out of the XML; when true, it is written with both date and
        /// time.
        /// </summary>
        [XmlIgnore]
        public bool TxDtTmSpecified { get; set; }
    }
}
