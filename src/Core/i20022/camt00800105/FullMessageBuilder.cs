/*
 * Builds an ISO 20022 camt.008.001.05 cancel-transaction request from the caller's values and
 * returns the string that the base class's Build makes from the document and the certificate. The
 * payment is named by its long business id: the transaction id, the interbank settlement date and
 * the two agents' BICs.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.camt00800105
{
    /// <summary>
    /// Builds the cancel-transaction request from the values the caller passes.
    /// </summary>
    public class FullMessageBuilder : MessageBuilderBase
    {
        public FullMessageBuilder(BusinessApplicationHeaderV01 header)
            : base(header, false)
        {
        }

        /// <summary>
        /// The transaction is named by its id, settlement date, this bank as instructing agent and
        /// the settlement system as instructed agent.
        /// </summary>
        public string BuildFullMessage(string bizMsgIdr, string ownBic, string bbBic, string txId, DateTime settDate, X509Certificate2 certificate)
        {
            // The message id reuses the business message identifier. CreDtTm takes local time from
            // DateTime.Now, whereas the header writes its CreDt converted to UTC.
            var document = new Document
            {
                CclTx = new CancelTransactionV05
                {
                    MsgHdr = new MessageHeader1 { MsgId = bizMsgIdr, CreDtTm = DateTime.Now },
                    PmtId = new PaymentIdentification2Choice
                    {
                        LngBizId = new LongPaymentIdentification1
                        {
                            TxId = txId,
                            IntrBkSttlmDt = settDate,
                            InstgAgt = new BranchAndFinancialInstitutionIdentification5
                            {
                                FinInstnId = new FinancialInstitutionIdentification8 { BICFI = ownBic }
                            },
                            InstdAgt = new BranchAndFinancialInstitutionIdentification5
                            {
                                FinInstnId = new FinancialInstitutionIdentification8 { BICFI = bbBic }
                            }
                        }
                    }
                }
            };
            // The definition identifier must name the same message as the Document built above,
            // camt.008.001.05.
            return Build(document, "camt.008.001.05", certificate);
        }
    }
}
