/*
 * Object shape of a camt.060.001.03 account-reporting request for XmlSerializer: a group header
 * and one or more reporting requests. Each request names the wanted message, the account by a
 * generic id and currency, and the account owner and servicer as financial institutions.
 */
using System;
using System.Xml.Serialization;
using Core.i20022.head00100101;

namespace Core.i20022.camt06000103
{
    public class Document
    {
        public AccountReportingRequestV03 AcctRptgReq { get; set; }
    }

    public class AccountReportingRequestV03
    {
        public GroupHeader59 GrpHdr { get; set; }

        /// <summary>
        /// Written as repeated RptgReq elements without a wrapper; a null array writes none.
        /// </summary>
        [XmlElement("RptgReq")]
        public ReportingRequest3[] RptgReq { get; set; }
    }

    public class GroupHeader59
    {
        public string MsgId { get; set; }

        public DateTime CreDtTm { get; set; }
    }

    public class ReportingRequest3
    {
        public string ReqdMsgNmId { get; set; }

        public CashAccount24 Acct { get; set; }

        public Party12Choice AcctOwnr { get; set; }

        public BranchAndFinancialInstitutionIdentification5 AcctSvcr { get; set; }
    }

    public class CashAccount24
    {
        public AccountIdentification4Choice Id { get; set; }

        public string Ccy { get; set; }
    }

    public class AccountIdentification4Choice
    {
        public GenericAccountIdentification1 Othr { get; set; }
    }

    public class GenericAccountIdentification1
    {
        public string Id { get; set; }
    }

    public class Party12Choice
    {
        public BranchAndFinancialInstitutionIdentification5 Agt { get; set; }
    }
}
