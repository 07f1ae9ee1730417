/*
 * Builds a camt.007.001.05 modify-transaction request that asks to change the priority of one
 * earlier transaction. BuildFullMessage puts the caller's values into a single
 * TransactionModification5 and passes the document to the base Build. Build serialises the
 * document, joins it with the header and signs the result when a certificate is given. Output from
 * this builder is never indented. On failure the result is null, and IsError and Message are set
 * by the base class.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Core.i20022.head00100101;

namespace Core.i20022.camt00700105
{
    /// <summary>
    /// Builds the change-priority request from the values the caller passes.
    /// </summary>
    public class FullMessageBuilder : MessageBuilderBase
    {
        /// <summary>
        /// false: the message is written on one line.
        /// </summary>
        public FullMessageBuilder(BusinessApplicationHeaderV01 header)
            : base(header, false)
        {
        }

        /// <summary>
        /// The transaction is named by its id, settlement date, this bank as instructing agent and
        /// the settlement system as instructed agent; the new priority is sent as a proprietary code.
        /// </summary>
        public string BuildFullMessage(string bizMsgIdr, string ownBic, string bbBic, string txId, DateTime settDate, string priority, X509Certificate2 certificate)
        {
            // MsgId is the caller's bizMsgIdr, and CreDtTm is the local clock at build time; the
            // Mod array has one entry, so each call asks to change only one transaction.
            var document = new Document
            {
                ModfyTx = new ModifyTransactionV05
                {
                    MsgHdr = new MessageHeader1 { MsgId = bizMsgIdr, CreDtTm = DateTime.Now },
                    Mod = new[]
                    {
                        new TransactionModification5
                        {
                            // The transaction is named only through the long business id, and all
                            // four of its parts come from the caller.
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
                            },
                            NewPmtValSet = new PaymentInstruction13 { Prty = new Priority1Choice { Prtry = priority } }
                        }
                    }
                }
            };
            // The document goes into the namespace NamespacePrefix + "camt.007.001.05", next to
            // the header's head.001.001.01 namespace.
            return Build(document, "camt.007.001.05", certificate);
        }
    }
}
