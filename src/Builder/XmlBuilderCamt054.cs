/*
 * Builds ISO 20022 camt.054.001.04 debit/credit notifications as complete message strings, each
 * paired with a business application header. Every public method follows the same path. It looks
 * up the Bangladesh Bank and own-bank rows in the bank list held in web application state and
 * throws if either is missing. It then names the sender and receiver by BIC in the header and
 * fills a Document with exactly one notification, holding one booked entry and one transaction
 * detail. The header and document go together into FullMessageBuilder, and its BuildFullMessage
 * result is returned. The methods differ in where ids, amounts and parties come from and in
 * whether the entry is a debit or a credit.
 */
using System;
using RtgsWeb.Utilities;
using Core.DAL.Entities;

using System.Web;

using Core.i20022.head00100101;
using Core.i20022.camt05400104;
using Core.DAL.EFTModel;
using Core.Utilities;
using FinancialInstitutionIdentification8 = Core.i20022.head00100101.FinancialInstitutionIdentification8;
using BranchAndFinancialInstitutionIdentification5 = Core.i20022.head00100101.BranchAndFinancialInstitutionIdentification5;

namespace RtgsWeb.Builder
{
    /// <summary>
    /// A holder of static builders with no instance state. Each call reads the bank list afresh,
    /// and calls share only the read-only OtherBanks array.
    /// </summary>
    public class XmlBuilderCamt054
    {
        

        /// <summary>
        /// Reply to an outgoing payment: one booked DBIT entry whose amount, currency and
        /// references all come from the batch row. The other bank appears as creditor by its BIC,
        /// and "accountNo" is reported as the account id. The header BizMsgIdr and the group header
        /// MsgId are built from the same expression, so the two always match.
        /// </summary>
        public static string GenerateOutResponse(Core.DAL.EFTModel.EdrBatchOut item, int randomNo, string accountNo
            )
        {
            

            // HttpContext.Current is null outside an ASP.NET request, so a call made off a request
            // thread fails here before any lookup. The row's SwiftCode feeds the header sender,
            // the message ids and, in some methods, the id prefix and party names.
            Core.DAL.Entities.BankDetail bdbBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bdbBank == null)
            {
                // A missing row stops the build with a plain Exception, so no partial message is
                // returned. Callers can tell the two lookup failures apart only by the message
                // text.
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            // The own-bank code comes from Settings.GetOwnBankCode(), so the header receiver
            // follows configuration rather than anything in item.
            Core.DAL.Entities.BankDetail ownBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }
            // The sender BIC is passed through subStringOurs(8). The receiver BIC, the message ids
            // and the initiating party name use SwiftCode as stored, so a change to one of these
            // does not carry over to the others.
            FinancialInstitutionIdentification8 fromFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = bdbBank.SwiftCode.subStringOurs(8)
            };
            BranchAndFinancialInstitutionIdentification5 fromBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = fromFinInstId
            };


            // Unlike the sender, the receiver BIC is written exactly as stored in the bank list.
            FinancialInstitutionIdentification8 toFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = ownBank.SwiftCode
            };


            BranchAndFinancialInstitutionIdentification5 toBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = toFinInstId
            };


            // BizMsgIdr is the Bangladesh Bank code, then "1002", then randomNo zero-padded to
            // six characters. For example, randomNo 42 becomes "000042". PadLeft never
            // truncates, so values over 999999 make the id longer. A negative value keeps its
            // minus sign inside the padded text, so -42 gives "000-42".
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {

                Fr = new Party9Choice
                {

                    Item = fromBranchType
                },
                To = new Party9Choice
                {

                    Item = toBranchType
                },
                BizMsgIdr = bdbBank.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'),
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.054.001.04"
            };




            // The nesting is fixed at one AccountNotification7, one ReportEntry4, one
            // EntryDetails3 and one EntryTransaction4. The notification Id and the entry NtryRef
            // are both "1002" plus the padded randomNo, so randomNo 42 gives "1002000042" for
            // both, while MsgId adds the Bangladesh Bank code in front. The account id is
            // accountNo as passed, and the entry is booked as a debit. The header CreDt and
            // GrpHdr.CreDtTm each read DateTime.Now separately, so they can differ by the time
            // between the reads.
            Document document = new Document();
            document.BkToCstmrDbtCdtNtfctn = new BankToCustomerDebitCreditNotificationV04
            {
                GrpHdr = new GroupHeader58 { MsgId = bdbBank.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'), CreDtTm = DateTime.Now},
                Ntfctn = new AccountNotification7[] {new Core.i20022.camt05400104.AccountNotification7 {Id =  "1002" + randomNo.ToString().PadLeft(6, '0'),
                CreDtTm = DateTime.Now,
                Acct = new CashAccount25
                {
                    Id = new AccountIdentification4Choice {
                        Item = new GenericAccountIdentification1 {Id = accountNo }
                    }
                },
                Ntry = new ReportEntry4[]{ new Core.i20022.camt05400104.ReportEntry4 {NtryRef = "1002" + randomNo.ToString().PadLeft(6, '0'),
                Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                {
                    Ccy = item.Currency, Value = item.Amount
                },
                CdtDbtInd = CreditDebitCode.DBIT, Sts = EntryStatus2Code.BOOK,
                NtryDtls = new EntryDetails3[] { new EntryDetails3
                {
                    // Amount and currency are copied from item to both the entry and the
                    // transaction, and both levels carry DBIT, so they always agree. The creditor
                    // is identified only by item.OtherBankSwiftCode as AnyBIC; no account or name
                    // is set for it.
                    TxDtls = new EntryTransaction4[]
                    {
                        new EntryTransaction4
                        {
                            // InstrId and EndToEndId both take item.InstEndToEndId, so the two
                            // references are always equal in this message. TxId comes from
                            // item.TransactionId.
                            Refs = new TransactionReferences3
                            {
                                InstrId = item.InstEndToEndId, EndToEndId= item.InstEndToEndId, TxId = item.TransactionId
                            },
                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                            {
                                Ccy = item.Currency, Value = item.Amount
                            },
                            CdtDbtInd = CreditDebitCode.DBIT,
                            RltdPties =  new TransactionParties3
                            {
                                InitgPty = new PartyIdentification43
                                {
                                    Nm = ownBank.SwiftCode
                                },
                                 Cdtr = new PartyIdentification43
                                {
                                     Id = new Party11Choice{
                                        Item = new OrganisationIdentification8
                                        {
                                            AnyBIC = item.OtherBankSwiftCode
                                        }
                                    }
                                }

                            },
                            RltdDts =  new TransactionDates2
                            {
                                TxDtTm = DateTime.Now, TxDtTmSpecified = true
                            }
                        }
                    }
                }

                }
                 }
                } } }

            };


               
            // The third constructor argument is false in every method of this class. Only the
            // document and header are passed in, so both must be fully populated before this
            // point.
            Core.i20022.camt05400104.FullMessageBuilder builder = new Core.i20022.camt05400104.FullMessageBuilder(document, header, false);
              
            



            // The message text is returned to the caller, and nothing is sent or stored here.
            return builder.BuildFullMessage();
        }



        #region Ack

        /// <summary>
        /// Credit-side counterpart of GenerateOutResponse, built from the same EdrBatchOut row with
        /// the same id scheme. Here the entry and transaction are CRDT, the other bank from
        /// item.OtherBankSwiftCode appears as debtor instead of creditor, and the entry carries a
        /// value date. For the same item, randomNo and accountNo, both methods produce identical
        /// MsgId, notification Id and NtryRef values, so callers that need distinct ids must pass
        /// distinct randomNo values.
        /// </summary>
        public static string GenerateIlfCrConf(
            Core.DAL.EFTModel.EdrBatchOut item, int randomNo, string accountNo
            )
        {


            // Same lookups and failure messages as GenerateOutResponse; the two bank rows are
            // fetched again on this call rather than shared.
            Core.DAL.Entities.BankDetail bdbBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bdbBank == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            Core.DAL.Entities.BankDetail ownBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }
            FinancialInstitutionIdentification8 fromFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = bdbBank.SwiftCode.subStringOurs(8)
            };
            BranchAndFinancialInstitutionIdentification5 fromBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = fromFinInstId
            };


            FinancialInstitutionIdentification8 toFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = ownBank.SwiftCode
            };


            BranchAndFinancialInstitutionIdentification5 toBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = toFinInstId
            };


            // Same id scheme as GenerateOutResponse: the Bangladesh Bank code, "1002", then
            // randomNo padded to six characters. The same randomNo used in both methods
            // yields the same message id.
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {

                Fr = new Party9Choice
                {

                    Item = fromBranchType
                },
                To = new Party9Choice
                {

                    Item = toBranchType
                },
                BizMsgIdr = bdbBank.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'),
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.054.001.04"
            };




            // The account id and amounts are taken as in GenerateOutResponse. Only the indicator,
            // the party role and the value date below change.
            Document document = new Document();
            document.BkToCstmrDbtCdtNtfctn = new BankToCustomerDebitCreditNotificationV04
            {
                GrpHdr = new GroupHeader58 { MsgId = bdbBank.SwiftCode + "1002" + randomNo.ToString().PadLeft(6, '0'), CreDtTm = DateTime.Now},
                Ntfctn = new AccountNotification7[] {new Core.i20022.camt05400104.AccountNotification7 {Id =  "1002" + randomNo.ToString().PadLeft(6, '0'),
                CreDtTm = DateTime.Now,
                Acct = new CashAccount25
                {
                    Id = new AccountIdentification4Choice {
                        Item = new GenericAccountIdentification1 {Id = accountNo }
                    }
                },
                Ntry = new ReportEntry4[]{ new Core.i20022.camt05400104.ReportEntry4
                {
                    // The value date is item.SettlementDate, and ItemElementName set to
                    // ItemChoiceType8.Dt selects Dt as the element written for this choice. This
                    // is the only method here whose value date comes from the data row; the two
                    // incoming confirmations use the current time.
                    ValDt = new DateAndDateTimeChoice{
                        Item=item.SettlementDate, ItemElementName = ItemChoiceType8.Dt
                    },
                    NtryRef = "1002" + randomNo.ToString().PadLeft(6, '0'),
                Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                {
                    Ccy = item.Currency, Value = item.Amount
                },
                CdtDbtInd = CreditDebitCode.CRDT, Sts = EntryStatus2Code.BOOK,
                NtryDtls = new EntryDetails3[] { new EntryDetails3
                {
                    // Both levels carry CRDT and the same item amount. The initiating party is
                    // still named by the own bank's SwiftCode, as in the outgoing response.
                    TxDtls = new EntryTransaction4[]
                    {
                        new EntryTransaction4
                        {
                            // References are mapped as in the outgoing response: InstEndToEndId
                            // fills both InstrId and EndToEndId, and TransactionId fills TxId.
                            Refs = new TransactionReferences3
                            {
                                InstrId = item.InstEndToEndId, EndToEndId= item.InstEndToEndId, TxId = item.TransactionId
                            },
                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                            {
                                Ccy = item.Currency, Value = item.Amount
                            },
                            CdtDbtInd = CreditDebitCode.CRDT,
                            RltdPties =  new TransactionParties3
                            {
                                InitgPty = new PartyIdentification43
                                {
                                    Nm = ownBank.SwiftCode
                                },
                                 Dbtr = new PartyIdentification43
                                {
                                     Id = new Party11Choice{
                                        Item = new OrganisationIdentification8
                                        {
                                            AnyBIC = item.OtherBankSwiftCode
                                        }
                                    }
                                }

                            },
                            RltdDts =  new TransactionDates2
                            {
                                TxDtTm = DateTime.Now, TxDtTmSpecified = true
                            }
                        }
                    }
                }

                }
                 }
                } } }

            };


               
            // The message is built and returned the same way as in GenerateOutResponse.
            Core.i20022.camt05400104.FullMessageBuilder builder = new Core.i20022.camt05400104.FullMessageBuilder(document, header, false);
              
            



            return builder.BuildFullMessage();
        }




        /// <summary>
        /// Credit confirmation for an incoming payment, built from loose arguments rather than a
        /// batch row. The other bank is looked up by otherBankCode and appears as debtor, the
        /// amount is always reported in BDT, and otherAcc is the account id. The two random values
        /// play different roles. mainRandomId links the message to the original transaction through
        /// TxId, InstrId and EndToEndId, while randomForCrConf forms the confirmation's own
        /// message, notification and entry ids.
        /// </summary>
        public static string GenerateInCreditConf(string otherBankCode,
            string mainRandomId,
            decimal amount, string otherAcc, DateTime date
            , string randomForCrConf
            )
        {
           

            // The Bangladesh Bank row here supplies the header sender and the initiating party
            // name, but not the id prefix, which comes from the other bank below.
            Core.DAL.Entities.BankDetail bdbBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bdbBank == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            Core.DAL.Entities.BankDetail ownBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            FinancialInstitutionIdentification8 fromFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = bdbBank.SwiftCode.subStringOurs(8)
            };
            BranchAndFinancialInstitutionIdentification5 fromBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = fromFinInstId
            };


            FinancialInstitutionIdentification8 toFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = ownBank.SwiftCode
            };


            BranchAndFinancialInstitutionIdentification5 toBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = toFinInstId
            };

            // Unlike the other lookups, this failure message includes the requested code, so an
            // unknown otherBankCode shows up in the exception text.
            Core.DAL.Entities.BankDetail otherBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, otherBankCode);
            if (otherBank == null)
            {
                throw new Exception("Other Bank Info Not Found:" + otherBankCode);
            }
            
            // Substring(0, 4) throws ArgumentOutOfRangeException if the other bank's SwiftCode is
            // shorter than four characters.
            var swiftPrefix = otherBank.SwiftCode.Substring(0, 4);
            // txId is used only as TxId, built from mainRandomId. The message ids below
            // use randomForCrConf instead.
            string txId = swiftPrefix + DateTime.Now.ToString("yyyyMMdd") + "10" + mainRandomId;
            
            swiftPrefix = otherBank.SwiftCode.Substring(0, 4);
            // msgId is the same four-character prefix, then the eight-digit current date, then
            // "10" and randomForCrConf. For example, prefix "ABCD" and randomForCrConf "555" give
            // "ABCD", the date digits, then "10555". Each DateTime.Now.ToString call reads the
            // clock anew, so txId, msgId and NtryRef can hold different dates if a call spans
            // midnight.
            string msgId = swiftPrefix + DateTime.Now.ToString("yyyyMMdd") + "10" + randomForCrConf;


            // BizMsgIdr and MsgId both equal msgId, so they always match within one
            // message.
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice
                {
                    Item = fromBranchType
                },
                To = new Party9Choice
                {
                    Item = toBranchType
                },
                BizMsgIdr = msgId,
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.054.001.04"
            };




            Document document = new Document();
            document.BkToCstmrDbtCdtNtfctn = new BankToCustomerDebitCreditNotificationV04
            {
                GrpHdr = new GroupHeader58 { MsgId = msgId, CreDtTm = DateTime.Now },
                Ntfctn = new AccountNotification7[]
                {
                    new Core.i20022.camt05400104.AccountNotification7
                    {
                        // The notification Id is randomForCrConf on its own, with no prefix or
                        // date, while NtryRef below puts today's date in front of the same value.
                        Id =  randomForCrConf,
                        CreDtTm = DateTime.Now,
                        Acct = new CashAccount25
                        {
                            Id = new AccountIdentification4Choice
                            {
                                Item = new GenericAccountIdentification1 {Id = otherAcc }
                            }
                        },
                        Ntry = new ReportEntry4[]{ new Core.i20022.camt05400104.ReportEntry4
                        {
                            // NtryRef uses today's date, not the date argument, and the value date
                            // below is also DateTime.Now. An entry confirmed after the original
                            // day is therefore dated on the confirmation day.
                            NtryRef = DateTime.Now.ToString("yyyyMMdd")+ randomForCrConf,
                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                            {
                                Ccy = Currency.BDT.ToString(), Value = amount
                            },
                            CdtDbtInd = CreditDebitCode.CRDT,
                            Sts = EntryStatus2Code.BOOK,
                            ValDt = new DateAndDateTimeChoice
                            {
                                Item = DateTime.Now, ItemElementName = ItemChoiceType8.Dt
                            },
                            NtryDtls = new EntryDetails3[]
                            {
                                new EntryDetails3
                                {
                                    // Here the initiating party is named by the Bangladesh Bank
                                    // SwiftCode, not by the own bank as in the two batch-based
                                    // methods. The debtor is the looked-up other bank's full
                                    // SwiftCode.
                                    TxDtls = new EntryTransaction4[]
                                    {
                                        new EntryTransaction4
                                        {

                                            // InstrId and EndToEndId use the date argument, so
                                            // they carry the original transaction's date plus
                                            // mainRandomId, while TxId holds today's date. For
                                            // mainRandomId "77", InstrId is the eight digits of
                                            // date followed by "77", and EndToEndId is the same
                                            // string.
                                            Refs =  new TransactionReferences3
                                            {
                                                InstrId = date.ToString("yyyyMMdd") + mainRandomId,
                                                EndToEndId=  date.ToString("yyyyMMdd") + mainRandomId,
                                                TxId = txId
                                            },
                                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                                            {
                                                Ccy = "BDT",
                                                Value = amount
                                            },
                                            CdtDbtInd = CreditDebitCode.CRDT,
                                            RltdPties =  new TransactionParties3
                                            {
                                                InitgPty = new PartyIdentification43
                                                {
                                                    Nm = bdbBank.SwiftCode
                                                },
                                                 Dbtr = new PartyIdentification43
                                                {
                                                     Id = new Party11Choice{
                                                        Item = new OrganisationIdentification8
                                                        {
                                                            AnyBIC = otherBank.SwiftCode
                                                        }
                                                    }
                                                }

                                            },
                                            RltdDts =  new TransactionDates2
                                            {
                                                TxDtTm = DateTime.Now, TxDtTmSpecified = true
                                            }

                                        }
                                    }
                                }

                            }
                        }
                        }
                    }

                }

            };




            // The builder is called as in the other methods, with the header carrying msgId.
            Core.i20022.camt05400104.FullMessageBuilder builder = new Core.i20022.camt05400104.FullMessageBuilder(document, header, false);






            // Returns the finished message text; the caller handles delivery.
            return builder.BuildFullMessage();

        }
      
        #endregion
        #region inConfirmation

        /// <summary>
        /// Confirmation of an incoming debit. It has no other-bank parameter, so the Bangladesh
        /// Bank code supplies both the id prefix and the debtor BIC. One id, txId, serves
        /// as BizMsgIdr, MsgId and TxId.
        /// </summary>
        public static string GenerateInDebitConf(
            string mainRandomId,
            decimal amount, string otherAcc, DateTime date
            )
        {
            // Only two lookups are needed, because this method takes no other-bank code. The
            // Bangladesh Bank row supplies both the id prefix and the debtor.
            Core.DAL.Entities.BankDetail bdbBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.BangladeshBank);
            if (bdbBank == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            Core.DAL.Entities.BankDetail ownBank = RtgsWeb.Utilities.WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, RtgsWeb.Utilities.Settings.GetOwnBankCode());
            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            FinancialInstitutionIdentification8 fromFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = bdbBank.SwiftCode.subStringOurs(8)
            };
            BranchAndFinancialInstitutionIdentification5 fromBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = fromFinInstId
            };


            FinancialInstitutionIdentification8 toFinInstId = new FinancialInstitutionIdentification8
            {
                BICFI = ownBank.SwiftCode
            };


            BranchAndFinancialInstitutionIdentification5 toBranchType = new BranchAndFinancialInstitutionIdentification5
            {
                FinInstnId = toFinInstId
            };

            
            // The prefix is the first four characters of the Bangladesh Bank SwiftCode, and this
            // line throws if that code is shorter than four characters.
            var swiftPrefix = bdbBank.SwiftCode.Substring(0, 4);
            // txId is the prefix, today's date as yyyyMMdd, "10" and mainRandomId. For prefix
            // "ABCD" and mainRandomId "77" it is "ABCD", eight date digits, then "1077". There is
            // no separate confirmation id, so two debit confirmations for the same mainRandomId on
            // the same day get the same message id.
            string txId = swiftPrefix + DateTime.Now.ToString("yyyyMMdd") + "10" + mainRandomId;

            // BizMsgIdr reuses txId, so the header id, the group MsgId and the transaction TxId
            // are always the same string in this message.
            BusinessApplicationHeaderV01 header = new BusinessApplicationHeaderV01
            {
                Fr = new Party9Choice
                {
                    Item = fromBranchType
                },
                To = new Party9Choice
                {
                    Item = toBranchType
                },
                BizMsgIdr = txId,
                BizSvc = Constants.BizSvc,
                CreDt = DateTime.Now,
                MsgDefIdr = "camt.054.001.04"
            };




            Document document = new Document();
            document.BkToCstmrDbtCdtNtfctn = new BankToCustomerDebitCreditNotificationV04
            {
                GrpHdr = new GroupHeader58 { MsgId = txId, CreDtTm = DateTime.Now },
                Ntfctn = new AccountNotification7[]
                {
                    new Core.i20022.camt05400104.AccountNotification7
                    {
                        // The notification Id is mainRandomId unchanged, and the reported account
                        // is otherAcc.
                        Id =  mainRandomId,
                        CreDtTm = DateTime.Now,
                        Acct = new CashAccount25
                        {
                            Id = new AccountIdentification4Choice
                            {
                                Item = new GenericAccountIdentification1 {Id = otherAcc }
                            }
                        },
                        Ntry = new ReportEntry4[]{ new Core.i20022.camt05400104.ReportEntry4
                        {
                            // DateTime.Now is read again here, so this date can differ from the
                            // one in txId if the day changes between the reads.
                            NtryRef =DateTime.Now.ToString("yyyyMMdd") + mainRandomId,
                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                            {
                                Ccy = "BDT", Value = amount
                            },
                            CdtDbtInd = CreditDebitCode.DBIT,
                            Sts = EntryStatus2Code.BOOK,
                            ValDt = new DateAndDateTimeChoice
                            {
                                Item = DateTime.Now, ItemElementName = ItemChoiceType8.Dt
                            },
                            NtryDtls = new EntryDetails3[]
                            {
                                new EntryDetails3
                                {
                                    // The entry and the transaction are both DBIT for the same
                                    // amount in BDT. The Bangladesh Bank SwiftCode fills both the
                                    // initiating party name and the debtor BIC, so no party in
                                    // this message comes from an other-bank lookup.
                                    TxDtls = new EntryTransaction4[]
                                    {
                                        new EntryTransaction4
                                        {

                                            // As in GenerateInCreditConf, InstrId and EndToEndId
                                            // come from the date argument and mainRandomId, while
                                            // TxId is the same txId used for the message ids.
                                            Refs =  new TransactionReferences3
                                            {
                                                InstrId = date.ToString("yyyyMMdd") + mainRandomId,
                                                EndToEndId=  date.ToString("yyyyMMdd") + mainRandomId,
                                                TxId = txId
                                            },
                                            Amt = new Core.i20022.camt05400104.ActiveOrHistoricCurrencyAndAmount
                                            {
                                                Ccy = "BDT",
                                                Value = amount
                                            },
                                            CdtDbtInd = CreditDebitCode.DBIT,
                                            RltdPties =  new TransactionParties3
                                            {
                                                InitgPty = new PartyIdentification43
                                                {
                                                    Nm = bdbBank.SwiftCode
                                                },
                                                 Dbtr = new PartyIdentification43
                                                {
                                                     Id = new Party11Choice{
                                                        Item = new OrganisationIdentification8
                                                        {
                                                            AnyBIC = bdbBank.SwiftCode
                                                        }
                                                    }
                                                }

                                            },
                                            RltdDts =  new TransactionDates2
                                            {
                                                TxDtTm = DateTime.Now, TxDtTmSpecified = true
                                            }

                                        }
                                    }
                                }

                            }
                        }
                        }
                    }

                }

            };




            // The builder receives the header whose BizMsgIdr is txId, along with the document.
            Core.i20022.camt05400104.FullMessageBuilder builder = new Core.i20022.camt05400104.FullMessageBuilder(document, header, false);






            // Returns the built message text unchanged.
            return builder.BuildFullMessage();
        }
        #endregion
        /// <summary>
        /// Eleven three-character codes in a static readonly field. The readonly modifier fixes
        /// only the array reference, so its elements can still be reassigned.
        /// </summary>
        private static readonly string[] OtherBanks = new string[]
        {
            "010", "015", "020", "035", "055", "065", "100", "125", "190", "210", "205"
        };

    }

}
