/*
 * Fills the camt.005 request tree in one expression from the caller's arguments and hands it to
 * MessageBuilderBase.Build. Build adds the header, signs when a certificate is given, and returns
 * the XML, or null with IsError set. The choice of whether to send the settlement date is fixed
 * per instance, so the requests from one instance either all carry the date or none do.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;
using Core.Utilities;

namespace Core.i20022.camt00500105
{
    /// <summary>
    /// Builds the get-transaction request from the values the caller passes.
    /// </summary>
    public class FullMessageBuilder : MessageBuilderBase
    {
        /// <summary>
        /// Copied into IntrBkSttlmDtSpecified; settDate is still passed in but is dropped from the
        /// XML when this is false.
        /// </summary>
        private readonly bool withSettlementDate;

        /// <param name="withSettlementDate">when true the search also gives the settlement date</param>
        public FullMessageBuilder(BusinessApplicationHeaderV01 header, bool indent, bool withSettlementDate)
            : base(header, indent)
        {
            this.withSettlementDate = withSettlementDate;
        }

        /// <summary>
        /// The request type goes into the message header; the search names the transaction id, the
        /// settlement date and this bank as the sending member.
        /// </summary>
        public string BuildFullMessage(GetTxReqType reqType, string bizMsgIdr, string ownBic, string txId, DateTime settDate, X509Certificate2 certificate)
        {
            // CreDtTm comes from DateTime.Now at build time, in local time, and not from the
            // header's CreDt, so the two timestamps can differ slightly. reqType.ToString()
            // becomes the proprietary request type id.
            var document = new Document
            {
                GetTx = new GetTransactionV05
                {
                    MsgHdr = new MessageHeader9
                    {
                        MsgId = bizMsgIdr,
                        CreDtTm = DateTime.Now,
                        ReqTp = new RequestType4Choice { Prtry = new GenericIdentification1 { Id = reqType.ToString() } }
                    },
                    TxQryDef = new TransactionQuery4
                    {
                        TxCrit = new TransactionCriteria4Choice
                        {
                            NewCrit = new TransactionCriteria4
                            {
                                SchCrit = new TransactionSearchCriteria4
                                {
                                    PmtFr = new SystemSearch3
                                    {
                                        MmbId = new BranchAndFinancialInstitutionIdentification5
                                        {
                                            FinInstnId = new FinancialInstitutionIdentification8 { BICFI = ownBic }
                                        }
                                    },
                                    PmtSch = new PaymentSearch4
                                    {
                                        PmtId = new PaymentIdentification2Choice { TxId = txId },
                                        IntrBkSttlmDt = settDate,
                                        IntrBkSttlmDtSpecified = withSettlementDate
                                    }
                                }
                            }
                        }
                    }
                }
            };
            // The id selects the document namespace
            // urn:iso:std:iso:20022:tech:xsd:camt.005.001.05.
            return Build(document, "camt.005.001.05", certificate);
        }
    }
}
