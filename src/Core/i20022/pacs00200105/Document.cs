/*
 * Classes that XmlSerializer turns into a pacs.002 payment status report. Document wraps one
 * report, which holds a group header, the status of the original group and any number of
 * per-transaction statuses, each with its own status reasons. Each member serializes as an element
 * of its own name, and a null reference member is left out. A bool ending in Specified decides
 * whether the value-type member beside it is written at all.
 */
using System;
using System.Xml.Serialization;

namespace Core.i20022.pacs00200105
{
    public class Document
    {
        public FIToFIPaymentStatusReportV05 FIToFIPmtStsRpt { get; set; }
    }

    public class FIToFIPaymentStatusReportV05
    {
        public GroupHeader53 GrpHdr { get; set; }

        public OriginalGroupHeader1 OrgnlGrpInfAndSts { get; set; }

        /// <summary>
        /// With XmlElement on the array, the entries are written as repeated TxInfAndSts siblings
        /// with no wrapping element, and a null array writes none.
        /// </summary>
        [XmlElement("TxInfAndSts")]
        public PaymentTransaction43[] TxInfAndSts { get; set; }
    }

    public class GroupHeader53
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class OriginalGroupHeader1
    {
        public string OrgnlMsgId { get; set; }

        public string OrgnlMsgNmId { get; set; }

        public DateTime OrgnlCreDtTm { get; set; }

        /// <summary>
        /// While OrgnlCreDtTmSpecified is false, the original creation time is omitted even if
        /// OrgnlCreDtTm holds a value.
        /// </summary>
        [XmlIgnore]
        public bool OrgnlCreDtTmSpecified { get; set; }

        /// <summary>
        /// GrpSts is written only when GrpStsSpecified is true. Left false, the group status is
        /// omitted even though GrpSts still holds ACSP, the enum's first value.
        /// </summary>
        public TransactionGroupStatus3Code GrpSts { get; set; }

        [XmlIgnore]
        public bool GrpStsSpecified { get; set; }

        [XmlElement("StsRsnInf")]
        public StatusReasonInformation9[] StsRsnInf { get; set; }
    }

    public class StatusReasonInformation9
    {
        public StatusReason6Choice Rsn { get; set; }

        [XmlElement("AddtlInf")]
        public string[] AddtlInf { get; set; }
    }

    public class StatusReason6Choice
    {
        /// <summary>
        /// ItemElementName names the element written for Item. Its only value, Cd, is also its
        /// default, so Item is always written as Cd, and a null Item writes no element.
        /// </summary>
        [XmlElement("Cd", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType4 ItemElementName { get; set; }
    }

    public enum ItemChoiceType4
    {
        Cd
    }

    public class PaymentTransaction43
    {
        public string OrgnlInstrId { get; set; }

        public string OrgnlEndToEndId { get; set; }

        public string OrgnlTxId { get; set; }

        public TransactionIndividualStatus3Code TxSts { get; set; }

        /// <summary>
        /// The individual status is written only when TxStsSpecified is true.
        /// </summary>
        [XmlIgnore]
        public bool TxStsSpecified { get; set; }

        [XmlElement("StsRsnInf")]
        public StatusReasonInformation9[] StsRsnInf { get; set; }
    }

    public enum TransactionGroupStatus3Code
    {
        ACSP,
        PART,
        RJCT,
        ACWP,
        ACWC,
        CANC
    }

    public enum TransactionIndividualStatus3Code
    {
        NorChc,
        Rsnd,
        CanReq,
        CanCom,
        OthRsn
    }
}
