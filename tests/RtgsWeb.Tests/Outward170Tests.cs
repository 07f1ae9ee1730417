/*
 * End-to-end xUnit tests drive the bank-170 outward pages through signed-in WebSession users: a
 * maker creates items, a checker checks them, and a sender sends or reverses them. Each test then
 * checks the outcome in up to three places: EdrOut rows read through EF Core, balances and
 * transfer states from the T24 service, and pacs or camt XML files under Settings.OutwardPath. The
 * only shared state is the three lazily resolved user names. Tests tag what they create with
 * TestData.Unique values so the rows can be found again. Balance checks compare against a reading
 * taken earlier in the same test.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Microsoft.EntityFrameworkCore;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Outward payments of bank 170 with the T24 stand-in: make (customer, NBR, bank-to-bank, .xls bulk), check,
    /// send, follow and reverse. Money moves on the stand-in's accounts 1001700000001/2, which only these tests use.
    /// </summary>
    public class Outward170Tests
    {
        /// <summary>
        /// Funded is the debit account for most flows. Small must stay low: the tests expect 150000
        /// and 1000000 to be refused on it and a 60+60 batch to be flagged, while a 30+40 batch
        /// passes the pre-check. Parking is only the credit side of transfers the tests post to T24
        /// themselves.
        /// </summary>
        private const string Funded = "1001700000001", Small = "1001700000002", Parking = "1709900000001";

        /// <summary>
        /// The user lookup in TestData.UserLike runs once, on first use of Value, not when the
        /// class loads.
        /// </summary>
        private static readonly Lazy<string> Maker = new Lazy<string>(() => TestData.UserLike("maker170"));
        private static readonly Lazy<string> Checker = new Lazy<string>(() => TestData.UserLike("checker170"));
        private static readonly Lazy<string> Sender = new Lazy<string>(() => TestData.UserLike("sender170"));

        /// <summary>
        /// Loads the page after sign-in so the next Post or PostBack goes to that page's form.
        /// </summary>
        private static WebSession Open(Lazy<string> user, string page)
        {
            var web = SignInTests.SignIn(user.Value, "Test@1234");
            web.Get(page);
            return web;
        }

        /// <summary>
        /// Singleline lets a message span lines. A page without the label gives an empty string,
        /// because a failed match's group value is empty. The result serves both as assertion text
        /// and as the refusal message some tests compare.
        /// </summary>
        private static string Message(WebSession web)
        {
            return Regex.Match(web.Html, "labelError\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>The naming-container prefix of the grid row holding the item (its hidden id field).</summary>
        private static string Row(WebSession web, long id, string hidden = "hdEdrOutId")
        {
            // Each grid row carries a hidden input named "<prefix>$hdEdrOutId" whose value is the
            // item id. The captured prefix is joined with "$LinkButtonSend", "$chkRow" and so on
            // to name that row's controls. For example, name="P$hdEdrOutId" value="42" gives "P".
            var m = Regex.Match(web.Html, "name=\"([^\"]*)\\$" + hidden + "\" value=\"" + id + "\"");
            // A missing row fails with the page's error label, so the cause shows in the test
            // output.
            Assert.True(m.Success, "item " + id + " is not listed: " + Message(web));
            return m.Groups[1].Value;
        }

        /// <summary>Runs the program's T24 client in-process (it reads the CBS password from the session).</summary>
        private static T Cbs<T>(Func<T> call, string password = null)
        {
            // Mono's System.Web puts its own configuration system in place with a first HttpContext; the test's is put back.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            // The current configuration system is saved before the first HttpContext is built so
            // it can be written back afterwards.
            var testConfig = configSystem.GetValue(null);
            // The T24 client reads its password from the session through HttpContext.Current, so a
            // minimal context is set up here.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            configSystem.SetValue(null, testConfig);
            // Attaches an in-process session with a 20-minute timeout so that Session is not null
            // for the client.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("o170", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // Both the inputer and the authorizer password get the same value, which is null
            // unless a test passes one.
            HttpContext.Current.Session[DALSettings.CBS_Inputer_Pass] = HttpContext.Current.Session[DALSettings.CBS_Authorizer_Pass] = password;
            try
            {
                return call();
            }
            finally
            {
                // Runs even when the call throws, so no later code sees this session.
                HttpContext.Current = null;
            }
        }

        private static decimal Balance(string account)
        {
            // Goes through Cbs, so the lookup runs with a null password unless a test sets one.
            var reply = Cbs(() => T24.GetAccount(account));
            Assert.True(reply.Success, reply.ErrorMessage);
            // The invariant culture reads the decimal point the same way on any machine, e.g.
            // "2500.00" gives 2500.00m.
            return decimal.Parse(reply.Balance, CultureInfo.InvariantCulture);
        }

        /// <summary>The status of a transfer in the stand-in's transfer list (INAU, AUTH, DEL, REV).</summary>
        private static string TransferStatus(string ftId)
        {
            // Walks up from the test output folder until it finds one holding stubs/cbs.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "cbs"))) dir = dir.Parent;
            // Each line is pipe-separated with the transfer id first and its status second, so
            // "FT1|INAU" gives "INAU". Single throws unless the id is listed exactly once.
            return File.ReadAllLines(Path.Combine(dir.FullName, "stubs", "cbs", "App_Data", "transfers.txt"))
                .Select(l => l.Split('|')).Single(l => l[0] == ftId)[1];
        }

        private static EdrOut Item(long id)
        {
            // A fresh context with AsNoTracking reads the row as it is now, so calls made after
            // page actions see the pages' updates. Single throws when the id is gone.
            using (var db = new EFT_NewEntities()) return db.EdrOuts.AsNoTracking().Single(a => a.EdrOutId == id);
        }

        private static EdrOut ItemTo(string receiverAccount)
        {
            // SingleOrDefault gives null when no row has this receiver, which tests use to show
            // nothing was inserted. It needs receivers to be unique, hence TestData.Unique.
            using (var db = new EFT_NewEntities()) return db.EdrOuts.AsNoTracking().SingleOrDefault(a => a.ReceiverAccount == receiverAccount);
        }

        private static void SetStatus(long id, OutItemStatus status)
        {
            // Uses the program's repository to put an item in the state a page expects, such as
            // REMAKE before reopening it, without going through the pages' own rules.
            new OutwardTransRepo().UpdateEdrOutStatusById(id, status);
        }

        /// <summary>
        /// Takes the test's items still waiting to be sent out of the release queue, which SendItem170 shows only the
        /// first 10 of (by priority, then age).
        /// </summary>
        private static void Retire(params EdrOut[] items)
        {
            // Reads each item's status again and deletes only those still ReadyToSend. Sent or
            // reversed items keep their final status, so tests can assert it after their finally
            // block.
            foreach (var item in items.Where(a => Item(a.EdrOutId).Status == (int)OutItemStatus.ReadyToSend))
                SetStatus(item.EdrOutId, OutItemStatus.Deleted);
        }

        private static string OutwardFile(string pattern)
        {
            // Searches every subfolder. Single requires exactly one match, so the patterns include
            // the item's unique TransactionId.
            return File.ReadAllText(Directory.GetFiles(Settings.OutwardPath, pattern, SearchOption.AllDirectories).Single());
        }

        /// <summary>A customer transfer made on EditItem170 by the maker; returns the item.</summary>
        private static EdrOut MakeTransfer(WebSession web, decimal amount, string account = Funded)
        {
            // The receiver account is unique so that ItemTo can find this item afterwards.
            var receiver = TestData.Unique("R");
            web.Get("/Outward/EditItem170.aspx");
            // The bank drop-down is posted back on its own first, before the form that creates the
            // item.
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "020"));
            // Loads the sender's details from T24 into the form, which the create post below does
            // not fill in itself.
            web.Post("btnGetInfo", ("tbSenderAcc", account));
            // The amount is sent with two decimals in the invariant culture, e.g. 150000m becomes
            // "150000.00".
            web.Post("btCreateItem", ("tbAmount", amount.ToString("0.00", CultureInfo.InvariantCulture)), ("txtPurpose", "Trade payment"),
                ("tbRcvAccountNum", receiver), ("tbRcvName", "JOHN DOE"), ("tbReceiverEmail", "john@example.com"), ("ddlPriority", "0011"));
            // Creating the item also parks the amount in T24, so callers see the debit on the
            // sender account right away.
            Assert.True(web.Has("Item Creation Successful with T24"), Message(web));
            return ItemTo(receiver);
        }

        private static EdrOut MakeCheckedTransfer(decimal amount)
        {
            // Uses a session of its own for the maker, separate from the checker's.
            var item = MakeTransfer(SignInTests.SignIn(Maker.Value, "Test@1234"), amount);
            var web = Open(Checker, "/Outward/CheckItem170.aspx");
            // Ticks nothing. The row's check link is posted back directly, with the row prefix
            // found by the item's id.
            web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonCehcked", "");
            Assert.Equal((int)OutItemStatus.Checked, Item(item.EdrOutId).Status);
            return item;
        }

        /// <summary>One sender's items: row 1 the sender, from row 3 the receivers (NBR pages add the customs columns).</summary>
        private static byte[] Batch(string account, bool nbr, params (string Receiver, string Amount)[] items)
        {
            // Three header rows plus one row per receiver, so two receivers give five rows.
            var rows = new object[3 + items.Length][];
            rows[0] = new object[] { "Name", "Account", "Currency", "Priority", "Email" };
            // The sender row sits at index 1. The receivers start at index 3, after the column
            // titles in index 2.
            rows[1] = new object[] { "OUTWARD TEST SENDER", account, "BDT", "11", "" };
            rows[2] = new object[] { "RT", "Amount", "Account", "Name", "Purpose", "Email" };
            for (var i = 0; i < items.Length; i++)
            {
                // NBR rows carry five more cells than customer rows: the customs fields and a
                // contact value.
                rows[3 + i] = nbr
                    ? new object[] { "020152019", items[i].Amount, items[i].Receiver, "NBR CUSTOMS", "Customs duty", "", "301", "2026", "C12345", "987654321", "01711700001" }
                    : new object[] { "020152019", items[i].Amount, items[i].Receiver, "JOHN DOE", "Salary", "john@example.com" };
            }
            // TestData.Xls turns the rows into the bytes of an .xls file for upload.
            return TestData.Xls(rows);
        }

        // ---- Outward/EditItem170.aspx

        [Fact]
        public void MakerParksATransferInT24ThenCorrectsAndDeletesIt()
        {
            // Read before creating anything. Every balance assert in this test is relative to it.
            var before = Balance(Funded);
            var web = SignInTests.SignIn(Maker.Value, "Test@1234");

            var item = MakeTransfer(web, 150000m);
            Assert.Equal((int)OutItemStatus.CREATED, item.Status);
            Assert.Equal(before - 150000m, Balance(Funded));
            // A newly created item's parking transfer is still unauthorised (INAU) in T24.
            Assert.Equal("INAU", TransferStatus(item.CbsTxIdParking));
            using (var db = new EFT_NewEntities())
            {
                var extra = db.EdrOutExtras.Single(a => a.EdrOutId == item.EdrOutId);
                // The sender email comes from the T24 sender details and the receiver email from
                // the form.
                Assert.Equal(("outsender@example.com", "john@example.com"), (extra.SenderEmail, extra.ReceiverEmail));
            }

            // Only an item in REMAKE can be reopened for correction.
            SetStatus(item.EdrOutId, OutItemStatus.REMAKE);
            web.Get("/Outward/EditItem170.aspx?id=" + item.EdrOutId);
            // Only the amount is posted. The rest of the reopened form keeps its loaded values.
            web.Post("btCreateItem", ("tbAmount", "160000.00"));
            var corrected = Item(item.EdrOutId);
            Assert.True(web.Has("Item Updated Successfully"), Message(web));
            Assert.Equal((160000m, (int)OutItemStatus.CREATED), (corrected.Amount, corrected.Status));
            // The correction deletes the first parking transfer and parks the new amount. The net
            // debit is 160000, not 310000.
            Assert.Equal("DEL", TransferStatus(item.CbsTxIdParking));
            Assert.Equal(before - 160000m, Balance(Funded));

            SetStatus(item.EdrOutId, OutItemStatus.REMAKE);
            web.Get("/Outward/EditItem170.aspx?id=" + item.EdrOutId);
            // The status changes after the page has loaded, so the delete must check the status at
            // post time. It is refused and moves no money.
            SetStatus(item.EdrOutId, OutItemStatus.CREATED); // sent to the checker again meanwhile
            web.Post("btnDeleteItem");
            Assert.Contains("Item status should be 'Remake'", Message(web));
            Assert.Equal(((int)OutItemStatus.CREATED, before - 160000m), (Item(item.EdrOutId).Status, Balance(Funded)));

            SetStatus(item.EdrOutId, OutItemStatus.REMAKE);
            // The page is still open on this item, so the delete goes through without loading it
            // again.
            web.Post("btnDeleteItem");
            Assert.True(web.Has("Item Deletion Successful"), Message(web));
            Assert.Equal((int)OutItemStatus.COMPLETED_DELETED, Item(item.EdrOutId).Status);
            // Deleting the item undoes its parking, so the balance is back to its starting value.
            Assert.Equal(before, Balance(Funded));
        }

        [Fact]
        public void GetInfoFillsTheSenderFromT24()
        {
            var web = Open(Maker, "/Outward/EditItem170.aspx");
            web.Post("btnGetInfo", ("tbSenderAcc", Funded));

            // Every value below appears only after the GetInfo post has filled the form from T24.
            Assert.Matches("value=\"OUTWARD TEST SENDER\"", web.Html);
            Assert.Matches(">[0-9.]+ BDT<", web.Html);
            // This value is never posted. It comes from the T24 account record, and the NBR
            // remittance text also ends with it.
            Assert.True(web.Has("01711700001"));
        }

        // ---- Outward/NBRPayment170.aspx

        [Fact]
        public void NbrPaymentIsParkedInT24WithTheCustomsDetailsAndDeletedBack()
        {
            var before = Balance(Funded);
            var receiver = TestData.Unique("NBR");
            var web = Open(Maker, "/Outward/NBRPayment170.aspx");
            // NBR payments use bank 001. Customer transfers elsewhere in these tests use bank 020.
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "001"));
            web.Post("btnGetInfo", ("tbSenderAcc", Funded));
            web.Post("btCreateItem", ("tbAmount", "100500.00"), ("txtPurpose", "Customs duty"), ("tbRcvAccountNum", receiver),
                ("tbRcvName", "NBR CUSTOMS"), ("tb_CustomsOfficeCode", "301"), ("tb_RegYear", "2026"), ("tb_RegNumber", "C12345"),
                ("tb_DeclarantCode", "987654321"));

            Assert.True(web.Has("Item Creation Successful with T24"), Message(web));
            var item = ItemTo(receiver);
            // The remittance text joins the four customs fields with spaces and then adds the
            // value GetInfo filled in from T24.
            Assert.Equal(("170", "301 2026 C12345 987654321 01711700001"), (item.CategoryPurpose, item.RemittanceInfo));
            Assert.Equal(before - 100500m, Balance(Funded));

            // Uses the Remake status before reopening this NBR item, while the customer-transfer
            // test uses REMAKE.
            SetStatus(item.EdrOutId, OutItemStatus.Remake);
            web.Get("/Outward/NBRPayment170.aspx?id=" + item.EdrOutId);
            web.Post("btnDeleteItem");
            Assert.True(web.Has("Item Deletion Successful"), Message(web));
            Assert.Equal((int)OutItemStatus.Deleted, Item(item.EdrOutId).Status);
            // The delete undoes the 100500 parking, bringing the balance back to its starting
            // value.
            Assert.Equal(before, Balance(Funded));
        }

        // ---- Outward/EditItemInst170.aspx

        [Fact]
        public void BankTransferIsMadeFromTheOwnSettlementAccount()
        {
            // A bank-to-bank item has no receiver account field, so a unique purpose is how the
            // item is found again.
            var purpose = TestData.Unique("Placement ");
            var web = Open(Maker, "/Outward/EditItemInst170.aspx");
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("tbAmount", "200000.00"), ("tbPurpose", purpose));

            Assert.True(web.Has("Item Creation Successful."), Message(web));
            using (var db = new EFT_NewEntities())
            {
                var item = db.EdrOuts.Single(a => a.Purpose == purpose);
                // The expected sender is the first BDT settlement account in BankAccounts. The
                // receiver is the first BDT account listed for bank 020 in BankAccountOthers.
                var settlement = db.BankAccounts.First(a => a.Currency == "BDT" && a.AcType == Constants.Settlement).Number;
                var other = db.BankAccountOthers.First(a => a.BankCode == "020" && a.Currency == "BDT").Number;
                Assert.Equal((settlement, other, (int)LocalInstrument.Fcy, (int)OutItemStatus.Created),
                    (item.SenderAccount, item.ReceiverAccount, item.LocalInstrument, item.Status));
                // The item's other branch has to start with the chosen bank code.
                Assert.StartsWith("020", item.OtherBranch);
            }
        }

        // ---- Outward/OneToMany170.aspx and Outward/NBRPaymentBulk170.aspx

        [Theory]
        [InlineData("/Outward/OneToMany170.aspx", false)]
        [InlineData("/Outward/NBRPaymentBulk170.aspx", true)]
        public void UploadedBatchIsCheckedInT24ThenInsertedWithParking(string page, bool nbr)
        {
            var before = Balance(Funded);
            // Two unique receivers, so each inserted item can be found on its own.
            var (first, second) = (TestData.Unique("B"), TestData.Unique("B"));
            var file = TestData.Unique("batch") + ".xls";
            var web = Open(Maker, page);

            web.Upload("btParseXlsFile", "FileUploadExcel", file, Batch(Funded, nbr, (first, "1000.50"), (second, "2000")));
            // The parsed page shows the batch total with a thousands separator: 1000.50 + 2000 =
            // 3,000.50.
            Assert.True(web.Has("3,000.50"), Message(web));
            web.Post("BtInsertItems");

            Assert.True(web.Has("Items Inserted Seccessfully."), Message(web));
            // The batch is debited in one step, 3000.50 in total, and each item keeps an
            // unauthorised parking transfer.
            Assert.Equal(before - 3000.50m, Balance(Funded));
            foreach (var receiver in new[] { first, second })
            {
                var item = ItemTo(receiver);
                Assert.Equal(((int)OutItemStatus.Created, Funded), (item.Status, item.SenderAccount));
                Assert.Equal("INAU", TransferStatus(item.CbsTxIdParking));
            }
            // The upload is logged under its file name.
            using (var db = new EFT_NewEntities()) Assert.True(db.FileLogs.Any(a => a.FileName == file));

            web.Get(page);
            // The same file name is uploaded again with different content. The duplicate check
            // fires on the name, because the rows differ.
            web.Upload("btParseXlsFile", "FileUploadExcel", file, Batch(Funded, nbr, (first, "1")));
            Assert.True(web.Has("Duplicate file found!"), Message(web));
        }

        [Theory]
        [InlineData("/Outward/OneToMany170.aspx", false)]
        [InlineData("/Outward/NBRPaymentBulk170.aspx", true)]
        public void BatchIsValidatedOrCancelledWithoutInserting(string page, bool nbr)
        {
            var receiver = TestData.Unique("B");
            var web = Open(Maker, page);

            // The validate button only validates. The later assert shows nothing was inserted.
            web.Upload("btValidateXlsFile", "FileUploadExcel", TestData.Unique("v") + ".xls", Batch(Funded, nbr, (receiver, "10")));
            Assert.True(web.Has("Validation Success."), Message(web));
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("c") + ".xls", Batch(Funded, nbr, (receiver, "10")));
            // An empty settlement date is refused before anything is inserted.
            web.Post("BtInsertItems", ("tbsettDate", ""));
            Assert.Contains("Settlement Date Error.", Message(web));
            // A valid date in dd/MM/yyyy with a currency that has no GL account fails at the next
            // rule.
            web.Post("BtInsertItems", ("tbsettDate", DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)), ("ddlCurrency", "BTN"));
            Assert.StartsWith("No Gl Account found", Message(web));
            Assert.Null(ItemTo(receiver));
            // Cancelling drops the parsed batch without inserting it.
            web.Post("BtnCancelItems");

            Assert.True(web.Has("Batch Deletion Seccessful."), Message(web));
            Assert.Null(ItemTo(receiver));
        }

        [Fact]
        public void BatchRowsOverTheBalanceAreMarkedAndCannotBeInserted()
        {
            var receiver = TestData.Unique("B");
            var web = Open(Maker, "/Outward/OneToMany170.aspx");

            // Two 60.00 rows on Small. The second receiver adds "X" so the two rows differ.
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("over") + ".xls", Batch(Small, false, (receiver, "60"), (receiver + "X", "60")));

            // Rows over the balance are shaded in this colour, and the insert button is disabled.
            Assert.True(web.Has("#FE7070"), Message(web));
            Assert.Matches("<input[^>]*BtInsertItems\"[^>]*disabled", web.Html);
        }

        [Fact]
        public void BatchInsertRollsBackWhenATransferFails()
        {
            var (first, second) = (TestData.Unique("B"), TestData.Unique("B"));
            var web = Open(Maker, "/Outward/OneToMany170.aspx");
            web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("roll") + ".xls", Batch(Small, false, (first, "30"), (second, "40")));
            // The negative lookahead shows the insert button is enabled, meaning both rows passed
            // the balance pre-check.
            Assert.Matches("<input[^>]*BtInsertItems\"(?![^>]*disabled)", web.Html);

            // The balance drops between the pre-check and the insert, so the second transfer is refused.
            var start = Balance(Small);
            // A direct T24 transfer takes 50.00 from Small to Parking after the parse, so the
            // insert finds less money than the pre-check saw.
            var drain = Cbs(() => T24.FundTransfer(Settings.T_FtVersionAuth, "1", Small, Parking, TestData.Unique("drain"), "BD0010001",
                "BDT", "50.00", "test", null, false, false, "test", "b", "b", "a", "n"));
            Assert.True(drain.Success, drain.ErrorMessage);
            try
            {
                web.Post("BtInsertItems");

                // The message names the parking transfer that failed, and neither item is kept.
                Assert.Contains("Acc to Ho Parking-1 Failed", Message(web));
                Assert.Null(ItemTo(first));
                Assert.Null(ItemTo(second));
                // Only the drain has moved money, which means the first row's debit was undone
                // when the insert failed.
                Assert.Equal(start - 50m, Balance(Small));
            }
            finally
            {
                // Runs even if the asserts fail, deleting the drain transfer by its T24 id.
                Cbs(() => T24.DelRevAuth("D", "drain", "BD0010001", drain.T24TxId));
            }
        }

        // ---- Outward/CheckItem170.aspx

        [Fact]
        public void CheckerAuthorisesInT24ReturnsForRemakeAndDeletes()
        {
            var maker = SignInTests.SignIn(Maker.Value, "Test@1234");
            // Amounts start just above 100000 because 99999.99 is refused as below the minimum.
            // Distinct amounts keep the three items apart.
            var (approved, remade, deleted) = (MakeTransfer(maker, 100001m), MakeTransfer(maker, 100002m), MakeTransfer(maker, 100003m));
            var web = Open(Checker, "/Outward/CheckItem170.aspx");

            web.PostBack(Row(web, approved.EdrOutId) + "$LinkButtonCehcked", "");
            Assert.Equal((int)OutItemStatus.Checked, Item(approved.EdrOutId).Status);
            // The checked item is taken out of the send queue at once so it does not take a place
            // among the ten rows SendItem170 shows.
            Retire(approved);
            // Checking on this page authorises the item's parking transfer in T24.
            Assert.Equal("AUTH", TransferStatus(approved.CbsTxIdParking));

            web.PostBack(Row(web, remade.EdrOutId) + "$LinkButtonRm", "");
            Assert.Equal((int)OutItemStatus.Remake, Item(remade.EdrOutId).Status);

            web.PostBack(Row(web, deleted.EdrOutId) + "$LinkButtonDelete", "");
            // Deleting on the check page removes the row from the database and from the grid.
            Assert.Null(ItemTo(deleted.ReceiverAccount));
            Assert.False(web.Lists(deleted.EdrOutId));
        }

        [Fact]
        public void CheckerApprovesTheTickedItemsInT24()
        {
            var maker = SignInTests.SignIn(Maker.Value, "Test@1234");
            var items = new[] { MakeTransfer(maker, 100004m), MakeTransfer(maker, 100005m) };
            var web = Open(Checker, "/Outward/CheckItem170.aspx");

            // A ticked checkbox posts "on", so each selected row sends its prefix with "$chkRow".
            web.Post("btnCheckAll", items.Select(a => (Row(web, a.EdrOutId) + "$chkRow", "on")).ToArray());

            // Statuses are read before Retire, which may set them to Deleted.
            var statuses = items.Select(a => Item(a.EdrOutId).Status).ToList();
            Retire(items);
            Assert.Contains("Succeed Count: 2;", Message(web));
            Assert.All(statuses, a => Assert.Equal((int)OutItemStatus.Checked, a));
            Assert.All(items, a => Assert.Equal("AUTH", TransferStatus(a.CbsTxIdParking)));
        }

        // ---- Outward/SendItem170.aspx

        private static EdrOut MakeCheckedBankTransfer()
        {
            var purpose = TestData.Unique("Placement ");
            var web = Open(Maker, "/Outward/EditItemInst170.aspx");
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "020"));
            // Sent with the same priority value as the customer transfers so it shows in the same
            // High list.
            web.Post("btCreateItem", ("tbAmount", "200000.00"), ("tbPurpose", purpose), ("ddlPriority", "0011"));
            using (var db = new EFT_NewEntities())
            {
                var item = db.EdrOuts.AsNoTracking().Single(a => a.Purpose == purpose);
                // A bank transfer is checked on the plain CheckItem page, and test 411 shows
                // CheckItem170 does not list it.
                var checker = Open(Checker, "/Outward/CheckItem.aspx"); // no T24 parking to authorise
                checker.PostBack(Row(checker, item.EdrOutId) + "$LinkButtonCehcked", "");
                Assert.Equal((int)OutItemStatus.Checked, Item(item.EdrOutId).Status);
                return item;
            }
        }

        [Fact]
        public void BankTransferIsCheckedWithoutT24AndSentAsPacs009()
        {
            var bank = MakeCheckedBankTransfer();
            Assert.False(Open(Checker, "/Outward/CheckItem170.aspx").Lists(bank.EdrOutId));
            try
            {
                // Opens the High list, where this test's checked item is expected among the first
                // ten rows.
                var web = SendQueue();
                web.PostBack(Row(web, bank.EdrOutId) + "$LinkButtonSend", "");

                Assert.Contains("Message Sent", Message(web));
                // The file name starts with the item's TransactionId. The wildcard covers the
                // rest.
                var xml = OutwardFile("RTGS_Out_" + bank.TransactionId + "*.xml");
                Assert.Contains("<MsgDefIdr>pacs.009.001.04</MsgDefIdr>", xml);
                // The amount is written with two decimals.
                Assert.Contains(">200000.00<", xml);
            }
            finally
            {
                Retire(bank);
            }
        }

        [Fact]
        public void BankTransferSentBackIsOpenedForCorrection()
        {
            var purpose = TestData.Unique("Placement ");
            var web = Open(Maker, "/Outward/EditItemInst170.aspx");
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "020"));
            web.Post("btCreateItem", ("tbAmount", "150000.00"), ("tbPurpose", purpose));
            EdrOut item;
            using (var db = new EFT_NewEntities()) item = db.EdrOuts.AsNoTracking().Single(a => a.Purpose == purpose);
            var checker = Open(Checker, "/Outward/CheckItem.aspx");
            // The checker sends the item back to the maker for correction.
            checker.PostBack(Row(checker, item.EdrOutId) + "$LinkButtonRm", "");

            web.Get("/Outward/EditItemInst170.aspx?id=" + item.EdrOutId);
            // Only the amount is posted. The reopened form keeps its other values.
            web.Post("btCreateItem", ("tbAmount", "160000.00"));

            // The correction saves the new amount and puts the item back in Created.
            Assert.Equal(((int)OutItemStatus.Created, 160000m), (Item(item.EdrOutId).Status, Item(item.EdrOutId).Amount));
            SetStatus(item.EdrOutId, OutItemStatus.Deleted);
        }

        private static WebSession SendQueue()
        {
            var web = Open(Sender, "/Outward/SendItem170.aspx");
            // The sender page lists items by priority, and this postback opens the High list.
            web.PostBack("ctl00$MainContent$linkHigh", "");
            return web;
        }

        [Fact]
        public void SenderSendsOneItemOrTheTickedOnesAsPacsFiles()
        {
            var (one, bank) = (MakeCheckedTransfer(100006m), MakeCheckedBankTransfer());
            try
            {
                var web = Open(Sender, "/Outward/SendItem170.aspx");
                // Before a list is picked, the page shows the BDT total and how many items are in
                // High.
                Assert.Matches("LabelBdt\"[^>]*>[0-9,.]+ BDT<", web.Html);
                Assert.Matches("linkHigh\"[^>]*>High \\([0-9]+\\)<", web.Html);
                web.PostBack("ctl00$MainContent$linkHigh", "");

                web.PostBack(Row(web, one.EdrOutId) + "$LinkButtonSend", "");
                Assert.Contains("Message Sent", Message(web));
                // Sends the ticked rows one by one and reports each item as "ID:<id> :Message
                // Sent".
                web.Post("btnSendAll", (Row(web, bank.EdrOutId) + "$chkRow", "on"));
                Assert.Contains("ID:" + bank.EdrOutId + " :Message Sent", Message(web));
            }
            finally
            {
                Retire(one, bank);
            }

            // These asserts come after Retire on purpose: sent items are no longer ReadyToSend, so
            // Retire leaves their status alone.
            foreach (var (item, message) in new[] { (one, "pacs.008"), (bank, "pacs.009") })
            {
                Assert.Equal((int)OutItemStatus.Sent, Item(item.EdrOutId).Status);
                var file = OutwardFile("RTGS_Out_" + item.TransactionId + "_*.xml");
                Assert.Contains("<TxId>" + item.TransactionId + "</TxId>", file);
                Assert.Contains(message, file);
            }
        }

        [Fact]
        public void SenderSendsTheTickedCustomerItemsAsOneMessage()
        {
            var (a, b) = (MakeCheckedTransfer(100007m), MakeCheckedTransfer(100008m));
            try
            {
                var web = SendQueue();
                // Both customer items are ticked, and btnSendMultiple puts them in one message.
                web.Post("btnSendMultiple", (Row(web, a.EdrOutId) + "$chkRow", "on"), (Row(web, b.EdrOutId) + "$chkRow", "on"));
                Assert.Contains("Item Count:2 :Message Sent", Message(web));
            }
            finally
            {
                Retire(a, b);
            }

            // The shared file is named after the first item's TransactionId and contains both
            // TxIds.
            var file = OutwardFile("RTGS_Out_" + a.TransactionId + "_*.xml");
            Assert.Contains("<NbOfTxs>2</NbOfTxs>", file);
            foreach (var item in new[] { a, b })
            {
                Assert.Equal((int)OutItemStatus.Sent, Item(item.EdrOutId).Status);
                Assert.Contains("<TxId>" + item.TransactionId + "</TxId>", file);
            }
        }

        // ---- reversal on Outward/SendItem170.aspx and Outward/ItemStatus170.aspx

        [Theory]
        [InlineData("/Outward/SendItem170.aspx", "linkHigh")]
        [InlineData("/Outward/ItemStatus170.aspx", "linkReadySend")]
        public void CheckedItemIsReversedInT24(string page, string link)
        {
            var item = MakeCheckedTransfer(100009m);
            // Read after the item is made, so its parking debit is already taken. The reversal
            // should add exactly 100009 back.
            var before = Balance(Funded);
            var web = Open(Sender, page);
            web.PostBack("ctl00$MainContent$" + link, "");

            try
            {
                // Inside try so the item still leaves the queue if the postback throws.
                web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonReverse", "");
            }
            finally
            {
                Retire(item);
            }

            Assert.Contains("Reversed ID - " + item.EdrOutId, Message(web));
            Assert.Equal((int)OutItemStatus.Reversed, Item(item.EdrOutId).Status);
            // Reversing a checked customer item reverses its authorised parking transfer in T24.
            Assert.Equal("REV", TransferStatus(item.CbsTxIdParking));
            Assert.Equal(before + 100009m, Balance(Funded));
        }

        [Theory]
        [InlineData("/Outward/SendItem170.aspx", "linkHigh")]
        [InlineData("/Outward/ItemStatus170.aspx", "linkReadySend")]
        public void CheckedBankTransferIsReversedByStatusOnly(string page, string link)
        {
            var item = MakeCheckedBankTransfer();
            var web = Open(Sender, page);
            web.PostBack("ctl00$MainContent$" + link, "");

            try
            {
                web.PostBack(Row(web, item.EdrOutId) + "$LinkButtonReverse", "");
            }
            finally
            {
                Retire(item);
            }

            Assert.Contains("Reversed ID - " + item.EdrOutId, Message(web));
            Assert.Equal((int)OutItemStatus.Reversed, Item(item.EdrOutId).Status);
            // Only the status changes. A bank transfer has no parking transfer id to reverse.
            Assert.Null(Item(item.EdrOutId).CbsTxIdParking);
        }

        // ---- Outward/ItemStatus170.aspx

        [Theory]
        [InlineData("btnGetStatus", "RTGS_Get_Tx_Req_", "camt.005")]
        [InlineData("btnCancelAll", "RTGS_Cancel_Tx_Req_", "camt.008")]
        [InlineData("btnChangePriority", "RTGS_Change_Pty_Tx_Req_", "camt.007")]
        public void StatusPageWritesRequestFilesForTheTickedItems(string button, string prefix, string message)
        {
            var item = MakeCheckedTransfer(100010m);
            var web = Open(Sender, "/Outward/ItemStatus170.aspx");
            Assert.Matches("linkReadySend\"[^>]*>ReadyToSend \\([0-9]+\\)<", web.Html);
            web.PostBack("ctl00$MainContent$linkReadySend", "");
            // This page's grid names its hidden id field hdEdrOutId2, not the default.
            var row = Row(web, item.EdrOutId, "hdEdrOutId2");
            // The item is retired before posting. The row prefix read earlier still names the
            // page's checkbox, because the page is not reloaded.
            Retire(item);

            web.Post(button, (row + "$chkRow", "on"));

            // Each button writes a request file whose name starts with its prefix and the item's
            // TransactionId.
            Assert.Contains(message, OutwardFile(prefix + item.TransactionId + "_*.xml"));
        }

        [Fact]
        public void InwardReturnInBridgeErrorIsPaidFromTheParkingAccount()
        {
            var before = Balance(Funded);
            long id;
            using (var db = new EFT_NewEntities())
            {
                // Inserted straight into the database as a returned item in BridgeError, with
                // Funded as receiver, so the reversal pays into a known account.
                var item = new EdrOut
                {
                    TransactionId = TestData.Unique("IR"), ItemType = (int)ItemType.Return, Status = (int)OutItemStatus.BridgeError,
                    Amount = 2500m, Currency = "BDT", CategoryPurpose = "001", ServiceLevel = "0030", AdviceNo = 1,
                    CreationDate = DateTime.Now, SettlementDate = DateTime.Now, OtherBranch = "020152019", OwnBranch = 1,
                    ReceiverAccount = Funded, ReceiverName = "OUTWARD TEST SENDER", SenderAccount = "55500011", SenderName = "X SENDER",
                    MakerName = "o170", Purpose = "Return",
                };
                db.EdrOuts.Add(item);
                db.SaveChanges();
                id = item.EdrOutId;
            }
            var web = Open(Sender, "/Outward/ItemStatus170.aspx");
            // Opens the page's list of returns in bridge error, where this item is expected.
            web.PostBack("ctl00$MainContent$linkReturnBrigde", "");

            web.PostBack(Row(web, id) + "$LinkButtonReverse", "");

            Assert.Contains("Inward Return Reverse Tx with T24 Transaction:FT", Message(web));
            // The reversal records the new T24 transfer id on the item.
            Assert.StartsWith("FT", Item(id).CbsTxIdParking);
            Assert.Equal((int)OutItemStatus.Reversed, Item(id).Status);
            Assert.Equal(before + 2500m, Balance(Funded));

            // The page still shows the row after the first reversal, and reversing again must not
            // pay a second time.
            web.PostBack(Row(web, id) + "$LinkButtonReverse", ""); // the row is still on the page
            Assert.Equal(before + 2500m, Balance(Funded));
        }

        // ---- rules

        [Theory]
        [InlineData(Funded, "10.00", true, null, null)]
        [InlineData(Small, "1000000.00", false, "-1", "INSUFFICIENT FUNDS")]
        [InlineData("1009999999999", "10.00", false, "-1", "DEBIT ACCOUNT NOT FOUND")]
        public void T24TransferRepliesAreParsed(string debit, string amount, bool success, string code, string message)
        {
            // Calls the T24 client directly with Parking as the credit account and changes only
            // the debit account and amount between cases.
            var reply = Cbs(() => T24.FundTransfer(Settings.T_FtVersionAuth, "0", debit, Parking, "rule", "BD0010001", "BDT", amount,
                "test", null, false, false, "test", "b", "b", "a", "n"));

            // BridgeError stays false in all three cases, so even the refusals are parsed replies
            // from T24 rather than failed calls.
            Assert.Equal((success, code, false), (reply.Success, reply.ErrorCode, reply.BridgeError));
            if (success) Assert.StartsWith("FT", reply.T24TxId);
            else Assert.StartsWith(message, reply.ErrorMessage);
        }

        [Theory]
        [InlineData("inpUt#1")]
        [InlineData("a&routineId=x")]
        public void T24CallsCarryAPasswordWithQuerySymbols(string password)
        {
            // The password contains '#', '&' or '=' and is set in the session by Cbs.
            var account = Cbs(() => T24.GetAccount(Funded), password);
            var refusal = Cbs(() => T24.DelRevAuth("A", "rule", "BD0010001", "FT00000000000"), password);

            Assert.True(account.Success, account.ErrorMessage);
            // An id that does not exist still gets T24's own refusal text, showing the call
            // reached T24 and was answered.
            Assert.StartsWith("TRANSACTION NOT FOUND", refusal.ErrorMessage);
        }

        [Theory]
        [InlineData("99999.99", Funded, "Amount is lower than minimum limit")]
        [InlineData("300000.00", Funded, "Make Limit Exceeded! Limit: 200000")]
        [InlineData("150000.00", Small, "Acc to Ho Parking-0 Failed::INSUFFICIENT FUNDS")]
        public void TransferOutsideTheLimitsOrBalanceIsRefusedWithoutMovingMoney(string amount, string account, string refusal)
        {
            // The maker's BDT limit is set to 200000, so 300000 goes over it while 150000 stays
            // within it and fails only on Small's balance.
            var maker = TestData.UserLike("maker170", u => u.UserLimits.Single(l => l.Currency == "BDT").MakerLimit = 200000m);
            var before = Balance(account);
            var receiver = TestData.Unique("R");
            var web = SignInTests.SignIn(maker, "Test@1234");
            web.Get("/Outward/EditItem170.aspx");
            web.PostBack("DropDownListBank", "", ("DropDownListBank", "020"));
            // The sender fields are posted directly rather than filled through GetInfo.
            web.Post("btCreateItem", ("tbSenderAcc", account), ("tbSenderName", "OUTWARD TEST"), ("tbAmount", amount),
                ("txtPurpose", "Trade payment"), ("tbRcvAccountNum", receiver), ("tbRcvName", "JOHN DOE"));

            Assert.StartsWith(refusal, Message(web));
            Assert.Null(ItemTo(receiver));
            // No refusal moves money, whether it comes from the page's limits or from T24.
            Assert.Equal(before, Balance(account));
        }

        [Fact]
        public void CheckerDoesNotSeeItemsAboveItsLimit()
        {
            var item = MakeTransfer(SignInTests.SignIn(Maker.Value, "Test@1234"), 150000m);
            // The checker limit is 149999.99, one hundredth below the item's 150000, so the item
            // is left out of the list.
            var checker = TestData.UserLike("checker170", u => u.UserLimits.Single(l => l.Currency == "BDT").CheckerLimit = 149999.99m);

            var web = SignInTests.SignIn(checker, "Test@1234");
            web.Get("/Outward/CheckItem170.aspx");

            Assert.False(web.Lists(item.EdrOutId));
        }
    }
}
