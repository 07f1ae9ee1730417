/*
 * Builds ISO 20022 pacs.009 financial-institution credit transfer messages for RTGS, each with a
 * head.001 business application header, and returns the finished message text. There are three
 * static entry points: an outgoing transfer from an EdrBatchOut record, an inward transfer from
 * the other bank to this bank built from loose arguments, and a return of a received transfer
 * built from an EdrInReturn. Each one first looks up the Settings.BangladeshBank entry and this
 * bank's entry in the application-level bank list. It then fills the header's From and To parties
 * and builds a single CreditTransferTransaction8 under a group header that declares one
 * transaction. Finally it passes document and header to FullMessageBuilder, which is given this
 * bank's certificate only when Settings.SignMessage is set. A failed bank lookup, a wrong local
 * instrument or a builder error is raised as a plain Exception.
 */
namespace RtgsWeb.Builder
{
    using Core.DAL.EFTModel;
    using Core.DAL.Entities;
    using Core.i20022.head00100101;
    using Core.i20022.pacs00900104;
    using Core.Utilities;
    using RtgsWeb.Utilities;
    using System;
    using System.Web;
    using FinancialInstitutionIdentification8 = Core.i20022.pacs00900104.FinancialInstitutionIdentification8;
    using BranchAndFinancialInstitutionIdentification5 = Core.i20022.pacs00900104.BranchAndFinancialInstitutionIdentification5;

    /// <summary>
    /// Stateless message factory: every shown entry point is static, and each call builds a new
    /// header, document and FullMessageBuilder.
    /// </summary>
    public class XMLBuilder009
    {
        /// <summary>
        /// Builds an outgoing transfer from this bank to the bank named on the record; priority
        /// becomes the proprietary service level, and application is used only to fetch the signing
        /// certificate.
        /// </summary>
        public static String GenerateXml(EdrBatchOut edr, String priority, HttpApplicationState application)
        {
            // Only records whose LocalInstrument equals the pacs_009_001_04_RTGS_FICT value are
            // accepted, since that same value is later turned into both the message definition id
            // and the local instrument code.
            if (edr.LocalInstrument != (int)Core.Utilities.MessageDefinition.pacs_009_001_04_RTGS_FICT)
            {
                throw new Exception("Invalid Type. Should be RTGS_FICT");
            }

            // Lookups read HttpContext.Current.Application rather than the application argument,
            // so a live HTTP request context must exist when this runs.
            var bbDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.BangladeshBank);
            if (bbDetail == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }
            var ownBankDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.GetOwnBankCode());
            if (ownBankDetail == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            // BizMsgIdr, and later TxId and the group MsgId, all carry edr.TransactionId, so one
            // identifier ties header, transaction and group together.
            BusinessApplicationHeaderV01 head = new BusinessApplicationHeaderV01();
            head.BizMsgIdr = edr.TransactionId;
            head.BizSvc = Constants.BizSvc;
            head.CreDt = edr.CreationDate;
            var finInstFrom = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            var branchIdFrom = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstFrom };
            head.Fr = new Party9Choice() { Item = branchIdFrom };
            // The Settings.BangladeshBank SWIFT code goes through subStringOurs(8) before use,
            // while this bank's code is used as stored.
            var finInstTo = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            var branchIdTo = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstTo };
            head.To = new Party9Choice() { Item = branchIdTo };
            // The message definition id is the enum member name with underscores turned into dots,
            // e.g. pacs_009_001_04_RTGS_FICT becomes "pacs.009.001.04.RTGS.FICT".
            head.MsgDefIdr = ((Core.Utilities.MessageDefinition)edr.LocalInstrument).ToString().Replace('_', '.');

            var doc = new Document();
            var cdt = new CreditTransferTransaction8();

            // InstrId and EndToEndId share InstEndToEndId; only TxId carries the transaction id.
            cdt.PmtId = new PaymentIdentification3() { InstrId = edr.InstEndToEndId, EndToEndId = edr.InstEndToEndId, TxId = edr.TransactionId };
            // ClrChanlSpecified must be true or the serializer leaves ClrChanl out; the local
            // instrument text is the name of the LocalInstrumentEnum member with the same numeric
            // value as edr.LocalInstrument.
            cdt.PmtTpInf = new PaymentTypeInformation21()
            {
                ClrChanl = ClearingChannel2Code.RTGS,
                ClrChanlSpecified = true,
                SvcLvl = new ServiceLevel8Choice { Item = priority, ItemElementName = ItemChoiceType5.Prtry },
                LclInstrm = new LocalInstrument2Choice { Item = ((LocalInstrumentEnum)edr.LocalInstrument).ToString(), ItemElementName = ItemChoiceType6.Prtry },
                CtgyPurp = new CategoryPurpose1Choice { Item = edr.CategoryPurpose, ItemElementName = ItemChoiceType7.Prtry }
            };

            // The other bank is both instructed agent and creditor agent, identified only by
            // edr.OtherBankSwiftCode, with its branch given by edr.OtherRoutingNo.
            cdt.InstdAgt = new BranchAndFinancialInstitutionIdentification5() { 
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = edr.OtherBankSwiftCode }
            };

            cdt.Cdtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = edr.OtherBankSwiftCode },
                BrnchId = new BranchData2 { Id = edr.OtherRoutingNo }
            };

            cdt.CdtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = edr.ReceiverAccount } }
            };

            // This bank is both instructing agent and debtor, with the sending branch taken from
            // edr.RoutingNumber.
            cdt.InstgAgt = new BranchAndFinancialInstitutionIdentification5() { 
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode}
            };

            cdt.Dbtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode },
                BrnchId = new BranchData2 { Id = edr.RoutingNumber }
            };

            cdt.DbtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = edr.SenderAccount } }
            };

            cdt.IntrBkSttlmAmt = new ActiveCurrencyAndAmount() { Ccy = edr.Currency, Value = edr.Amount };
            cdt.IntrBkSttlmDt = edr.SettlementDate;
            // Without this flag the settlement date is not written even though it is set.
            cdt.IntrBkSttlmDtSpecified = true;

            // NbOfTxs is fixed at "1" and must agree with the one-element CdtTrfTxInf array filled
            // below.
            var grp = new GroupHeader49()
            {
                MsgId = edr.TransactionId,
                CreDtTm = edr.CreationDate,
                NbOfTxs = "1",
                SttlmInf = new SettlementInstruction1()
                {
                    SttlmMtd = SettlementMethod1Code.CLRG
                }
            };

            // The array is created with one empty slot and filled on the next line; leaving slot 0
            // null would produce a transfer with no transaction.
            doc.FICdtTrf = new FinancialInstitutionCreditTransferV04() { CdtTrfTxInf = new CreditTransferTransaction8[1], GrpHdr = grp };
            doc.FICdtTrf.CdtTrfTxInf[0] = cdt;

            var builder = new FullMessageBuilder(doc, head, false);

            // Passing null as the certificate produces an unsigned message when
            // Settings.SignMessage is off.
            var result = builder.BuildFullMessage(Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            // The builder reports failure through IsError and Message instead of throwing, so the
            // result must not be returned without this check.
            if (builder.IsError)
            {
                throw new Exception(builder.Message);
            }

            return result;
        }

        /// <summary>
        /// Builds a transfer in the opposite direction to GenerateXml: the header runs from the
        /// Settings.BangladeshBank entry to this bank, the other bank is debtor and instructing
        /// agent, and this bank is creditor and instructed agent. Currency is always BDT and dates
        /// come from the current clock.
        /// </summary>
        public static String GenerateXmlInward(String otherBankCode,
            String randId, String ownAccNo, String otherAccNo, Decimal amount, String ownRt, String otherRt, HttpApplicationState application)
        {
            var bbDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.BangladeshBank);
            if (bbDetail == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            var ownBankDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.GetOwnBankCode());
            if (ownBankDetail == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            // The other bank's details are required here because its SWIFT code supplies both the
            // agent BIC and the prefix of the transaction id.
            var otherBankDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, otherBankCode);
            if (otherBankDetail == null)
            {
                throw new Exception("Other Bank Info Not Found:" + otherBankCode);
            }
            // Transaction id is the first four characters of the other bank's SWIFT code, the date
            // as eight digits, the literal "10", then randId; a SWIFT code starting "ABCD" with
            // randId "0001" gives "ABCD" + eight date digits + "10" + "0001". Substring throws if
            // the SWIFT code is shorter than four characters.
            String transId = otherBankDetail.SwiftCode.Substring(0, 4) + DateTime.Now.ToString("yyyyMMdd") + "10" + randId;

            BusinessApplicationHeaderV01 head = new BusinessApplicationHeaderV01();
            head.BizMsgIdr = transId;
            head.BizSvc = Constants.BizSvc;
            head.CreDt = DateTime.Now;
            // From and To are swapped compared with the outgoing builder, so the subStringOurs(8)
            // form now sits on the sender side.
            var finInstFrom = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            var branchIdFrom = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstFrom };
            head.Fr = new Party9Choice() { Item = branchIdFrom };
            var finInstTo = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            var branchIdTo = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstTo };
            head.To = new Party9Choice() { Item = branchIdTo };
            // The message definition is fixed to pacs_009_001_04_RTGS_FICT instead of being read
            // from a record.
            head.MsgDefIdr = MessageDefinition.pacs_009_001_04_RTGS_FICT.ToString().Replace('_', '.');

            var doc = new Document();
            var cdt = new CreditTransferTransaction8();

            // InstrId and EndToEndId are the date plus randId, without the bank prefix and "10"
            // that TxId carries.
            cdt.PmtId = new PaymentIdentification3() { InstrId = DateTime.Now.ToString("yyyyMMdd") + randId, EndToEndId = DateTime.Now.ToString("yyyyMMdd") + randId, TxId = transId };
            // Service level "0011" and category purpose "001" are fixed proprietary codes; the
            // local instrument casts the same FICT value used for the header into
            // LocalInstrumentEnum.
            cdt.PmtTpInf = new PaymentTypeInformation21()
            {
                ClrChanl = ClearingChannel2Code.RTGS,
                ClrChanlSpecified = true,
                SvcLvl = new ServiceLevel8Choice { Item = "0011", ItemElementName = ItemChoiceType5.Prtry },
                LclInstrm = new LocalInstrument2Choice { Item = ((LocalInstrumentEnum)MessageDefinition.pacs_009_001_04_RTGS_FICT).ToString(), ItemElementName = ItemChoiceType6.Prtry },
                CtgyPurp = new CategoryPurpose1Choice { Item = "001", ItemElementName = ItemChoiceType7.Prtry }
            };

            // This bank receives the funds, so ownAccNo and ownRt describe the credit side.
            cdt.InstdAgt = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode }
            };

            cdt.Cdtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode },
                BrnchId = new BranchData2 { Id = ownRt }
            };
            cdt.CdtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = ownAccNo } }
            };

            // The other bank pays, so otherAccNo and otherRt describe the debit side.
            cdt.InstgAgt = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = otherBankDetail.SwiftCode }
            };

            cdt.Dbtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = otherBankDetail.SwiftCode },
                BrnchId = new BranchData2 { Id = otherRt }
            };
            cdt.DbtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = otherAccNo } }
            };

            // The currency code is the name of the Currency.BDT member, and amount is copied
            // unchanged.
            cdt.IntrBkSttlmAmt = new ActiveCurrencyAndAmount() { Ccy = Currency.BDT.ToString(), Value = amount };
            cdt.IntrBkSttlmDt = DateTime.Now;
            cdt.IntrBkSttlmDtSpecified = true;

            var grp = new GroupHeader49()
            {
                MsgId = transId,
                CreDtTm = DateTime.Now,
                NbOfTxs = "1",
                SttlmInf = new SettlementInstruction1()
                {
                    SttlmMtd = SettlementMethod1Code.CLRG
                }
            };

            doc.FICdtTrf = new FinancialInstitutionCreditTransferV04() { CdtTrfTxInf = new CreditTransferTransaction8[1], GrpHdr = grp };
            doc.FICdtTrf.CdtTrfTxInf[0] = cdt;

            var builder = new FullMessageBuilder(doc, head, false);

            var result = builder.BuildFullMessage(Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            if (builder.IsError)
            {
                throw new Exception(builder.Message);
            }

            return result;
        }
        
        /// <summary>
        /// Builds a return of a received transfer: EdrIn1 supplies the payment data that is sent
        /// back, and EdrIn supplies only the transaction id quoted as the /MREF/ reference.
        /// </summary>
        public static String GenerateXmlReturn(EdrInReturn edrRet, HttpApplicationState application)
        {
            var edr = edrRet.EdrIn1;
            var rtPrim = edrRet.EdrIn;

            // The check is on EdrIn1, the record whose fields fill the message, not on EdrIn.
            if (edr.LocalInstrument != (int)Core.Utilities.MessageDefinition.pacs_009_001_04_RTGS_FICT)
            {
                throw new Exception("Invalid Type. Should be RTGS_FICT");
            }

            var bbDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.BangladeshBank);
            if (bbDetail == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }
            var ownBankDetail = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, Settings.GetOwnBankCode());
            if (ownBankDetail == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            BusinessApplicationHeaderV01 head = new BusinessApplicationHeaderV01();
            head.BizMsgIdr = edr.TransactionId;
            // BizSvcRet is used instead of BizSvc and also fills the local instrument below, which
            // marks the message as a return.
            head.BizSvc = Constants.BizSvcRet;
            head.CreDt = edr.CreationDate;
            var finInstFrom = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode };
            var branchIdFrom = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstFrom };
            head.Fr = new Party9Choice() { Item = branchIdFrom };
            var finInstTo = new Core.i20022.head00100101.FinancialInstitutionIdentification8() { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
            var branchIdTo = new Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5() { FinInstnId = finInstTo };
            head.To = new Party9Choice() { Item = branchIdTo };
            head.MsgDefIdr = ((Core.Utilities.MessageDefinition)edr.LocalInstrument).ToString().Replace('_', '.');

            var doc = new Document();
            var cdt = new CreditTransferTransaction8();

            // The received record's instruction, end-to-end and transaction ids are reused as they
            // stand.
            cdt.PmtId = new PaymentIdentification3() { InstrId = edr.InstructionId, EndToEndId = edr.EndToEndId, TxId = edr.TransactionId };
            cdt.PmtTpInf = new PaymentTypeInformation21()
            {
                ClrChanl = ClearingChannel2Code.RTGS,
                ClrChanlSpecified = true,
                SvcLvl = new ServiceLevel8Choice { Item = edr.ServiceLevel, ItemElementName = ItemChoiceType5.Prtry },
                LclInstrm = new LocalInstrument2Choice { Item = Core.Utilities.Constants.BizSvcRet, ItemElementName = ItemChoiceType6.Prtry },
                CtgyPurp = new CategoryPurpose1Choice { Item = edr.CategoryPurpose, ItemElementName = ItemChoiceType7.Prtry }
            };

            // edr.Bank must be loaded, since its SWIFT code names both the instructed agent and
            // the creditor.
            cdt.InstdAgt = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = edr.Bank.SwiftCode }
            };

            cdt.InstgAgt = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode }
            };

            // The parties are the reverse of the received transfer: this bank, which was credited,
            // is the debtor, and the other bank, the original debtor, is the creditor.
            cdt.Dbtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = ownBankDetail.SwiftCode },
                BrnchId = new BranchData2 { Id = edr.Branch.RoutingNumber }
            };

            // The account credited on the received transfer, ReceiverAccount, is the one debited
            // here.
            cdt.DbtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = edr.ReceiverAccount } }
            };

            // The creditor branch is the other bank's routing number on the received record.
            var creditorRoutingNo = edr.OtherRtNo;

            cdt.Cdtr = new BranchAndFinancialInstitutionIdentification5()
            {
                FinInstnId = new FinancialInstitutionIdentification8() { BICFI = edr.Bank.SwiftCode },
                BrnchId = new BranchData2 { Id = creditorRoutingNo }
            };
            // The original sender's account is the one credited by the return.
            cdt.CdtrAcct = new CashAccount24()
            {
                Id = new AccountIdentification4Choice { Item = new GenericAccountIdentification1 { Id = edr.SenderAccount } }
            };

            cdt.IntrBkSttlmAmt = new ActiveCurrencyAndAmount() { Ccy = edr.Currency, Value = edr.Amount };
            cdt.IntrBkSttlmDt = edr.SettlementDate;
            cdt.IntrBkSttlmDtSpecified = true;

            // Four next-agent lines are written in this order: "/RETN/", "/" + code + "/" +
            // reason, "/MREF/" + EdrIn transaction id, and "/TREF/" + EdrIn1 transaction id. The
            // reason is the text two characters past the first colon, or the whole message when
            // there is no colon: code "R1" with message "X: closed" gives "/R1/closed". A colon as
            // the last character makes Substring throw, and a null ReturnMessage throws too.
            cdt.InstrForNxtAgt = new[] {
            new InstructionForNextAgent1() { InstrInf = "/RETN/" },
            new InstructionForNextAgent1() { InstrInf = "/" + edrRet.ReturnCode + "/" + edrRet.ReturnMessage.Substring(edrRet.ReturnMessage.IndexOf(':') < 0 ? 0 : edrRet.ReturnMessage.IndexOf(':')+2) },
            new InstructionForNextAgent1() { InstrInf = "/MREF/" + rtPrim.TransactionId },
            new InstructionForNextAgent1() { InstrInf = "/TREF/" + edr.TransactionId }
            };


            // The group header reuses the returned record's transaction id and creation date
            // instead of fresh values.
            var grp = new GroupHeader49()
            {
                MsgId = edr.TransactionId,
                CreDtTm = edr.CreationDate,
                NbOfTxs = "1",
                SttlmInf = new SettlementInstruction1()
                {
                    SttlmMtd = SettlementMethod1Code.CLRG
                }
            };

            doc.FICdtTrf = new FinancialInstitutionCreditTransferV04() { CdtTrfTxInf = new CreditTransferTransaction8[1], GrpHdr = grp };
            doc.FICdtTrf.CdtTrfTxInf[0] = cdt;

            var builder = new FullMessageBuilder(doc, head, false);

            // Signing and error handling match the other two builders, so a builder error surfaces
            // as an Exception carrying builder.Message.
            var result = builder.BuildFullMessage(Settings.SignMessage ? WebUtilities.GetOwnCertificate(application) : null);
            if (builder.IsError)
            {
                throw new Exception(builder.Message);
            }

            return result;
        }

        private System.Web.UI.Page dummy = System.Web.HttpContext.Current.CurrentHandler as System.Web.UI.Page;
    }
}
