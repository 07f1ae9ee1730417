using System;
using System.Security.Cryptography.X509Certificates;
using Core.DAL.Entities;
using Core.i20022.camt06000103;
using Core.i20022.head00100101;
using Core.Utilities;

namespace Core.Builder
{
    /// <summary>
    /// Builds the camt.060 account-reporting request that asks the settlement system for the
    /// balance of this bank's settlement account in one currency.
    /// </summary>
    public class XmlBuilderCamt060
    {
        /// <summary>
        /// The message the request asks for: the account report.
        /// </summary>
        private const string RequestedMessage = "camt.052.001.04";

        /// <summary>
        /// Returns the full message, signed when a certificate is given. It throws if the builder
        /// reports an error.
        /// </summary>
        public static string GenerateXml(string msgId, string currency, string accountNo, BankDetail bbBank, BankDetail ownBank, X509Certificate2 certificate)
        {
            var header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice { Item = Agent(ownBank.SwiftCode) },
                To = new Party9Choice { Item = Agent(bbBank.SwiftCode.subStringOurs(8)) },
                BizMsgIdr = msgId,
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.060.001.03"
            };

            var document = new Document
            {
                AcctRptgReq = new AccountReportingRequestV03
                {
                    GrpHdr = new GroupHeader59 { MsgId = msgId, CreDtTm = DateTime.Now },
                    RptgReq = new[]
                    {
                        new ReportingRequest3
                        {
                            ReqdMsgNmId = RequestedMessage,
                            Acct = new CashAccount24
                            {
                                Id = new AccountIdentification4Choice { Othr = new GenericAccountIdentification1 { Id = accountNo } },
                                Ccy = currency
                            },
                            AcctOwnr = new Party12Choice { Agt = Agent(ownBank.SwiftCode) },
                            AcctSvcr = Agent(bbBank.SwiftCode.subStringOurs(8))
                        }
                    }
                }
            };

            var builder = new FullMessageBuilder(document, header, false);
            var xml = builder.BuildFullMessage(certificate);
            if (builder.IsError)
                throw new Exception(builder.Message);
            return xml;
        }

        private static BranchAndFinancialInstitutionIdentification5 Agent(string bic)
        {
            return new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = new FinancialInstitutionIdentification8 { BICFI = bic }
            };
        }
    }
}
