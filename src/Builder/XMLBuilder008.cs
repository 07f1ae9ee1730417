/*
 * Builds ISO 20022 pacs.008 customer credit transfer messages, each made of a business application
 * header and a document, and returns the text produced by FullMessageBuilder. When
 * Settings.SignMessage is set, that text is signed with the own certificate. GenerateXml turns one
 * outgoing EdrBatchOut record into a single-transaction message, and GenerateXmlCsct packs a list
 * of records into one message with a summed group total. GenerateXmlInward builds a message
 * addressed to this bank from plain parameters, taking the debtor and creditor names and the
 * creditor account from the static tables and the shared Random. Each path first looks up the
 * Settings.BangladeshBank and own-bank details in application state and throws if either is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Core.DAL.Entities;
using Core.DAL.EFTModel;
using RtgsWeb.Utilities;
using Core.Utilities;
using Core.i20022.head00100101;
using Core.i20022.pacs00800104;

namespace RtgsWeb.Builder
{
    /// <summary>
    /// The three message builders are static; the static state they share is the name tables and
    /// the Random reached through Draw.
    /// </summary>
    public class XMLBuilder008
    {
        private System.Web.UI.Page dummy = HttpContext.Current.CurrentHandler as System.Web.UI.Page;

        /// <summary>
        /// This single Random is shared by all requests and seeded from the millisecond part of the
        /// clock when the type is first used. System.Random is not thread-safe under concurrent
        /// calls, so each draw goes through Draw, which holds its lock.
        /// </summary>
        static Random rand;
        /// <summary>
        /// Debtor names for GenerateXmlInward; each call picks one entry through Draw.
        /// </summary>
        static readonly string[] Senders;
        /// <summary>
        /// Creditor names for GenerateXmlInward, picked the same way as Senders.
        /// </summary>
        static readonly string[] Recvers;
        /// <summary>
        /// Prefix for creditor accounts generated in GenerateXmlInward; only index 0 is read, so
        /// the array needs at least one entry.
        /// </summary>
        static readonly string[] OurBranch;
        /// <summary>
        /// Runs once before the type is first used, so the tables and the Random exist before any
        /// request reaches Draw.
        /// </summary>
        static XMLBuilder008()
        {
            var now = DateTime.Now;
            // Millisecond ranges from 0 to 999, so the seed takes one of 1000 values.
            rand = new Random(now.Millisecond);
            Senders = new string[] { "Rowan Ellis", "Jordan Blake", "Casey Lindqvist", "Morgan Avery", "Taylor Quinn" };
            Recvers = new string[] { "Riley Hart", "Drew Palmer", "Skyler Moss", "Emery Lane" };
            OurBranch = new string[] { "0020" };
        }

        /// <summary>
        /// Returns a value from minValue up to but not including maxValue, as Random.Next does;
        /// Draw(0, 4) yields 0 to 3, which is always a valid index into a four-entry array.
        /// </summary>
        static int Draw(int minValue, int maxValue)
        {
            // Locks on the Random instance itself, so every caller is serialised on that one
            // object for the duration of a single draw.
            lock (rand) return rand.Next(minValue, maxValue);
        }

        /// <summary>
        /// Converts one outgoing record into a single-transaction message, using priority as the
        /// proprietary service level. Validation, the header, the transaction and the group header
        /// are built inside a try, and its step counter shows which stage failed. Message assembly
        /// and signing come after the try and report their own errors.
        /// </summary>
        public static string GenerateXml(EdrBatchOut edr, string priority, HttpApplicationState application)
        {
            // Declared outside the try so they can be used after it; the catch always throws, so
            // reaching the builder means both were assigned.
            BusinessApplicationHeaderV01 appHeader;
            Document document;
            // Stage marker for error text: 1 during validation, 2 while the application header is
            // built, 7 from the transaction through the group header, and 8 while the document is
            // assembled. For example, a missing receiving-bank settlement account is reported as
            // "Before: 1 :" followed by the message.
            int step = 1;
            try
            {
                // Only the customer local instrument is accepted; any other value stops the build
                // at step 1.
                if (edr.LocalInstrument != (int)Core.Utilities.LocalInstrumentEnum.CUST_TYPE)
                    throw new Exception("Invalid Type. Should be RTGS_SSCT");

                #region Bank And Account Validation

                // The bank lookups read application state through HttpContext.Current rather than
                // the application argument, so they need a live request context.
                var bb = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.BangladeshBank);
                if (bb == null) throw new Exception("Bangladesh Bank Info Not Found");

                var ourInfo = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.GetOwnBankCode());
                if (ourInfo == null) throw new Exception("Own Bank Info Not Found");

                // Own settlement account for the RTGS account type in the record's currency; it
                // becomes DbtrAgtAcct as returned.
                var ourSettAcc = HttpContext.Current.Application.GetOwnAccFromApp(SettAccType.RTGS, edr.Currency);
                // The receiving bank's settlement account is found by currency and the first three
                // characters of the other routing number, so a number starting "123" is looked up
                // under "123". A routing number shorter than three characters makes Substring
                // throw, and the catch reports that as step 1.
                var otherSettAcc = HttpContext.Current.Application.GetOtherAccFromApp(edr.Currency, edr.OtherRoutingNo.Substring(0, 3));
                // A blank or whitespace-only result counts as not found.
                if (string.IsNullOrWhiteSpace(otherSettAcc))
                    throw new Exception("Settlement Acc of Recv Bank Not Found");

                #endregion

                // Step becomes 2, marking header construction.
                step++;

                // The header runs from the own bank's SWIFT code to the Settings.BangladeshBank
                // code after subStringOurs with 8. MsgDefIdr casts LocalInstrument to
                // MessageDefinition and replaces underscores with dots, so pacs_008_001 becomes
                // "pacs.008.001". The identifier and creation date come from the record.
                appHeader = new BusinessApplicationHeaderV01()
                {
                    BizMsgIdr = edr.TransactionId,
                    BizSvc = Constants.BizSvc,
                    CreDt = edr.CreationDate,
                    Fr = new Party9Choice()
                    {
                        Item = new BranchAndFinancialInstitutionIdentification5()
                        {
                            FinInstnId = new FinancialInstitutionIdentification8()
                            {
                                BICFI = ourInfo.SwiftCode
                            }
                        },
                    },
                    To = new Party9Choice()
                    {
                        Item = new BranchAndFinancialInstitutionIdentification5()
                        {
                            FinInstnId = new FinancialInstitutionIdentification8()
                            {
                                BICFI = bb.SwiftCode.subStringOurs(8)
                            }
                        },
                    },
                    MsgDefIdr = ((Core.Utilities.MessageDefinition)edr.LocalInstrument).ToString().Replace('_', '.')

                };

                // Step jumps from 2 to 7, so every failure from here to the group header is
                // reported as step 7.
                step += 5;

                // InstrId and EndToEndId share InstEndToEndId, and TxId reuses TransactionId,
                // which also serves as the header and group message id. The instructed and
                // creditor agents are the other bank and the instructing and debtor agents are
                // this bank; each agent account is one of the two settlement accounts. ChrgBr is
                // parsed case-insensitively from Settings.XmlChargeBearer, and a name that is not
                // in ChargeBearerType1Code makes Enum.Parse throw at step 7.
                var mandate = new CreditTransferTransaction7()
                {
                    PmtId = new PaymentIdentification3()
                    {
                        InstrId = edr.InstEndToEndId,
                        EndToEndId = edr.InstEndToEndId,
                        TxId = edr.TransactionId
                    },
                    PmtTpInf = new PaymentTypeInformation21()
                    {
                        ClrChanl = ClearingChannel2Code.RTGS,
                        ClrChanlSpecified = true,
                        SvcLvl = new ServiceLevel8Choice()
                        {
                            Item = priority,
                            ItemElementName = ItemChoiceType5.Prtry,
                        },
                        LclInstrm = new LocalInstrument2Choice()
                        {
                            Item = ((Core.Utilities.LocalInstrumentEnum)edr.LocalInstrument).ToString(),
                            ItemElementName = ItemChoiceType6.Prtry
                        },
                        CtgyPurp = new CategoryPurpose1Choice()
                        {
                            Item = edr.CategoryPurpose,
                            ItemElementName = ItemChoiceType7.Prtry,
                        }
                    },

                    InstdAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = edr.OtherBankSwiftCode
                        }
                    },
                    CdtrAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = edr.OtherBankSwiftCode
                        },
                        BrnchId = new BranchData2()
                        {
                            Id = edr.OtherRoutingNo
                        }
                    },
                    Cdtr = new PartyIdentification43()
                    {
                        Nm = edr.ReceiverName
                    },
                    CdtrAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = edr.ReceiverAccount
                            }
                        }
                    },
                    CdtrAgtAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = otherSettAcc
                            }
                        }
                    },

                    InstgAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        }
                    },
                    DbtrAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        },
                        BrnchId = new BranchData2()
                        {
                            Id = edr.RoutingNumber
                        }
                    },
                    DbtrAgtAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = ourSettAcc
                            }
                        }
                    },
                    Dbtr = new PartyIdentification43()
                    {
                        Nm = edr.SenderName
                    },
                    DbtrAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = edr.SenderAccount
                            }
                        }
                    },

                    IntrBkSttlmAmt = new ActiveCurrencyAndAmount()
                    {
                        Ccy = edr.Currency,
                        Value = edr.Amount
                    },
                    IntrBkSttlmDt = edr.SettlementDate,
                    IntrBkSttlmDtSpecified = true,
                    ChrgBr = (ChargeBearerType1Code)Enum.Parse(typeof(ChargeBearerType1Code), Settings.XmlChargeBearer, true)
                };

                #region RemittanceInfo & Sender's Reference

                // Null, empty or whitespace-only remittance info leaves RmtInf unset unless the
                // commission-debit block below fills it.
                if (!string.IsNullOrWhiteSpace(edr.RemittanceInfo))
                {
                    // Category purpose is compared as text: the enum's numeric value is written
                    // with "D" and left-padded with zeros to three characters, so a value of 5
                    // matches "005" but never "5".
                    if (edr.CategoryPurpose == Core.Utilities.TransactionCodeRtgs.FCI_CREDIT.ToString("D").PadLeft(3, '0'))
                    {
                        // Ends are trimmed and the text is split on single spaces, so a doubled
                        // space inside produces an empty part that still counts toward the five.
                        var parts = edr.RemittanceInfo.Trim().Split(' ');
                        // Exactly five parts are required; four or six both fail at step 7.
                        if (parts.Count() != 5) throw new Exception("RemittanceInfo doesn't have 5 information");
                        // Regrouped into two unstructured lines, the first three parts and then
                        // the last two: "a b c d e" becomes "a b c" and "d e".
                        mandate.RmtInf = new RemittanceInformation7()
                        {
                            Ustrd = new string[] { string.Format("{0} {1} {2}", parts[0], parts[1], parts[2]), string.Format("{0} {1}", parts[3], parts[4]) }
                        };
                    }
                    else
                    {
                        // Any other purpose keeps the text as one line, untrimmed.
                        mandate.RmtInf = new RemittanceInformation7()
                        {
                            Ustrd = new string[] { edr.RemittanceInfo }
                        };
                    }
                }

                #endregion

                #region Instructions

                if (!string.IsNullOrWhiteSpace(edr.InstructionForNextAgent))
                {
                    // Commission debit is left out here because the block below handles it.
                    if (edr.CategoryPurpose != Core.Utilities.TransactionCodeRtgs.FTI_COMMISION_DEBIT.ToString("D").PadLeft(3, '0'))
                    {
                        mandate.InstrForNxtAgt = new InstructionForNextAgent1[]
                        { 
                            new InstructionForNextAgent1()
                            {
                                InstrInf = edr.InstructionForNextAgent
                            }
                        };
                    }
                }
                // Runs after both blocks and overrides them. For a commission debit, the
                // instruction becomes the first remittance line and the remittance info the
                // second, even when either one is null or blank, and any RmtInf set above is
                // replaced.
                if (edr.CategoryPurpose == Core.Utilities.TransactionCodeRtgs.FTI_COMMISION_DEBIT.ToString("D").PadLeft(3, '0'))
                {
                    mandate.InstrForNxtAgt = null;
                    mandate.RmtInf = new RemittanceInformation7()
                    {
                        Ustrd = new string[] { edr.InstructionForNextAgent, edr.RemittanceInfo, }
                    };
                }

                #endregion

                // NbOfTxs is fixed at "1" to match the single transaction. The group carries no
                // total or settlement date, because the settlement date is set on the transaction
                // itself.
                var grp = new GroupHeader49()
                {
                    MsgId = edr.TransactionId,
                    CreDtTm = edr.CreationDate,
                    NbOfTxs = "1",
                    SttlmInf = new SettlementInstruction1()
                    {
                        SttlmMtd = SettlementMethod1Code.CLRG
                    },
                };

                // Step becomes 8, marking document assembly.
                step++;

                // Creates a one-slot transaction array, which the next line fills.
                document = new Document()
                {
                    FIToFICstmrCdtTrf = new FIToFICustomerCreditTransferV04()
                    {
                        CdtTrfTxInf = new CreditTransferTransaction7[1]
                    }
                };
                document.FIToFICstmrCdtTrf.CdtTrfTxInf[0] = mandate;
                document.FIToFICstmrCdtTrf.GrpHdr = grp;
            }
            catch (Exception ex)
            {
                // Wraps any failure with the stage number; only the original's text, through
                // FullMessage, is carried into the new exception.
                throw new Exception("Before: " + step + " :" + ex.FullMessage());
            }

            // Reached only when the try completed, so the document and header are both set.
            var builder = new FullMessageBuilder(document, appHeader, false);

            // The application argument is read only here, to fetch the own certificate when
            // signing is enabled.
            var message = builder.BuildFullMessage(Settings.SignMessage ? application.GetOwnCertificate() : null);
            // The builder reports failure through IsError and Message. The "XmlBuilder: " prefix
            // sets these errors apart from the staged "Before:" errors.
            if (builder.IsError)
            {
                throw new Exception("XmlBuilder: " + builder.Message);
            }
            return message;
        }

        /// <summary>
        /// Builds one message holding every record in edrList, with header ids taken from the first
        /// record and timestamps from the current time. priorityList is paired with records by
        /// position. There is no try or step counter here, so exceptions reach the caller as
        /// thrown.
        /// </summary>
        public static string GenerateXmlCsct(List<EdrBatchOut> edrList, List<string> priorityList, HttpApplicationState application)
        {

            // A null or empty list is rejected before any lookup.
            if (edrList == null || edrList.Count < 1)
                throw new Exception("List Empty");

            // The first record supplies the header and group message ids, the message definition
            // and the group currency.
            var firstEdr = edrList.First();

            // Summed across all records whatever their currency and reported under the first
            // record's currency; amounts 100 and 250.50 give 350.50.
            decimal ttlAmt = edrList.Sum(a => a.Amount);

            #region Bank And Account Validation

            var bb = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bb == null) throw new Exception("Bangladesh Bank Info Not Found");

            var ourInfo = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ourInfo == null) throw new Exception("Own Bank Info Not Found");

            #endregion

            #region App

            // Unlike the single-record path, BizSvc comes from BizSvcEnum.GENERAL rather than
            // Constants.BizSvc, and CreDt is the current time rather than a record's CreationDate.
            var appHeader = new BusinessApplicationHeaderV01()
            {
                BizMsgIdr = firstEdr.TransactionId,
                BizSvc = BizSvcEnum.GENERAL.ToString(),
                CreDt = DateTime.Now,
                Fr = new Party9Choice()
                {
                    Item = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        }
                    }
                },
                To = new Party9Choice()
                {
                    Item = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = bb.SwiftCode.subStringOurs(8)
                        }
                    }
                },
                MsgDefIdr = ((Core.Utilities.MessageDefinition)firstEdr.LocalInstrument).ToString().Replace('_', '.')
            };

            #endregion

            var document = new Document();
            // Filled in loop order and turned into an array afterwards, so the transaction order
            // matches edrList.
            var cdtTrfTxInf = new List<CreditTransferTransaction7>();
            #region

            // Starts at -1 and is incremented first in each pass, so it equals the current
            // record's index. priorityList needs at least as many entries as edrList, otherwise
            // indexing it throws ArgumentOutOfRangeException.
            int i = -1;
            foreach (var edr in edrList)
            {
                i++;
                // Checked per record, so one wrong record anywhere in the list aborts the whole
                // batch before any message is built.
                if (edr.LocalInstrument != (int)Core.Utilities.LocalInstrumentEnum.CUST_TYPE)
                    throw new Exception("Invalid Type. Should be Customer Type (pacs.008)");


                #region Bank And Account Validation

                // Looked up per record because records can differ in currency and receiving bank;
                // the same three-character routing prefix rule applies as in GenerateXml.
                var ourSettAcc = HttpContext.Current.Application.GetOwnAccFromApp(SettAccType.RTGS, edr.Currency);
                var otherSettAcc = HttpContext.Current.Application.GetOtherAccFromApp(edr.Currency, edr.OtherRoutingNo.Substring(0, 3));


                #endregion

                // Matches the single-record transaction except that the service level is
                // priorityList[i] and no IntrBkSttlmDt is set; the batch settlement date is given
                // once in the group header.
                var mandate = new CreditTransferTransaction7()
                {
                    PmtId = new PaymentIdentification3()
                    {
                        InstrId = edr.InstEndToEndId,
                        EndToEndId = edr.InstEndToEndId,
                        TxId = edr.TransactionId
                    },
                    PmtTpInf = new PaymentTypeInformation21()
                    {
                        ClrChanl = ClearingChannel2Code.RTGS,
                        ClrChanlSpecified = true,
                        SvcLvl = new ServiceLevel8Choice()
                        {
                            Item = priorityList[i],
                            ItemElementName = ItemChoiceType5.Prtry,
                        },
                        LclInstrm = new LocalInstrument2Choice()
                        {
                            Item = ((Core.Utilities.LocalInstrumentEnum)edr.LocalInstrument).ToString(),
                            ItemElementName = ItemChoiceType6.Prtry
                        },
                        CtgyPurp = new CategoryPurpose1Choice()
                        {
                            Item = edr.CategoryPurpose,
                            ItemElementName = ItemChoiceType7.Prtry,
                        }
                    },

                    InstdAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = edr.OtherBankSwiftCode
                        }
                    },
                    CdtrAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = edr.OtherBankSwiftCode
                        },
                        BrnchId = new BranchData2()
                        {
                            Id = edr.OtherRoutingNo
                        }
                    },
                    Cdtr = new PartyIdentification43()
                    {
                        Nm = edr.ReceiverName
                    },
                    CdtrAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = edr.ReceiverAccount
                            }
                        }
                    },
                    CdtrAgtAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = otherSettAcc
                            }
                        }
                    },

                    InstgAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        }
                    },
                    DbtrAgt = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        },
                        BrnchId = new BranchData2()
                        {
                            Id = edr.RoutingNumber
                        }
                    },
                    DbtrAgtAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = ourSettAcc
                            }
                        }
                    },
                    Dbtr = new PartyIdentification43()
                    {
                        Nm = edr.SenderName
                    },
                    DbtrAcct = new CashAccount24()
                    {
                        Id = new AccountIdentification4Choice()
                        {
                            Item = new GenericAccountIdentification1()
                            {
                                Id = edr.SenderAccount
                            }
                        }
                    },

                    IntrBkSttlmAmt = new ActiveCurrencyAndAmount()
                    {
                        Ccy = edr.Currency,
                        Value = edr.Amount
                    },
                    ChrgBr = (ChargeBearerType1Code)Enum.Parse(typeof(ChargeBearerType1Code), Settings.XmlChargeBearer, true)
                };

                cdtTrfTxInf.Add(mandate);
            }
            #endregion

            // NbOfTxs is the record count as text, so three records give "3". The settlement date
            // is the current time, and the total is the sum computed at the start.
            var grp = new GroupHeader49()
            {
                MsgId = firstEdr.TransactionId,
                CreDtTm = DateTime.Now,
                NbOfTxs = edrList.Count + "",
                SttlmInf = new SettlementInstruction1()
                {
                    SttlmMtd = SettlementMethod1Code.CLRG
                },
                IntrBkSttlmDtSpecified = true,
                IntrBkSttlmDt = DateTime.Now,
                TtlIntrBkSttlmAmt = new ActiveCurrencyAndAmount()
                {
                    Ccy = firstEdr.Currency,
                    Value = ttlAmt
                },
            };

            // The transaction array is assigned in one step from the list, so its length always
            // equals the record count.
            document.FIToFICstmrCdtTrf = new FIToFICustomerCreditTransferV04()
            {
                CdtTrfTxInf = cdtTrfTxInf.ToArray()
            };
            document.FIToFICstmrCdtTrf.GrpHdr = grp;
            var builder = new FullMessageBuilder(document, appHeader, false);

            var message = builder.BuildFullMessage(Settings.SignMessage ? application.GetOwnCertificate() : null);
            // The builder's message is thrown without a prefix here, unlike in GenerateXml.
            if (builder.IsError)
                throw new Exception(builder.Message);
            return message;
        }

        /// <summary>
        /// Builds a message in the opposite direction, from the Settings.BangladeshBank code to
        /// this bank, with the debtor at the bank identified by otherBankCode. Amount, the debtor
        /// account and both routing numbers come from the arguments. Names and the creditor account
        /// come from the static tables and Draw. Currency is BDT, the charge bearer is SLEV, and
        /// the settlement time is now. There is no step counter, so lookup and builder failures
        /// propagate directly.
        /// </summary>
        public static string GenerateXmlInward(string otherBankCode, string randId, decimal amount, string otherAcc, DateTime date, string ownRtNo, string otherRtNo, HttpApplicationState application)
        {


            #region Bank And Account Validation

            var bb = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bb == null) throw new Exception("Bangladesh Bank Info Not Found");
            var ourInfo = HttpContext.Current.Application.GetBankDetailFromAppBankList(RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ourInfo == null) throw new Exception("Own Bank Info Not Found");
            // The debtor bank must exist in the application bank list; the error names the code
            // that failed.
            var sender = HttpContext.Current.Application.GetBankDetailFromAppBankList(otherBankCode);
            if (sender == null) throw new Exception("Other Bank Info Not Found:" + otherBankCode);
            #endregion


            // One id from DALUtilities.GetTxId, built from the sender's details, the current time
            // and randId, serves as BizMsgIdr, TxId and the group MsgId.
            var txId = DALUtilities.GetTxId(sender, DateTime.Now, randId);

            // From and To are reversed relative to the outgoing methods. The message definition is
            // fixed at pacs_008_001, which becomes "pacs.008.001".
            var appHeader = new BusinessApplicationHeaderV01()
            {
                BizMsgIdr = txId,
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                Fr = new Party9Choice()
                {
                    Item = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = bb.SwiftCode.subStringOurs(8)
                        }
                    },
                },
                To = new Party9Choice()
                {
                    Item = new BranchAndFinancialInstitutionIdentification5()
                    {
                        FinInstnId = new FinancialInstitutionIdentification8()
                        {
                            BICFI = ourInfo.SwiftCode
                        }
                    },
                },
                MsgDefIdr = Core.Utilities.MessageDefinition.pacs_008_001.ToString().Replace('_', '.')
            };


            // InstrId and EndToEndId are the date formatted as yyyyMMdd followed by randId, so
            // they start with eight digits. The creditor account is OurBranch[0] plus "000" plus a
            // draw from 100000 to 999998, so a four-character prefix gives thirteen characters.
            // Names are drawn from index 0 up to Count minus one. No instructing agent or agent
            // accounts are set.
            var mandate = new CreditTransferTransaction7()
            {
                PmtId = new PaymentIdentification3()
                {
                    InstrId = date.ToString("yyyyMMdd") + randId,
                    EndToEndId = date.ToString("yyyyMMdd") + randId,
                    TxId = txId
                },
                PmtTpInf = new PaymentTypeInformation21()
                {
                    ClrChanl = ClearingChannel2Code.RTGS,
                    ClrChanlSpecified = true,
                    SvcLvl = new ServiceLevel8Choice()
                    {
                        Item = "0011",
                        ItemElementName = ItemChoiceType5.Prtry,
                    },
                    LclInstrm = new LocalInstrument2Choice()
                    {
                        Item = Core.Utilities.LocalInstrumentEnum.CUST_TYPE.ToString(),
                        ItemElementName = ItemChoiceType6.Prtry
                    },
                    CtgyPurp = new CategoryPurpose1Choice()
                    {
                        Item = "001",
                        ItemElementName = ItemChoiceType7.Prtry,
                    }
                },

                InstdAgt = new BranchAndFinancialInstitutionIdentification5()
                {
                    FinInstnId = new FinancialInstitutionIdentification8()
                    {
                        BICFI = ourInfo.SwiftCode
                    }
                },
                CdtrAgt = new BranchAndFinancialInstitutionIdentification5()
                {
                    FinInstnId = new FinancialInstitutionIdentification8()
                    {
                        BICFI = ourInfo.SwiftCode
                    },
                    BrnchId = new BranchData2()
                    {
                        Id = ownRtNo
                    }
                },
                Cdtr = new PartyIdentification43()
                {
                    Nm = Recvers[Draw(0, Recvers.Count())]
                },
                CdtrAcct = new CashAccount24()
                {
                    Id = new AccountIdentification4Choice()
                    {
                        Item = new GenericAccountIdentification1()
                        {
                            Id = OurBranch[0] + "000" + Draw(100000, 999999).ToString()
                        }
                    }
                },

                DbtrAgt = new BranchAndFinancialInstitutionIdentification5()
                {
                    FinInstnId = new FinancialInstitutionIdentification8()
                    {
                        BICFI = sender.SwiftCode
                    },
                    BrnchId = new BranchData2()
                    {
                        Id = otherRtNo
                    }
                },
                Dbtr = new PartyIdentification43()
                {
                    Nm = Senders[Draw(0, Senders.Count())]
                },
                DbtrAcct = new CashAccount24()
                {
                    Id = new AccountIdentification4Choice()
                    {
                        Item = new GenericAccountIdentification1()
                        {
                            Id = otherAcc
                        }
                    }
                },

                IntrBkSttlmAmt = new ActiveCurrencyAndAmount()
                {
                    Ccy = Core.Utilities.Currency.BDT.ToString(),
                    Value = amount
                },
                IntrBkSttlmDt = DateTime.Now,
                IntrBkSttlmDtSpecified = true,
                ChrgBr = ChargeBearerType1Code.SLEV
            };

            // NbOfTxs is "1" for the single transaction; there is no group total, and the
            // settlement date sits on the transaction.
            var grp = new GroupHeader49()
            {
                MsgId = txId,
                CreDtTm = DateTime.Now,
                NbOfTxs = "1",
                SttlmInf = new SettlementInstruction1()
                {
                    SttlmMtd = SettlementMethod1Code.CLRG
                }
            };
            // Same one-slot array pattern as GenerateXml, filled on the next line.
            var document = new Document()
            {
                FIToFICstmrCdtTrf = new FIToFICustomerCreditTransferV04()
                {
                    CdtTrfTxInf = new CreditTransferTransaction7[1]
                }
            };
            document.FIToFICstmrCdtTrf.CdtTrfTxInf[0] = mandate;
            document.FIToFICstmrCdtTrf.GrpHdr = grp;
            var builder = new FullMessageBuilder(document, appHeader, false);

            // Signing follows the same rule as the other builders; builder errors are thrown with
            // the bare message.
            var message = builder.BuildFullMessage(Settings.SignMessage ? application.GetOwnCertificate() : null);
            if (builder.IsError)
                throw new Exception(builder.Message);
            return message;
        }


    }
}
