/*
 * Builds ISO 20022 pacs.004.001.04 payment return messages, each a single-transaction
 * PaymentReturnV04 document paired with a business application header. FullMessageBuilder turns
 * each pair into the returned string, signing it with this bank's certificate when
 * Settings.SignMessage is set. GenerateXmlOutRet fills the return from an EdrInReturn, taking
 * original-message fields from its EdrIn and the return's own identifiers and amount from its
 * EdrIn1; its header runs from this bank to the central bank. GenerateXmlInRet returns an EdrOut
 * with fresh identifiers built from the date and a random sequence and a fixed AC01 reason. Bank
 * details come from HttpContext.Current.Application, so both methods need a live request, and
 * every failure surfaces as a plain Exception.
 */
using System;
using System.Web;
using Core;
using Core.DAL.EFTModel;
using Core.i20022.head00100101;
using Core.i20022.pacs00400104;
using Core.Utilities;
using BranchAndFinancialInstitutionIdentification5 = Core.i20022.pacs00400104.BranchAndFinancialInstitutionIdentification5;
using BranchData2 = Core.i20022.pacs00400104.BranchData2;
using Document = Core.i20022.pacs00400104.Document;
using FinancialInstitutionIdentification8 = Core.i20022.pacs00400104.FinancialInstitutionIdentification8;
using FullMessageBuilder = Core.i20022.pacs00400104.FullMessageBuilder;
using GroupHeader54 = Core.i20022.pacs00400104.GroupHeader54;
using HeadBranchAndFinancialInstitutionIdentification5 = Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5;
using HeadFinancialInstitutionIdentification8 = Core.i20022.head00100101.FinancialInstitutionIdentification8;
using OriginalGroupHeader2 = Core.i20022.pacs00400104.OriginalGroupHeader2;
using OriginalTransactionReference16 = Core.i20022.pacs00400104.OriginalTransactionReference16;
using PartyIdentification43 = Core.i20022.pacs00400104.PartyIdentification43;
using PaymentReturnReason1 = Core.i20022.pacs00400104.PaymentReturnReason1;
using PaymentReturnV04 = Core.i20022.pacs00400104.PaymentReturnV04;
using PaymentTransaction44 = Core.i20022.pacs00400104.PaymentTransaction44;
using PaymentTypeInformation25 = Core.i20022.pacs00400104.PaymentTypeInformation25;
using ReturnReason5Choice = Core.i20022.pacs00400104.ReturnReason5Choice;
using ServiceLevel8Choice = Core.i20022.pacs00400104.ServiceLevel8Choice;
using Settings = RtgsWeb.Utilities.Settings;
using SettlementInstruction1 = Core.i20022.pacs00400104.SettlementInstruction1;
using WebUtilities = RtgsWeb.Utilities.WebUtilities;

namespace RtgsWeb.Builder
{
   /// <summary>
   /// Holds no instance state; its only shared state is the static generator, which only
   /// GenerateXmlInRet draws from.
   /// </summary>
   public class XmlBuilder004
   {
      /// <summary>
      /// The generator is seeded once, from the millisecond part of the clock. That seed only
      /// ranges from 0 to 999. It is shared by every call in the process, so it is drawn under its
      /// own lock (System.Random is not thread-safe).
      /// </summary>
      private static readonly Random Rand = new Random(DateTime.Now.Millisecond);
      /// <summary>
      /// edrReturn.EdrIn supplies the original message being returned and edrReturn.EdrIn1 (parent)
      /// supplies the return's ids, amount and date. The application argument is used only to fetch
      /// the signing certificate; the bank lookups read HttpContext.Current.Application.
      /// </summary>
      public static string GenerateXmlOutRet(EdrInReturn edrReturn, HttpApplicationState application)
      {
         var edrIn = edrReturn.EdrIn;
         // This routing number becomes the creditor agent's branch id further down.
         var rtNo = edrIn.Branch.RoutingNumber;
         var parent = edrReturn.EdrIn1;
         // Only a parent whose LocalInstrument is RTGS_SSCT is accepted; any other value throws
         // before any lookup is made.
         if (parent.LocalInstrument != (int)LocalInstrumentEnum.RTGS_SSCT)
         {
            throw new Exception("Invalid Type. Should be RTGS_SSCT");
         }

         // A missing entry for the central bank or for this bank stops the build with an exception
         // rather than emitting an incomplete header.
         var bbDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.BangladeshBank);
         if (bbDetail == null)
         {
            throw new Exception("Bangladesh Bank Info Not Found");
         }

         var bankCoreDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBankCode());
         if (bankCoreDetail == null)
         {
            throw new Exception("Own Bank Info Not Found");
         }

         var bankFiId = new HeadFinancialInstitutionIdentification8 { BICFI = bankCoreDetail.SwiftCode };
         var bankFiiiFrom = new HeadBranchAndFinancialInstitutionIdentification5 { FinInstnId = bankFiId };
         // The central bank BIC goes through subStringOurs(8) for the header, while this bank's
         // BIC is used exactly as stored.
         var bbFiId = new HeadFinancialInstitutionIdentification8 { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
         var bbFiiiTo = new HeadBranchAndFinancialInstitutionIdentification5 { FinInstnId = bbFiId };

         // ownAcc is this bank's TreasuryInv settlement account in the transaction currency and
         // becomes the creditor agent account.
         string ownAcc = WebUtilities.GetOwnAccFromApp(HttpContext.Current.Application,
            SettAccType.TreasuryInv,
            edrIn.Currency);
         // otherAcc is looked up by the first three characters of edrIn.OtherBank; a value shorter
         // than three characters makes Substring throw.
         string otherAcc = WebUtilities.GetOtherAccFromApp(HttpContext.Current.Application,
            edrIn.Currency, edrIn.OtherBank.Substring(0, 3));

         // BizMsgIdr and CreDt reuse the parent's MessageId and CreationDate, so rebuilding the
         // same record yields the same header identifiers.
         var head = new BusinessApplicationHeaderV01
         {
            BizSvc = BizSvcEnum.swift_fincopy.ToString(),
            Fr = new Party9Choice { Item = bankFiiiFrom },
            To = new Party9Choice { Item = bbFiiiTo },
            BizMsgIdr = parent.MessageId,
            CreDt = parent.CreationDate,
            MsgDefIdr = "pacs.004.001.04"
         };

         var doc = new Document();
         var paymentReturn = new PaymentReturnV04();
         doc.PmtRtr = paymentReturn;
         // MsgId is the parent's TransactionId; NbOfTxs is "1" because TxInf below always holds
         // exactly one entry.
         paymentReturn.GrpHdr = new GroupHeader54
         {
            MsgId = parent.TransactionId,
            CreDtTm = parent.CreationDate,
            NbOfTxs = "1",
            SttlmInf = new SettlementInstruction1 { SttlmMtd = SettlementMethod1Code.CLRG }
         };

         // OrgnlMsgNmId is the name of the MessageDefinition member matching the parent's
         // LocalInstrument, with underscores turned into dots; a member named a_b_c would become
         // "a.b.c".
         paymentReturn.OrgnlGrpInf = new OriginalGroupHeader2
         {
            OrgnlMsgId = edrIn.MessageId,
            OrgnlCreDtTm = edrIn.CreationDate,
            OrgnlMsgNmId = ((MessageDefinition) parent.LocalInstrument).ToString().Replace('_', '.'),

            RtrRsnInf = new[]
            {
               new PaymentReturnReason1
               {
                  // The code is wrapped in slashes, so ReturnCode "AC01" becomes "/AC01/".
                  // AddtlInf keeps the text starting two characters past the first colon: "E1:
                  // Closed" has its colon at index 2, so the substring starts at 4 and gives
                  // "Closed". With no colon, the whole message is kept.
                  Rsn = new ReturnReason5Choice {
                     Item = $"/{edrReturn.ReturnCode}/",
                     ItemElementName = ItemChoiceType7.Cd
                  },
                  AddtlInf = new [] { edrReturn.ReturnMessage.Substring(edrReturn.ReturnMessage.IndexOf(':') < 0 ? 0 : edrReturn.ReturnMessage.IndexOf(':') + 2) }
               }
            }
         };

         // The single transaction mixes sources: the returned amount and settlement date come from
         // the parent, while OrgnlTxRef carries edrIn's amount, date, service level, instrument
         // and purpose. ChrgBr is parsed case-insensitively from Settings.XmlChargeBearer, and an
         // unknown name makes Enum.Parse throw. InstgAgt and CdtrAgt are this bank, with CdtrAgt
         // carrying rtNo and ownAcc. InstdAgt is edrIn.Bank, and DbtrAgt is the parent's bank with
         // edrIn.OtherRtNo and otherAcc.
         paymentReturn.TxInf = new PaymentTransaction44[]
         {
            new PaymentTransaction44
            {
               /* INc-01,02,06 */
               RtrId = parent.TransactionId,
               /* BIC11 */
               OrgnlInstrId = edrIn.InstructionId,
               /* INc-04 */
               OrgnlTxId = edrIn.TransactionId,
               /* INc-03 */
               OrgnlEndToEndId = edrIn.EndToEndId,
               RtrdIntrBkSttlmAmt = new ActiveCurrencyAndAmount
               {
                  Ccy = parent.Currency,
                  Value = parent.Amount
               },
               IntrBkSttlmDt = parent.SettlementDate,
               IntrBkSttlmDtSpecified = true,
               ChrgBr = (ChargeBearerType1Code)Enum.Parse(typeof (ChargeBearerType1Code), Settings.XmlChargeBearer, true),
               ChrgBrSpecified = true,

               InstdAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = edrIn.Bank.SwiftCode
                  }
               },

               InstgAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = bankCoreDetail.SwiftCode
                  }
               },
               OrgnlTxRef = new OriginalTransactionReference16
               {
                  IntrBkSttlmAmt = new ActiveOrHistoricCurrencyAndAmount
                  {
                     Ccy = edrIn.Currency,
                     Value = edrIn.Amount
                  },
                  /* INc-03 */
                  IntrBkSttlmDt = edrIn.SettlementDate,
                  PmtTpInf = new PaymentTypeInformation25
                  {
                     ClrChanl = ClearingChannel2Code.RTGS,
                     ClrChanlSpecified = true,
                     /* INc-2.2 */
                     SvcLvl = new ServiceLevel8Choice { Item = edrIn.ServiceLevel, ItemElementName = ItemChoiceType8.Cd },
                     /* INc-2.3 */
                     LclInstrm = new LocalInstrument2Choice
                     {
                        Item = ((LocalInstrumentEnum) edrIn.LocalInstrument).ToString(),
                        ItemElementName = ItemChoiceType9.Cd
                     },
                     /* INc-2.8 */
                     CtgyPurp = new CategoryPurpose1Choice {
                           Item = edrIn.CategoryPurpose,
                           ItemElementName = ItemChoiceType10.Cd
                     }
                  },
                  PmtMtd = PaymentMethod4Code.TRF
               },
               /* BIC12 */
               CdtrAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = bankCoreDetail.SwiftCode
                  },
                  //RTN, Actually should be routing number as for credit.
                  BrnchId = new BranchData2
                  {
                     Id = rtNo
                  }
               },
               /* INc-5.1 */
               Cdtr = new PartyIdentification43 { Nm = edrIn.ReceiverName },
               /* INc-5.2 */
               CdtrAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 { Id = edrIn.ReceiverAccount }
                  }
               },
               /* INc-07 */
               CdtrAgtAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 {Id = ownAcc}
                  }
               },
               /* BIC 11 */
               DbtrAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = parent.Bank.SwiftCode
                  },
                  /* RTN */
                  BrnchId = new BranchData2
                  {
                     Id = edrIn.OtherRtNo
                  }
               },
               /* INc-10.1 */
               Dbtr = new PartyIdentification43 { Nm = edrIn.SenderName },
               DbtrAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 {Id = edrIn.SenderAccount}
                  }
               },
               DbtrAgtAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 { Id = otherAcc }
                  }
               }
            }
         };

         // The certificate is fetched only when signing is enabled; otherwise null is passed.
         var msgBuilder = new FullMessageBuilder(doc, head, false);
         var signedDoc = msgBuilder.BuildFullMessage(certificate: Settings.SignMessage
            ? WebUtilities.GetOwnCertificate(application)
            : null);

         // The builder reports failure through IsError and Message instead of throwing, so this
         // check is what turns a failed build into an exception.
         if (msgBuilder.IsError)
         {
            throw new Exception(msgBuilder.Message);
         }

         // The result is the string produced by the builder, which is signed only when a
         // certificate was passed.
         return signedDoc;
      }



      /// <summary>
      /// Builds a return for an outgoing record using only the parent's fields and the configured
      /// bank data. The reason is always AC01, whatever caused the return.
      /// </summary>
      public static string GenerateXmlInRet(EdrOut parent, HttpApplicationState application)
      {
         var bbDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application,
            Settings.BangladeshBank);
         if (bbDetail == null)
         {
            throw new Exception("Bangladesh Bank Info Not Found");
         }

         var bankCoreDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application,
            Settings.GetOwnBankCode());
         if (bankCoreDetail == null)
         {
            throw new Exception("Own Bank Info Not Found");
         }

         // The counterparty bank is found by the first three characters of parent.OtherBranch; a
         // shorter value makes Substring throw, and an unknown code throws "Other Bank Info Not
         // Found".
         var otherBankDetail = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application,
            parent.OtherBranch.Substring(0, 3));
         if (otherBankDetail == null)
         {
            throw new Exception("Other Bank Info Not Found");
         }

         

         int draw;
         // Next's upper bound is exclusive, so draw falls between 1000 and 99998. Padding to eight
         // digits turns 4521 into "00004521".
         lock (Rand) draw = Rand.Next(1000, 99999);
         var sequenceNo = draw.ToString().PadLeft(8, '0');
         // The id is the first four characters of the other bank's SWIFT code, then the date, the
         // literal "10" and the sequence. For a code starting "ABCD" and draw 4521, that gives
         // "ABCD", eight date digits, "10" and "00004521", which is 22 characters.
         var instructionId = otherBankDetail.SwiftCode.Substring(0, 4) + DateTime.Now.ToString("yyyyMMdd") + "10" + sequenceNo;

         // The header runs from the central bank to this bank, the reverse of GenerateXmlOutRet.
         var bbFiId = new HeadFinancialInstitutionIdentification8 { BICFI = bbDetail.SwiftCode.subStringOurs(8) };
         var bbFiiiFrom = new HeadBranchAndFinancialInstitutionIdentification5 { FinInstnId = bbFiId };

         var bankFiId = new HeadFinancialInstitutionIdentification8 { BICFI = bankCoreDetail.SwiftCode };
         var bankFiiiTo = new HeadBranchAndFinancialInstitutionIdentification5 { FinInstnId = bankFiId };

         // Unlike GenerateXmlOutRet, BizSvc comes from Constants.BizSvc, and the identifier and
         // creation time are generated here rather than copied from a stored record.
         var head = new BusinessApplicationHeaderV01
         {
            BizSvc = Constants.BizSvc,
            Fr = new Party9Choice { Item = bbFiiiFrom },
            To = new Party9Choice { Item = bankFiiiTo },
            BizMsgIdr = instructionId,
            CreDt = DateTime.Now,
            MsgDefIdr = "pacs.004.001.04"
         };

         var doc = new Document();
         var paymentReturn = new PaymentReturnV04();
         doc.PmtRtr = paymentReturn;
         // MsgId shares the sequence number with instructionId but omits the bank prefix and the
         // "10" marker, e.g. eight date digits followed by "00004521".
         paymentReturn.GrpHdr = new GroupHeader54
         {
            MsgId = DateTime.Now.ToString("yyyyMMdd") + sequenceNo,
            CreDtTm = DateTime.Now,
            NbOfTxs = "1",
            SttlmInf = new SettlementInstruction1 { SttlmMtd = SettlementMethod1Code.CLRG }
         };

         // The original message id is the parent's TransactionId, and the message name is derived
         // from its LocalInstrument the same way as in GenerateXmlOutRet.
         paymentReturn.OrgnlGrpInf = new OriginalGroupHeader2
         {
            OrgnlMsgId = parent.TransactionId,
            OrgnlCreDtTm = parent.CreationDate,
            OrgnlMsgNmId = ((MessageDefinition) parent.LocalInstrument).ToString().Replace('_', '.'),

            RtrRsnInf = new[]
            {
               new PaymentReturnReason1
               {
                  // Both the reason code and its text are constants, so every return from this
                  // method states an incorrect account number.
                  Rsn = new ReturnReason5Choice {
                     Item = "/AC01/",
                     ItemElementName = ItemChoiceType7.Cd
                  },
                  AddtlInf = new [] { "IncorrectAccountNumber" }
               }
            }
         };

         // RtrId reuses instructionId, and both OrgnlInstrId and OrgnlEndToEndId take
         // parent.InstEndToEndId. The settlement date is the current time, and the charge bearer
         // is always SLEV rather than the configured one. The roles are reversed from the outgoing
         // record: the other bank is instructing and debtor agent, this bank is instructed and
         // creditor agent, the parent's sender is the creditor and its receiver the debtor. No
         // agent accounts or branch ids are set.
         paymentReturn.TxInf = new PaymentTransaction44[]
         {
            new PaymentTransaction44
            {
               /* INc-01,02,06 */
               RtrId = instructionId,
               /* BIC11 */
               OrgnlInstrId = parent.InstEndToEndId,
               /* INc-04 */
               OrgnlTxId = parent.TransactionId,
               /* INc-03 */
               OrgnlEndToEndId = parent.InstEndToEndId,
               RtrdIntrBkSttlmAmt = new ActiveCurrencyAndAmount
               {
                  Ccy = parent.Currency,
                  Value = parent.Amount
               },
               IntrBkSttlmDt = DateTime.Now,
               IntrBkSttlmDtSpecified = true,
               ChrgBr = ChargeBearerType1Code.SLEV,
               ChrgBrSpecified = true,

               InstdAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = bankCoreDetail.SwiftCode
                  }
               },

               InstgAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = otherBankDetail.SwiftCode
                  }
               },
               OrgnlTxRef = new OriginalTransactionReference16
               {
                  IntrBkSttlmAmt = new ActiveOrHistoricCurrencyAndAmount
                  {
                     Ccy = parent.Currency,
                     Value = parent.Amount
                  },
                  /* INc-03 */
                  IntrBkSttlmDt = parent.SettlementDate,
                  PmtTpInf = new PaymentTypeInformation25
                  {
                     ClrChanl = ClearingChannel2Code.RTGS,
                     ClrChanlSpecified = true,
                     /* INc-2.2 */
                     SvcLvl = new ServiceLevel8Choice { Item = parent.ServiceLevel, ItemElementName = ItemChoiceType8.Cd },
                     /* INc-2.3 */
                     LclInstrm = new LocalInstrument2Choice
                     {
                        Item = ((LocalInstrumentEnum) parent.LocalInstrument).ToString(),
                        ItemElementName = ItemChoiceType9.Cd
                     },
                     /* INc-2.8 */
                     CtgyPurp = new CategoryPurpose1Choice {
                        Item = parent.CategoryPurpose,
                        ItemElementName = ItemChoiceType10.Cd
                     }
                  },
                  PmtMtd = PaymentMethod4Code.TRF
               },
               /* BIC12 */
               CdtrAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = bankCoreDetail.SwiftCode
                  }
               },
               /* INc-5.1 */
               Cdtr = new PartyIdentification43 { Nm = parent.SenderName },
               /* INc-5.2 */
               CdtrAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 { Id = parent.SenderAccount }
                  }
               },
               /* BIC 11 */
               DbtrAgt = new BranchAndFinancialInstitutionIdentification5
               {
                  FinInstnId = new FinancialInstitutionIdentification8
                  {
                     BICFI = otherBankDetail.SwiftCode
                  }
               },
               /* INc-10.1 */
               Dbtr = new PartyIdentification43 { Nm = parent.ReceiverName },
               DbtrAcct = new CashAccount24
               {
                  Id = new AccountIdentification4Choice
                  {
                     Item = new GenericAccountIdentification1 { Id = parent.ReceiverAccount }
                  }
               }
            }
         };

         // Builds and optionally signs the message exactly as GenerateXmlOutRet does.
         var msgBuilder = new FullMessageBuilder(doc, head, false);
         var signedDoc = msgBuilder.BuildFullMessage(certificate: Settings.SignMessage
            ? WebUtilities.GetOwnCertificate(application)
            : null);

         // A failure reported by the builder through IsError is rethrown with the builder's
         // message.
         if (msgBuilder.IsError)
         {
            throw new Exception(msgBuilder.Message);
         }

         // Returns the builder's output, signed only when Settings.SignMessage supplied a
         // certificate.
         return signedDoc;
      }
   }
}
