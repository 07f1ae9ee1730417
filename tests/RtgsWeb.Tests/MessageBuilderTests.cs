/*
 * Calls the site's ISO 20022 builders in-process and parses the XML each returns, checking header
 * and document fields by XPath. Request builds an HttpContext with the loaded application state
 * and a session holding the bank code, sets HttpContext.Current for the builders, and returns the
 * application state they take; Dispose clears HttpContext.Current after each test. Item and Return
 * build the builders' inputs, and Msg wraps the parsed DataPDU so paths can use the prefixes h and
 * d. Further tests verify a message's signature with the certificate from the key store, check
 * that a changed amount breaks it, and check that signing without a private key is reported.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using Core.Builder;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// The ISO 20022 builders (src/Builder, Core.Builder.XmlBuilderCamt060), called in-process with the input the
    /// pages hand them, in a request of a user of bank 170 or 055 whose application state is filled the way the site
    /// fills it at start (WebUtilities.ReloadAppSettings: banks, settlement accounts and the signing certificate of
    /// the site's database and certificate store). SignMessage is on in the site's settings, so messages come signed.
    /// </summary>
    public class MessageBuilderTests : IDisposable
    {
        /// <summary>
        /// The application header's namespace, bound to prefix h in every parsed message.
        /// </summary>
        private const string Head = "urn:iso:std:iso:20022:tech:xsd:head.001.001.01";
        /// <summary>
        /// BIC expected as the receiver of the own banks' messages and as the sender of the
        /// responses built for the own bank.
        /// </summary>
        private const string Bb = "BBHOBDDH";
        /// <summary>
        /// BIC expected for a user of bank 170.
        /// </summary>
        private const string Own170 = "TESTBDDH";
        /// <summary>
        /// BIC expected for a user of bank 055.
        /// </summary>
        private const string Own055 = "SMPLBDDH";
        /// <summary>
        /// BIC expected for bank 020, the other bank in every test.
        /// </summary>
        private const string Alpha = "ALPHBDDH";
        /// <summary>
        /// Guards the one-time load of application state.
        /// </summary>
        private static readonly object AppLock = new object();

        /// <summary>A request of a user of the bank (Session["bank_rt"]) with the site's application state.</summary>
        private static HttpApplicationState Request(string bankCode)
        {
            // Mono's System.Web puts its web configuration system in place when a first HttpContext is made; outside a
            // hosted site that one finds no configuration, so the test's own (src/web.config, see the .csproj) is put back.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            // Kept before the HttpContext is made, because making it replaces this static field.
            var testConfig = configSystem.GetValue(null);
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1:8080/", ""), new HttpResponse(TextWriter.Null));
            // Puts the kept configuration back, so the settings the builders read come from the
            // test's config.
            configSystem.SetValue(null, testConfig);
            lock (AppLock)
            {
                // Filled once, outside any session, as Global.asax does at the start of the site.
                HttpContext.Current = null;
                // A second Request finds BANK_DETAILS already set and does not reload; the lock
                // keeps two requests from loading at once.
                if (context.Application[Settings.BANK_DETAILS] == null)
                    WebUtilities.ReloadAppSettings(context.Application, null);
            }
            // An in-process session with the id "test", made new for every call, so no bank code
            // carries over from an earlier request.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies,
                SessionStateMode.InProc, false));
            // The builders read the user's bank from the session, which sets the own BIC (TESTBDDH
            // for 170, SMPLBDDH for 055).
            context.Session[Settings.BANK_CODE] = bankCode;
            // Set last, after the load above ran with HttpContext.Current cleared.
            HttpContext.Current = context;
            return context.Application;
        }

        public void Dispose()
        {
            // Clears the context so the next test's Request starts without it.
            HttpContext.Current = null;
        }

        /// <summary>The parsed message: root DataPDU, header prefix h, document prefix d (the message's namespace).</summary>
        private class Msg
        {
            /// <summary>
            /// Whitespace is kept as built, so the signed content is unchanged when the signature
            /// test checks it.
            /// </summary>
            public readonly XmlDocument Xml = new XmlDocument { PreserveWhitespace = true };
            private readonly XmlNamespaceManager ns;

            public Msg(string xml, string messageId)
            {
                Xml.LoadXml(xml);
                // Every message must be wrapped in a DataPDU root.
                Assert.Equal("DataPDU", Xml.DocumentElement.Name);
                ns = new XmlNamespaceManager(Xml.NameTable);
                ns.AddNamespace("h", Head);
                // Prefix d is bound to the namespace of the message kind given, so one set of
                // paths fits each kind, e.g. "pacs.008.001.04".
                ns.AddNamespace("d", "urn:iso:std:iso:20022:tech:xsd:" + messageId);
                // A message without an application header fails here, before any field is read.
                Assert.NotNull(Xml.DocumentElement.SelectSingleNode("h:AppHdr", ns));
            }

            /// <summary>The text of the element at the path under DataPDU, null when it is missing.</summary>
            public string this[string path]
            {
                // The null-conditional gives null for a missing path, so an array comparison shows
                // which field is missing instead of throwing.
                get { return Xml.DocumentElement.SelectSingleNode(path, ns)?.InnerText; }
            }

            public int Count(string path)
            {
                return Xml.DocumentElement.SelectNodes(path, ns).Count;
            }

            public void Header(string from, string to, string msgDefIdr, string bizMsgIdr)
            {
                // Compared as one array, so a mismatch shows all four header fields together.
                Assert.Equal(new[] { from, to, msgDefIdr, bizMsgIdr },
                    new[] { this["h:AppHdr/h:Fr/h:FIId/h:FinInstnId/h:BICFI"], this["h:AppHdr/h:To/h:FIId/h:FinInstnId/h:BICFI"],
                        this["h:AppHdr/h:MsgDefIdr"], this["h:AppHdr/h:BizMsgIdr"] });
            }
        }

        /// <summary>An outward item as OutwardTransRepo.GetEdrBatchOutById hands it to the send pages.</summary>
        private static EdrBatchOut Item(int localInstrument, decimal amount, string currency)
        {
            // The same id is used as TransactionId and within InstEndToEndId, and the header
            // checks expect it as the message id.
            var id = TestData.Unique("170");
            // Only fields the builders read are set; the other bank's BIC and routing number come
            // from the item itself.
            return new EdrBatchOut
            {
                EdrOutId = 1, TransactionId = id, InstEndToEndId = "E2E" + id, ItemType = 0, Status = 4,
                LocalInstrument = localInstrument, Amount = amount, Currency = currency, CategoryPurpose = "001",
                ServiceLevel = "0030", CreationDate = DateTime.Now, SettlementDate = DateTime.Today,
                RoutingNumber = "170260000", BankCode = "170", OtherBankCode = "020", OtherBankSwiftCode = Alpha,
                OtherRoutingNo = "020260008", ReceiverAccount = "0201234567", ReceiverName = "Riley Hart",
                SenderAccount = "1701234567", SenderName = "Rowan Ellis", RemittanceInfo = "Invoice 42",
            };
        }

        [Fact]
        public void Pacs008ForOneItemCarriesTheItem()
        {
            var app = Request("170");
            var item = Item(0, 1234.56m, "USD");
            // Set so the test can check that it is carried into InstrForNxtAgt.
            item.InstructionForNextAgent = "Pay on arrival";

            // "0011" is passed to the builder separately and must appear as the service-level
            // code, not the item's own "0030".
            var m = new Msg(XMLBuilder008.GenerateXml(item, "0011", app), "pacs.008.001.04");

            m.Header(Own170, Bb, "pacs.008.001.04", item.TransactionId);
            const string tx = "d:Document/d:FIToFICstmrCdtTrf/d:CdtTrfTxInf/";
            Assert.Equal(item.TransactionId, m["d:Document/d:FIToFICstmrCdtTrf/d:GrpHdr/d:MsgId"]);
            Assert.Equal("1", m["d:Document/d:FIToFICstmrCdtTrf/d:GrpHdr/d:NbOfTxs"]);
            // LocalInstrument 0 is expected as RTGS_SSCT; the category purpose is taken from the
            // item.
            Assert.Equal(new[] { item.TransactionId, item.InstEndToEndId, "0011", "RTGS_SSCT", "001" },
                new[] { m[tx + "d:PmtId/d:TxId"], m[tx + "d:PmtId/d:EndToEndId"], m[tx + "d:PmtTpInf/d:SvcLvl/d:Prtry"],
                    m[tx + "d:PmtTpInf/d:LclInstrm/d:Prtry"], m[tx + "d:PmtTpInf/d:CtgyPurp/d:Prtry"] });
            // The amount is written with the decimal point and no currency formatting.
            Assert.Equal("1234.56", m[tx + "d:IntrBkSttlmAmt"]);
            Assert.Equal("USD", m[tx + "d:IntrBkSttlmAmt/@Ccy"]);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), m[tx + "d:IntrBkSttlmDt"]);
            // The charge bearer is expected to be SHAR for every customer transfer.
            Assert.Equal("SHAR", m[tx + "d:ChrgBr"]);
            // The agent accounts come from the application state; the expected ones here, for USD,
            // differ from those in the BDT test for bank 055.
            Assert.Equal(new[] { Own170, "170260000", "1701234567", "Rowan Ellis", "170100000002" },
                new[] { m[tx + "d:DbtrAgt/d:FinInstnId/d:BICFI"], m[tx + "d:DbtrAgt/d:BrnchId/d:Id"],
                    m[tx + "d:DbtrAcct/d:Id/d:Othr/d:Id"], m[tx + "d:Dbtr/d:Nm"], m[tx + "d:DbtrAgtAcct/d:Id/d:Othr/d:Id"] });
            Assert.Equal(new[] { Alpha, "020260008", "0201234567", "Riley Hart", "020100000002" },
                new[] { m[tx + "d:CdtrAgt/d:FinInstnId/d:BICFI"], m[tx + "d:CdtrAgt/d:BrnchId/d:Id"],
                    m[tx + "d:CdtrAcct/d:Id/d:Othr/d:Id"], m[tx + "d:Cdtr/d:Nm"], m[tx + "d:CdtrAgtAcct/d:Id/d:Othr/d:Id"] });
            // Instructing agent is the own bank and instructed agent the other bank.
            Assert.Equal(new[] { Own170, Alpha, "Pay on arrival", "Invoice 42" },
                new[] { m[tx + "d:InstgAgt/d:FinInstnId/d:BICFI"], m[tx + "d:InstdAgt/d:FinInstnId/d:BICFI"],
                    m[tx + "d:InstrForNxtAgt/d:InstrInf"], m[tx + "d:RmtInf/d:Ustrd"] });
        }

        [Fact]
        public void Pacs008ForSeveralItemsOfBank055CarriesEachItemAndTheTotal()
        {
            var app = Request("055");
            var first = Item(0, 100.25m, "BDT");
            var second = Item(0, 200m, "BDT");
            // A different receiver account lets the second transaction be told apart from the
            // first.
            second.ReceiverAccount = "0209999999";

            // The service levels pair with the items by position: the first item gets "0011" and
            // the second "0030".
            var m = new Msg(XMLBuilder008.GenerateXmlCsct(new List<EdrBatchOut> { first, second }, new List<string> { "0011", "0030" }, app),
                "pacs.008.001.04");

            // The header takes the first item's TransactionId as the message id of the batch.
            m.Header(Own055, Bb, "pacs.008.001.04", first.TransactionId);
            const string grp = "d:Document/d:FIToFICstmrCdtTrf/d:GrpHdr/";
            // The total is the sum of the items: 100.25 + 200 = 300.25, in their shared currency.
            Assert.Equal(new[] { "2", "300.25", "BDT" }, new[] { m[grp + "d:NbOfTxs"], m[grp + "d:TtlIntrBkSttlmAmt"], m[grp + "d:TtlIntrBkSttlmAmt/@Ccy"] });
            const string tx = "d:Document/d:FIToFICstmrCdtTrf/d:CdtTrfTxInf[2]/";
            Assert.Equal(2, m.Count("d:Document/d:FIToFICstmrCdtTrf/d:CdtTrfTxInf"));
            // The second item's amount 200m is written as "200", without trailing zeros.
            Assert.Equal(new[] { second.TransactionId, "0030", "RTGS_SSCT", "200", "0209999999", Own055, "055100000001", "020100000001" },
                new[] { m[tx + "d:PmtId/d:TxId"], m[tx + "d:PmtTpInf/d:SvcLvl/d:Prtry"], m[tx + "d:PmtTpInf/d:LclInstrm/d:Prtry"], m[tx + "d:IntrBkSttlmAmt"],
                    m[tx + "d:CdtrAcct/d:Id/d:Othr/d:Id"], m[tx + "d:DbtrAgt/d:FinInstnId/d:BICFI"],
                    m[tx + "d:DbtrAgtAcct/d:Id/d:Othr/d:Id"], m[tx + "d:CdtrAgtAcct/d:Id/d:Othr/d:Id"] });
        }
            /// <summary>
        /// A received item of bank 020 to bank 170 and its return as InwardTransRepo.AddEdrInReturn hands it to
        /// SendReturn: EdrIn the received item, EdrIn1 the stored return (a copy with the own bank's new ids).
        /// </summary>
        private static EdrInReturn Return(int localInstrument)
        {
            var id = TestData.Unique("020");
            var ownId = TestData.Unique("170");
            // Builds both records alike; they differ only in TransactionId and MessageId, and
            // share the branch with routing number 170260000 and bank 020.
            Func<string, string, EdrIn> item = (txId, msgId) => new EdrIn
            {
                TransactionId = txId, MessageId = msgId, InstructionId = "I" + id, EndToEndId = "E" + id,
                LocalInstrument = localInstrument, Amount = 5000.5m, Currency = "BDT", ServiceLevel = "0030",
                CategoryPurpose = "001", CreationDate = DateTime.Now, SettlementDate = DateTime.Today,
                ReceiverAccount = "1705550001", ReceiverName = "Skyler Moss", SenderAccount = "0205550002",
                SenderName = "Morgan Avery", OtherRtNo = "020260008", OtherBank = "020", OwnBranch = 1,
                Branch = new Branch { RoutingNumber = "170260000" }, Bank = new Bank { BankCode = "020", SwiftCode = Alpha },
            };
            // EdrIn is the received item with "M" + id as its message id; EdrIn1 uses the own id
            // for both TransactionId and MessageId.
            return new EdrInReturn
            {
                ReturnCode = "AC01", ReturnMessage = "AC01 : IncorrectAccountNumber",
                EdrIn = item(id, "M" + id), EdrIn1 = item(ownId, ownId),
            };
        }

        [Fact]
        public void Pacs004ReturnOfAReceivedItemNamesTheOriginalAndTheReason()
        {
            var app = Request("170");
            var ret = Return(0);
            var received = ret.EdrIn;

            // Named after the return copy: the header takes EdrIn1's MessageId and the group
            // header its TransactionId.
            var m = new Msg(XmlBuilder004.GenerateXmlOutRet(ret, app), "pacs.004.001.04");

            m.Header(Own170, Bb, "pacs.004.001.04", ret.EdrIn1.MessageId);
            const string grp = "d:Document/d:PmtRtr/d:OrgnlGrpInf/";
            Assert.Equal(ret.EdrIn1.TransactionId, m["d:Document/d:PmtRtr/d:GrpHdr/d:MsgId"]);
            // The code is wrapped in slashes; the additional text is the return message without
            // its "AC01 : " prefix.
            Assert.Equal(new[] { received.MessageId, "pacs.008.001.04", "/AC01/", "IncorrectAccountNumber" },
                new[] { m[grp + "d:OrgnlMsgId"], m[grp + "d:OrgnlMsgNmId"], m[grp + "d:RtrRsnInf/d:Rsn/d:Cd"], m[grp + "d:RtrRsnInf/d:AddtlInf"] });
            const string tx = "d:Document/d:PmtRtr/d:TxInf/";
            // The return's own id is the copy's; the Orgnl fields name the received item.
            Assert.Equal(new[] { ret.EdrIn1.TransactionId, received.TransactionId, received.EndToEndId, received.InstructionId },
                new[] { m[tx + "d:RtrId"], m[tx + "d:OrgnlTxId"], m[tx + "d:OrgnlEndToEndId"], m[tx + "d:OrgnlInstrId"] });
            // Returned and original amount are both the received amount, 5000.5.
            Assert.Equal(new[] { "5000.5", "BDT", "5000.5", DateTime.Today.ToString("yyyy-MM-dd") },
                new[] { m[tx + "d:RtrdIntrBkSttlmAmt"], m[tx + "d:RtrdIntrBkSttlmAmt/@Ccy"], m[tx + "d:OrgnlTxRef/d:IntrBkSttlmAmt"], m[tx + "d:IntrBkSttlmDt"] });
            // The return goes from the own bank to the other bank; the creditor side is the own
            // customer who received the item.
            Assert.Equal(new[] { Alpha, Own170, "1705550001", "170100000001", "170260000" },
                new[] { m[tx + "d:InstdAgt/d:FinInstnId/d:BICFI"], m[tx + "d:InstgAgt/d:FinInstnId/d:BICFI"],
                    m[tx + "d:CdtrAcct/d:Id/d:Othr/d:Id"], m[tx + "d:CdtrAgtAcct/d:Id/d:Othr/d:Id"], m[tx + "d:CdtrAgt/d:BrnchId/d:Id"] });
            // The debtor side is the other bank's branch and sender, taken from the received item.
            Assert.Equal(new[] { Alpha, "020260008", "0205550002", "020100000001" },
                new[] { m[tx + "d:DbtrAgt/d:FinInstnId/d:BICFI"], m[tx + "d:DbtrAgt/d:BrnchId/d:Id"],
                    m[tx + "d:DbtrAcct/d:Id/d:Othr/d:Id"], m[tx + "d:DbtrAgtAcct/d:Id/d:Othr/d:Id"] });
        }

        [Fact]
        public void Pacs009ForAnFiItemCarriesTheItem()
        {
            var app = Request("170");
            // LocalInstrument 1 selects the FI transfer, expected as RTGS_FICT; 750000m is written
            // as "750000".
            var item = Item(1, 750000m, "EUR");

            var m = new Msg(XMLBuilder009.GenerateXml(item, "0030", app), "pacs.009.001.04");

            m.Header(Own170, Bb, "pacs.009.001.04", item.TransactionId);
            const string tx = "d:Document/d:FICdtTrf/d:CdtTrfTxInf/";
            Assert.Equal(new[] { item.TransactionId, "1" }, new[] { m["d:Document/d:FICdtTrf/d:GrpHdr/d:MsgId"], m["d:Document/d:FICdtTrf/d:GrpHdr/d:NbOfTxs"] });
            Assert.Equal(new[] { item.TransactionId, item.InstEndToEndId, "0030", "RTGS_FICT", "750000", "EUR", DateTime.Today.ToString("yyyy-MM-dd") },
                new[] { m[tx + "d:PmtId/d:TxId"], m[tx + "d:PmtId/d:EndToEndId"], m[tx + "d:PmtTpInf/d:SvcLvl/d:Prtry"], m[tx + "d:PmtTpInf/d:LclInstrm/d:Prtry"],
                    m[tx + "d:IntrBkSttlmAmt"], m[tx + "d:IntrBkSttlmAmt/@Ccy"], m[tx + "d:IntrBkSttlmDt"] });
            // In pacs.009 the debtor is the own bank itself, with the item's routing number as
            // branch and the sender account.
            Assert.Equal(new[] { Own170, Own170, "170260000", "1701234567" },
                new[] { m[tx + "d:InstgAgt/d:FinInstnId/d:BICFI"], m[tx + "d:Dbtr/d:FinInstnId/d:BICFI"], m[tx + "d:Dbtr/d:BrnchId/d:Id"], m[tx + "d:DbtrAcct/d:Id/d:Othr/d:Id"] });
            // The creditor is the other bank, with its routing number as branch and the receiver
            // account.
            Assert.Equal(new[] { Alpha, Alpha, "020260008", "0201234567" },
                new[] { m[tx + "d:InstdAgt/d:FinInstnId/d:BICFI"], m[tx + "d:Cdtr/d:FinInstnId/d:BICFI"], m[tx + "d:Cdtr/d:BrnchId/d:Id"], m[tx + "d:CdtrAcct/d:Id/d:Othr/d:Id"] });
        }

        [Fact]
        public void Pacs009ReturnOfAReceivedFiItemSendsTheAmountBackWithTheReason()
        {
            var app = Request("170");
            var ret = Return(1);
            var copy = ret.EdrIn1;

            // Built from the copy: header and TxId carry EdrIn1's TransactionId.
            var m = new Msg(XMLBuilder009.GenerateXmlReturn(ret, app), "pacs.009.001.04");

            m.Header(Own170, Bb, "pacs.009.001.04", copy.TransactionId);
            // The header's business service marks the message as a return, and so does the local
            // instrument.
            Assert.Equal("RTGS_RET", m["h:AppHdr/h:BizSvc"]);
            const string tx = "d:Document/d:FICdtTrf/d:CdtTrfTxInf/";
            Assert.Equal(new[] { copy.TransactionId, "RTGS_RET", "5000.5", "BDT" },
                new[] { m[tx + "d:PmtId/d:TxId"], m[tx + "d:PmtTpInf/d:LclInstrm/d:Prtry"], m[tx + "d:IntrBkSttlmAmt"], m[tx + "d:IntrBkSttlmAmt/@Ccy"] });
            // The debtor is the own bank with the customer who received the item; the creditor is
            // the other bank with the original sender.
            Assert.Equal(new[] { Own170, Own170, "170260000", "1705550001", Alpha, Alpha, "020260008", "0205550002" },
                new[] { m[tx + "d:InstgAgt/d:FinInstnId/d:BICFI"], m[tx + "d:Dbtr/d:FinInstnId/d:BICFI"], m[tx + "d:Dbtr/d:BrnchId/d:Id"], m[tx + "d:DbtrAcct/d:Id/d:Othr/d:Id"],
                    m[tx + "d:InstdAgt/d:FinInstnId/d:BICFI"], m[tx + "d:Cdtr/d:FinInstnId/d:BICFI"], m[tx + "d:Cdtr/d:BrnchId/d:Id"], m[tx + "d:CdtrAcct/d:Id/d:Othr/d:Id"] });
            // Matched by local name, so all InstrForNxtAgt elements are taken in document order;
            // the fourth holds the copy's id.
            Assert.Equal(new[] { "/RETN/", "/AC01/IncorrectAccountNumber", "/MREF/" + ret.EdrIn.TransactionId, "/TREF/" + copy.TransactionId },
                m.Xml.DocumentElement.SelectNodes("//*[local-name()='InstrForNxtAgt']").Cast<XmlNode>().Select(a => a.InnerText).ToArray());
        }

        [Fact]
        public void Camt018AsksForTheBusinessDay()
        {
            var app = Request("055");
            var msgId = TestData.Unique("055");

            // The own BIC and the message id are passed in; the header's receiver is taken from
            // the application state.
            var m = new Msg(XmlBuilder018.GenerateXml(msgId, Own055, app), "camt.018.001.03");

            m.Header(Own055, Bb, "camt.018.001.03", msgId);
            Assert.Equal(msgId, m["d:Document/d:GetBizDayInf/d:MsgHdr/d:MsgId"]);
            // The system searched for is identified by the BBHOBDDH code.
            Assert.Equal(Bb, m["d:Document/d:GetBizDayInf/d:BizDayInfQryDef/d:Crit/d:NewCrit/d:SchCrit/d:SysId/d:MktInfrstrctrId/d:Prtry"]);
        }

        /// <summary>The request id the item-status pages' builders make: own routing prefix, ddMMyy, sequence.</summary>
        private static string StatusRequestId(string bank, string seq)
        {
            // E.g. bank "170" with sequence "4711" ends in "0004711": the sequence padded to seven
            // digits after the day's ddMMyy.
            return bank + DateTime.Now.ToString("ddMMyy") + seq.PadLeft(7, '0');
        }

        [Fact]
        public void Camt005AsksForTheTransactionOfAnItem()
        {
            var app = Request("170");
            var txId = TestData.Unique("170");

            // "4711" is the sequence the request id is built from; the transaction id and date are
            // the search criteria.
            var m = new Msg(XmlBuilderCamt005.GenerateXml("4711", GetTxReqType.Transaction, txId, DateTime.Today, app), "camt.005.001.05");

            m.Header(Own170, Bb, "camt.005.001.05", StatusRequestId("170", "4711"));
            const string sch = "d:Document/d:GetTx/d:TxQryDef/d:TxCrit/d:NewCrit/d:SchCrit/";
            Assert.Equal(StatusRequestId("170", "4711"), m["d:Document/d:GetTx/d:MsgHdr/d:MsgId"]);
            Assert.Equal(new[] { txId, DateTime.Today.ToString("yyyy-MM-dd"), Own170 },
                new[] { m[sch + "d:PmtSch/d:PmtId/d:TxId"], m[sch + "d:PmtSch/d:IntrBkSttlmDt"], m[sch + "d:PmtFr/d:MmbId/d:FinInstnId/d:BICFI"] });
        }

        [Fact]
        public void Camt007ChangesThePriorityOfAnItem()
        {
            var app = Request("055");
            var txId = TestData.Unique("055");

            // "0011" is the new priority asked for the transaction.
            var m = new Msg(XmlBuilderCamt007.GenerateXml("12", txId, DateTime.Today, "0011", app), "camt.007.001.05");

            m.Header(Own055, Bb, "camt.007.001.05", StatusRequestId("055", "12"));
            const string mod = "d:Document/d:ModfyTx/d:Mod/";
            Assert.Equal(new[] { StatusRequestId("055", "12"), txId, DateTime.Today.ToString("yyyy-MM-dd"), Own055, Bb, "0011" },
                new[] { m["d:Document/d:ModfyTx/d:MsgHdr/d:MsgId"], m[mod + "d:PmtId/d:LngBizId/d:TxId"], m[mod + "d:PmtId/d:LngBizId/d:IntrBkSttlmDt"],
                    m[mod + "d:PmtId/d:LngBizId/d:InstgAgt/d:FinInstnId/d:BICFI"], m[mod + "d:PmtId/d:LngBizId/d:InstdAgt/d:FinInstnId/d:BICFI"],
                    m[mod + "d:NewPmtValSet/d:Prty/d:Prtry"] });
        }

        [Fact]
        public void Camt008CancelsAnItem()
        {
            var app = Request("170");
            var txId = TestData.Unique("170");

            // The cancellation names the transaction with the own bank as instructing agent and
            // BBHOBDDH as instructed agent.
            var m = new Msg(XmlBuilderCamt008.GenerateXml("13", txId, DateTime.Today, app), "camt.008.001.05");

            m.Header(Own170, Bb, "camt.008.001.05", StatusRequestId("170", "13"));
            const string id = "d:Document/d:CclTx/d:PmtId/d:LngBizId/";
            Assert.Equal(new[] { StatusRequestId("170", "13"), txId, DateTime.Today.ToString("yyyy-MM-dd"), Own170, Bb },
                new[] { m["d:Document/d:CclTx/d:MsgHdr/d:MsgId"], m[id + "d:TxId"], m[id + "d:IntrBkSttlmDt"],
                    m[id + "d:InstgAgt/d:FinInstnId/d:BICFI"], m[id + "d:InstdAgt/d:FinInstnId/d:BICFI"] });
        }

        [Fact]
        public void Camt998CarriesTheTextToTheOtherBank()
        {
            var app = Request("170");
            var txId = TestData.Unique("170");

            // The other bank is given by its code "020"; the builder looks up its BIC in the
            // application state.
            var m = new Msg(XmlBuilderCamt998.GenerateMessage(false, txId, "020", "Please confirm item 42", app), "camt.998.001.02");

            m.Header(Own170, Bb, "camt.998.001.02", txId);
            Assert.Equal(new[] { txId, Alpha, "Please confirm item 42" },
                new[] { m["d:Document/d:PrtryMsg/d:MsgId/d:Ref"], m["d:Document/d:PrtryMsg/d:PrtryData/d:Data/d:BICFI"], m["d:Document/d:PrtryMsg/d:PrtryData/d:Data/d:Txt"] });
        }

        [Fact]
        public void Camt060AsksForTheBalanceOfTheSettlementAccount()
        {
            var app = Request("170");
            // The banks loaded into application state, keyed by bank code.
            var banks = WebUtilities.GetBankListFromApplication(app);
            var msgId = StatusRequestId("170", "99");

            // The bank keyed "001" is expected as the account servicer (BBHOBDDH) and the one
            // keyed "170" as the account owner.
            var m = new Msg(XmlBuilderCamt060.GenerateXml(msgId, "GBP", "170100000005", banks["001"], banks["170"], WebUtilities.GetOwnCertificate(app)),
                "camt.060.001.03");

            m.Header(Own170, Bb, "camt.060.001.03", msgId);
            const string req = "d:Document/d:AcctRptgReq/d:RptgReq/";
            // The requested report kind is camt.052.001.04, for the given account and currency.
            Assert.Equal(new[] { msgId, "camt.052.001.04", "170100000005", "GBP", Own170, Bb },
                new[] { m["d:Document/d:AcctRptgReq/d:GrpHdr/d:MsgId"], m[req + "d:ReqdMsgNmId"], m[req + "d:Acct/d:Id/d:Othr/d:Id"], m[req + "d:Acct/d:Ccy"],
                    m[req + "d:AcctOwnr/d:Agt/d:FinInstnId/d:BICFI"], m[req + "d:AcctSvcr/d:FinInstnId/d:BICFI"] });
        }
            [Fact]
        public void SignedMessageVerifiesWithTheCertificateAndNotAfterAChange()
        {
            var app = Request("170");
            // The certificate name and expiry are read from the same settings the site uses to
            // find its certificate.
            var certSettings = new SettingsRepository().GetCertSettingsValue();
            var cert = DALUtilities.GetCertFromWinKeyStore(certSettings.Cn, certSettings.ExpiryDate);
            Assert.NotNull(cert);

            var m = new Msg(XMLBuilder008.GenerateXml(Item(0, 99.99m, "BDT"), "0011", app), "pacs.008.001.04");
            // The first XML-DSig Signature element in the message; it must sit in an Sgntr
            // element.
            var signature = (XmlElement)m.Xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            Assert.Equal("Sgntr", signature.ParentNode.LocalName);
            // A new SignedXml each time, so the second check recomputes the digest over the
            // changed document.
            Func<bool> verifies = () =>
            {
                var signed = new SignedXml(m.Xml);
                signed.LoadXml(signature);
                // With true only the signature is checked; the certificate chain is not validated.
                return signed.CheckSignature(cert, true);
            };

            Assert.True(verifies());
            // Changing the first settlement amount after signing must make the same signature
            // fail.
            m.Xml.GetElementsByTagName("IntrBkSttlmAmt")[0].InnerText = "999.99";
            Assert.False(verifies());
        }

        [Fact]
        public void FailureToSignIsReportedThroughIsErrorAndMessage()
        {
            var app = Request("170");
            // Built from RawData alone, the certificate has no private key, so signing with it
            // cannot succeed.
            var publicOnly = new System.Security.Cryptography.X509Certificates.X509Certificate2(WebUtilities.GetOwnCertificate(app).RawData);
            var builder = new Core.i20022.camt99800102.FullMessageBuilder(new Core.i20022.head00100101.BusinessApplicationHeaderV01
            {
                BizMsgIdr = "1", MsgDefIdr = "camt.998.001.02", CreDt = DateTime.Now,
            }, false);

            // The builder reports the failure through null output, IsError and Message instead of
            // throwing.
            var xml = builder.BuildFullMessage("1", Alpha, "text", publicOnly);

            Assert.Null(xml);
            Assert.True(builder.IsError);
            Assert.Contains("private key", builder.Message);
        }

        [Fact]
        public void Pacs002StatusReportOfTheSimulatorNamesTheSentItem()
        {
            var app = Request("170");
            var item = Item(0, 10m, "BDT");

            // These builders take no application state; RJCT and Rsnd are passed in and must come
            // back as group and transaction status.
            var m = new Msg(XmlBuilder002.GenerateXml(item, 4242, Core.i20022.pacs00200105.TransactionGroupStatus3Code.RJCT,
                Core.i20022.pacs00200105.TransactionIndividualStatus3Code.Rsnd), "pacs.002.001.05");

            // The id ends in the sequence 4242, zero-padded; the header goes from BBHOBDDH to the
            // own bank.
            m.Header(Bb, Own170, "pacs.002.001.05", Bb + "1002004242");
            const string grp = "d:Document/d:FIToFIPmtStsRpt/d:OrgnlGrpInfAndSts/";
            const string tx = "d:Document/d:FIToFIPmtStsRpt/d:TxInfAndSts/";
            // The original message name is expected to be pacs.008.001.04 for this item.
            Assert.Equal(new[] { item.TransactionId, "pacs.008.001.04", "RJCT", item.TransactionId, item.InstEndToEndId, "Rsnd" },
                new[] { m[grp + "d:OrgnlMsgId"], m[grp + "d:OrgnlMsgNmId"], m[grp + "d:GrpSts"], m[tx + "d:OrgnlTxId"], m[tx + "d:OrgnlEndToEndId"], m[tx + "d:TxSts"] });
        }

        [Fact]
        public void Camt025ReceiptOfTheSimulatorNamesTheSentItem()
        {
            var app = Request("055");
            var item = Item(0, 10m, "BDT");
            // With Status 2 the receipt's status code is expected to be ERRC.
            item.Status = 2;

            var m = new Msg(XmlBuilderCamt025.GenerateXmlForOut(item, 77), "camt.025.001.03");

            m.Header(Bb, Own055, "camt.025.001.03", Bb + "1025000077");
            // Sequence 77 appears padded at the end of both the header id and the receipt's
            // message id.
            Assert.Equal(new[] { Bb + "1099000077", item.TransactionId, "ERRC" },
                new[] { m["d:Document/d:Rct/d:MsgHdr/d:MsgId"], m["d:Document/d:Rct/d:RctDtls/d:OrgnlMsgId/d:MsgId"], m["d:Document/d:Rct/d:RctDtls/d:ReqHdlg/d:StsCd"] });
        }

        [Fact]
        public void Camt054DebitNotificationOfTheSimulatorCarriesTheSentItem()
        {
            var app = Request("170");
            var item = Item(0, 321.5m, "JPY");

            // The account passed in is the one the notification reports, not one taken from the
            // item.
            var m = new Msg(XmlBuilderCamt054.GenerateOutResponse(item, 55, "170100000004"), "camt.054.001.04");

            m.Header(Bb, Own170, "camt.054.001.04", Bb + "1002000055");
            const string ntfctn = "d:Document/d:BkToCstmrDbtCdtNtfctn/d:Ntfctn/";
            const string tx = ntfctn + "d:Ntry/d:NtryDtls/d:TxDtls/";
            // A debit for the sent item's amount, 321.5 JPY, booked on the given account.
            Assert.Equal(new[] { "170100000004", "321.5", "JPY", "DBIT", "BOOK" },
                new[] { m[ntfctn + "d:Acct/d:Id/d:Othr/d:Id"], m[ntfctn + "d:Ntry/d:Amt"], m[ntfctn + "d:Ntry/d:Amt/@Ccy"], m[ntfctn + "d:Ntry/d:CdtDbtInd"], m[ntfctn + "d:Ntry/d:Sts"] });
            Assert.Equal(new[] { item.TransactionId, item.InstEndToEndId, "321.5", Alpha },
                new[] { m[tx + "d:Refs/d:TxId"], m[tx + "d:Refs/d:EndToEndId"], m[tx + "d:Amt"], m[tx + "d:RltdPties/d:Cdtr/d:Id/d:OrgId/d:AnyBIC"] });

            // Each tuple holds a built message and the account, debit or credit indicator and
            // amount expected in it; 900m is written as "900".
            foreach (var other in new[]
            {
                Tuple.Create(XmlBuilderCamt054.GenerateIlfCrConf(item, 56, "170200000004"), "170200000004", "CRDT", "321.5"),
                Tuple.Create(XmlBuilderCamt054.GenerateInCreditConf("020", "4321", 900m, "170100000001", DateTime.Today, "5555"), "170100000001", "CRDT", "900"),
                Tuple.Create(XmlBuilderCamt054.GenerateInDebitConf("4321", 900m, "170200000001", DateTime.Today), "170200000001", "DBIT", "900"),
            })
            {
                var n = new Msg(other.Item1, "camt.054.001.04");
                // Every one goes from BBHOBDDH to the own bank.
                Assert.Equal(new[] { Bb, Own170, other.Item2, other.Item3, other.Item4 },
                    new[] { n["h:AppHdr/h:Fr/h:FIId/h:FinInstnId/h:BICFI"], n["h:AppHdr/h:To/h:FIId/h:FinInstnId/h:BICFI"],
                        n[ntfctn + "d:Acct/d:Id/d:Othr/d:Id"], n[ntfctn + "d:Ntry/d:CdtDbtInd"], n[ntfctn + "d:Ntry/d:Amt"] });
            }
        }

        [Fact]
        public void SimulatedInwardTransfersAndReturnComeFromTheCentralBankToTheOwnBank()
        {
            var app = Request("170");
            var banks = WebUtilities.GetBankListFromApplication(app);

            var m8 = new Msg(XMLBuilder008.GenerateXmlInward("020", "4321", 1500m, "0207770001", DateTime.Today, "170260000", "020260008", app), "pacs.008.001.04");
            // The transaction id is made with the same rule from bank 020, the current date and
            // sequence "4321".
            var txId = DALUtilities.GetTxId(banks["020"], DateTime.Now, "4321");
            m8.Header(Bb, Own170, "pacs.008.001.04", txId);
            const string tx8 = "d:Document/d:FIToFICstmrCdtTrf/d:CdtTrfTxInf/";
            // The inward transfer is debited at the other bank's branch and credited at the own
            // branch given.
            Assert.Equal(new[] { txId, "1500", "BDT", Alpha, "020260008", "0207770001", Own170, "170260000" },
                new[] { m8[tx8 + "d:PmtId/d:TxId"], m8[tx8 + "d:IntrBkSttlmAmt"], m8[tx8 + "d:IntrBkSttlmAmt/@Ccy"], m8[tx8 + "d:DbtrAgt/d:FinInstnId/d:BICFI"],
                    m8[tx8 + "d:DbtrAgt/d:BrnchId/d:Id"], m8[tx8 + "d:DbtrAcct/d:Id/d:Othr/d:Id"], m8[tx8 + "d:CdtrAgt/d:FinInstnId/d:BICFI"], m8[tx8 + "d:CdtrAgt/d:BrnchId/d:Id"] });

            var m9 = new Msg(XMLBuilder009.GenerateXmlInward("020", "8765", "170100000001", "0207770002", 2500m, "170260000", "020260008", app), "pacs.009.001.04");
            Assert.Equal(new[] { Bb, Own170, "pacs.009.001.04" }, new[] { m9["h:AppHdr/h:Fr/h:FIId/h:FinInstnId/h:BICFI"], m9["h:AppHdr/h:To/h:FIId/h:FinInstnId/h:BICFI"], m9["h:AppHdr/h:MsgDefIdr"] });
            // The header's message id is the transaction id of the transfer.
            Assert.Equal(m9["h:AppHdr/h:BizMsgIdr"], m9["d:Document/d:FICdtTrf/d:CdtTrfTxInf/d:PmtId/d:TxId"]);
            Assert.Equal("2500", m9["d:Document/d:FICdtTrf/d:CdtTrfTxInf/d:IntrBkSttlmAmt"]);

            // An item the own bank sent, which the return gives back.
            var sent = new EdrOut { TransactionId = TestData.Unique("170"), InstEndToEndId = "E2E", LocalInstrument = 0, Amount = 640m, Currency = "USD",
                CreationDate = DateTime.Now, SettlementDate = DateTime.Today, OtherBranch = "020260008", ServiceLevel = "0011", CategoryPurpose = "001",
                SenderAccount = "1701234567", SenderName = "Rowan Ellis", ReceiverAccount = "0201234567", ReceiverName = "Riley Hart" };
            var m4 = new Msg(XmlBuilder004.GenerateXmlInRet(sent, app), "pacs.004.001.04");
            Assert.Equal(new[] { Bb, Own170, "pacs.004.001.04" }, new[] { m4["h:AppHdr/h:Fr/h:FIId/h:FinInstnId/h:BICFI"], m4["h:AppHdr/h:To/h:FIId/h:FinInstnId/h:BICFI"], m4["h:AppHdr/h:MsgDefIdr"] });
            // Both original message id and original transaction id are the sent item's
            // TransactionId; the creditor is the original sender, who gets the money back.
            Assert.Equal(new[] { sent.TransactionId, sent.TransactionId, "640", "USD", Alpha, "Rowan Ellis", "1701234567" },
                new[] { m4["d:Document/d:PmtRtr/d:OrgnlGrpInf/d:OrgnlMsgId"], m4["d:Document/d:PmtRtr/d:TxInf/d:OrgnlTxId"], m4["d:Document/d:PmtRtr/d:TxInf/d:RtrdIntrBkSttlmAmt"],
                    m4["d:Document/d:PmtRtr/d:TxInf/d:RtrdIntrBkSttlmAmt/@Ccy"], m4["d:Document/d:PmtRtr/d:TxInf/d:InstgAgt/d:FinInstnId/d:BICFI"],
                    m4["d:Document/d:PmtRtr/d:TxInf/d:Cdtr/d:Nm"], m4["d:Document/d:PmtRtr/d:TxInf/d:CdtrAcct/d:Id/d:Othr/d:Id"] });
        }
    }
}
