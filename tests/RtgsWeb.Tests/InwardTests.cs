/*
 * Each test drives the site through WebSession, signed in as a user that TestData.UserLike picks,
 * after writing EdrIn rows straight into the database with Entity Framework or, for returns,
 * through InwardTransRepo. It then checks the effect in the database, in the core-banking accounts
 * file, in written mail and in outward XML files. The helpers find grid controls in the rendered
 * HTML by regex: InRow by a row's hidden id, Link by a LinkButton's postback target, and Count by
 * the "(n)" in a link's text. Tests that change BranchOutRetTime put the kept value back in
 * finally, because every later test reads the same setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Inward payments: the RTGS adapter leaves them as EdrIn rows; makers mark returns, checkers approve them or
    /// accept (posting to the T24 stand-in and mailing the customer through the SMTP stand-in), senders send the
    /// returns (pacs.004 / pacs.009 files), and the status pages and the repair page follow them.
    /// </summary>
    public class InwardTests
    {
        /// <summary>Receiver account of the T24 stand-in kept for these tests (stubs/cbs/accounts.txt).</summary>
        private const string Receiver = "1001800000001";

        /// <summary>The T24 stand-in's live balances (stubs/cbs/App_Data/accounts.txt; tests run in tests/RtgsWeb.Tests/bin/Debug/net48).</summary>
        private static readonly string AccountsFile = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "cbs", "App_Data", "accounts.txt"));

        /// <summary>An inward item as the RTGS adapter stores it, settled today, from Alpha Bank's Motijheel branch.</summary>
        private static EdrIn NewItem(InItemStatus status, long ownBranch = 1, string account = Receiver, int localInstrument = 0,
            ItemType type = ItemType.Inward, decimal amount = 1234.50m)
        {
            // Every id field is built from this one value ("M", "I" and "E" prefixes, and the file
            // name), so the pages and files the test checks can be matched to this row.
            var tx = TestData.Unique("IN");
            using (var db = new EFT_NewEntities())
            {
                // OwnBranch decides which branch's pages list the row; the theories pair 1 with
                // the 170 users, 2 with the branch user and 3 with the 055 users.
                var item = new EdrIn
                {
                    TransactionId = tx, MessageId = "M" + tx, InstructionId = "I" + tx, EndToEndId = "E" + tx,
                    ItemType = (int)type, Status = (int)status, LocalInstrument = localInstrument, Amount = amount,
                    Currency = "BDT", ServiceLevel = "0030", CategoryPurpose = "CASH", CreationDate = DateTime.Now,
                    SettlementDate = DateTime.Now, ReceiverAccount = account, ReceiverName = "INWARD TEST RECEIVER",
                    SenderAccount = "2001100000009", SenderName = "ALPHA CUSTOMER", OtherRtNo = "020261010", OtherBank = "020",
                    OwnBranch = ownBranch, FilenameItem = "in_" + tx + ".xml",
                };
                // Saved straight to the table, so no page logic runs before the test starts.
                db.EdrIns.Add(item);
                db.SaveChanges();
                // After SaveChanges the entity carries its database key, which the tests put into
                // page URLs and use in lookups.
                return item;
            }
        }

        /// <summary>An item with its return, as a maker's return (UnderProcess) or a failed T24 posting (OnHold) leaves it.</summary>
        private static EdrIn ItemWithReturn(InItemStatus status, string account = Receiver, int localInstrument = 0)
        {
            // The item is first stored with the same status the return is recorded under.
            var item = NewItem(status, account: account, localInstrument: localInstrument);
            var repo = new InwardTransRepo();
            // Records an AC04 return under the maker name "maker"; only an OnHold item gets a
            // core-banking failure text, the others get an empty one.
            repo.AddUpdateEdrInReturn(item.EdrInId, status, "AC04", "AC04 : ClosedAccountNumber", "maker", status == InItemStatus.OnHold ? "BridgeError timeout" : "", 1);
            // Shows the repository's own message when the return could not be stored.
            Assert.False(repo.IsError, repo.Message);
            return item;
        }

        /// <summary>
        /// Reads the row again in a fresh context.
        /// </summary>
        private static EdrIn Stored(long id)
        {
            // A new context is used each time so the status comes from the database as the site
            // left it, not from an entity tracked earlier; Single throws when the row is gone.
            using (var db = new EFT_NewEntities()) return db.EdrIns.Single(a => a.EdrInId == id);
        }

        /// <summary>
        /// Null when no return row exists for the item.
        /// </summary>
        private static EdrInReturn StoredReturn(long id)
        {
            // SingleOrDefault gives null when there is no return row and throws if there are two.
            using (var db = new EFT_NewEntities()) return db.EdrInReturns.SingleOrDefault(a => a.EdrInId == id);
        }

        /// <summary>The UniqueID of a control in the grid row whose hidden field holds value.</summary>
        private static string InRow(WebSession web, string hidden, long value, string control)
        {
            // Grid controls post under $-joined UniqueIDs, so the hidden field's name minus its
            // own id is the row's prefix; e.g. "grid$ctl03$hdEdrInId" with value 57 and control
            // "lbSend" gives "grid$ctl03$lbSend".
            var m = Regex.Match(web.Html, "name=\"([^\"]*)\\$" + hidden + "\" value=\"" + value + "\"");
            Assert.True(m.Success, "row of " + value + " not listed");
            return m.Groups[1].Value + "$" + control;
        }

        /// <summary>The UniqueID a LinkButton posts back with.</summary>
        private static string Link(WebSession web, string id)
        {
            // The page writes the quotes of __doPostBack as &#39;, and the pattern matches them as
            // written; when the link is absent the failed match gives an empty string.
            return Regex.Match(web.Html, "__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;").Groups[1].Value;
        }

        /// <summary>The number a status page shows in a link's text, "Name (n)"; 0 when the link is not shown.</summary>
        private static int Count(WebSession web, string link)
        {
            // The id may carry a naming-container prefix ending in "_"; the number is the first
            // "(digits)" in the link's text, e.g. "Inward (4)" gives 4.
            var m = Regex.Match(web.Html, "id=\"(?:[^\"]*_)?" + link + "\"[^>]*>[^<(]*\\((\\d+)\\)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        /// <summary>
        /// Each line is "account|...|balance"; the third field is the balance.
        /// </summary>
        private static decimal Balance(string account)
        {
            // Before its first call the stand-in has not yet copied its starting balances into App_Data.
            var file = File.Exists(AccountsFile) ? AccountsFile : Path.Combine(Path.GetDirectoryName(AccountsFile), "..", "accounts.txt");
            // Single throws if the account is missing or listed twice.
            var line = File.ReadAllLines(file).Single(a => a.StartsWith(account + "|"));
            // Parsed with the invariant culture so the decimal point does not depend on the
            // machine's culture.
            return decimal.Parse(line.Split('|')[2], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void MakerListsTodaysItemsAndMarksOneForReturn()
        {
            // A Maker item is one the maker list offers for processing.
            var item = NewItem(InItemStatus.Maker);
            // The user name returned here is the one later expected as the return's MakerName.
            var maker = TestData.UserLike("maker170");
            var web = SignInTests.SignIn(maker);
            web.Get("/Inward/MakeItem170.aspx");
            Assert.True(web.Has("MakeItemProcess.aspx?edrId=" + item.EdrInId));

            web.Get("/Inward/MakeItemProcess.aspx?edrId=" + item.EdrInId);
            Assert.True(web.Has(item.TransactionId));
            // Posting the Return button with a reason both changes the item's status and writes
            // the EdrInReturn row.
            web.Post("Return", ("comboRejectReasons", "AC04"));

            Assert.True(web.Has("Item marked as return."));
            Assert.Equal((int)InItemStatus.UnderProcess, Stored(item.EdrInId).Status);
            var ret = StoredReturn(item.EdrInId);
            // The stored message joins the code and its reason text; the maker is the signed-in
            // user, not the "maker" name the ItemWithReturn helper uses.
            Assert.Equal(("AC04", "AC04 : ClosedAccountNumber", maker), (ret.ReturnCode, ret.ReturnMessage, ret.MakerName));
        }

        [Fact]
        public void CheckerListsReturnsAndApprovesOne()
        {
            // An UnderProcess item with its return is what a maker's return leaves, so it is on
            // the checker's list.
            var item = ItemWithReturn(InItemStatus.UnderProcess);
            var web = SignInTests.SignIn(TestData.UserLike("checker170"));
            web.Get("/Inward/CheckItem170.aspx");
            Assert.True(web.Has("CheckItemProcess.aspx?edrId=" + item.EdrInId));

            web.Get("/Inward/CheckItemProcess.aspx?edrId=" + item.EdrInId);
            Assert.True(web.Has("AC04 : ClosedAccountNumber"));
            // For the checker the same Return button approves the maker's return instead of
            // creating one.
            web.Post("Return", ("comboRejectReasons", "AC04"));

            Assert.True(web.Has("Item marked as return."));
            Assert.Equal((int)InItemStatus.ReturnApproved, Stored(item.EdrInId).Status);
        }

        [Fact]
        public void Checker055ListsItemsPendingCheck()
        {
            // The 055 checker list takes InvalidPendingProc items of branch 3.
            var item = NewItem(InItemStatus.InvalidPendingProc, ownBranch: 3);
            var web = SignInTests.SignIn(TestData.UserLike("checker055"));
            web.Get("/Inward/CheckItem.aspx");

            Assert.True(web.Has("CheckItemProcess.aspx?edrId=" + item.EdrInId));
        }

        [Fact]
        public void AcceptPostsToT24AndMailsTheCustomer()
        {
            // Only a BridgedEdrReception item may be accepted; see
            // AcceptIsRefusedUnlessTheBridgeFailed.
            var item = ItemWithReturn(InItemStatus.BridgedEdrReception);
            // The balance is read first and compared as a difference, because other runs also
            // credit this account.
            var before = Balance(Receiver);
            var web = SignInTests.SignIn(TestData.UserLike("checker170"));
            web.Get("/Inward/CheckItemProcess.aspx?edrId=" + item.EdrInId);
            web.Post("btnAccept");

            var stored = Stored(item.EdrInId);
            // The page reports the core-banking transaction id that is stored on the item.
            Assert.True(web.Has("with T24 Transaction:" + stored.CbsTxId), web.Html);
            Assert.Equal((int)InItemStatus.Completed, stored.Status);
            // The credit is the item's amount: 1234.50 more than before.
            Assert.Equal(before + item.Amount, Balance(Receiver));
            // Exactly one mail file in the mail folder must name this item's transaction; the
            // amount is shown with a thousands separator, 1,234.50.
            var mail = Directory.GetFiles("/tmp/rtgsweb/mail/new").Select(File.ReadAllText).SingleOrDefault(a => a.Contains(item.TransactionId));
            Assert.NotNull(mail);
            Assert.Contains("To: inward.receiver@example.com", mail);
            Assert.Contains("Your account " + Receiver + " has been credited with BDT 1,234.50", mail);
        }

        [Theory]
        [InlineData(0, "urn:iso:std:iso:20022:tech:xsd:pacs.004.001.04")]
        [InlineData(1, "urn:iso:std:iso:20022:tech:xsd:pacs.009.001.04")]
        public void SendReturnWritesTheReturnFileAndMarksItSent(int localInstrument, string document)
        {
            // LocalInstrument 0 gives a pacs.004 return file and 1 gives a pacs.009 one, as the
            // inline data expects.
            var item = ItemWithReturn(InItemStatus.ReturnApproved, localInstrument: localInstrument);
            var web = SignInTests.SignIn(TestData.UserLike("sender170"));
            web.Get("/Inward/SendReturn.aspx");
            // Posts back the row's send link, found by the item's id in the row's hidden field.
            web.PostBack(InRow(web, "hdEdrInId", item.EdrInId, "lbSend"), "");

            Assert.True(web.Has("Message Sent"), web.Html);
            Assert.Equal((int)InItemStatus.ReturnFileSent, Stored(item.EdrInId).Status);
            // The file is named after the return's own copy (ReturnEdrInId), not after the
            // received item.
            var copy = new InwardTransRepo().GetEdrIns().Single(a => a.EdrInId == StoredReturn(item.EdrInId).ReturnEdrInId);
            // The "_D*" wildcard covers the rest of the name; Single requires exactly one such
            // file.
            var file = Directory.GetFiles("/tmp/rtgsweb/outward", "RTGS_OutRet_" + copy.TransactionId + "_D*.xml").Single();
            var xml = File.ReadAllText(file);
            Assert.Contains(document, xml);
            Assert.Contains(item.TransactionId, xml);
            Assert.Contains("AC04", xml);
        }

        [Fact]
        public void SendReturnIsRefusedOnceTheReturnTimeHasPassed()
        {
            var item = ItemWithReturn(InItemStatus.ReturnApproved);
            var settings = new SettingsRepository();
            // The current value is kept so that finally can restore it whatever the test does.
            var kept = settings.GetSettingsValue(DALSettings.BranchOutRetTime);
            var web = SignInTests.SignIn(TestData.UserLike("sender170"));
            // The page is loaded while the time is still open, so the refusal checked below comes
            // from the postback itself.
            web.Get("/Inward/SendReturn.aspx");
            try
            {
                // "00:00" is a time that has already passed at any hour of the day.
                settings.SetSettingsValue(DALSettings.BranchOutRetTime, "00:00");
                web.PostBack(InRow(web, "hdEdrInId", item.EdrInId, "lbSend"), "");
            }
            finally
            {
                settings.SetSettingsValue(DALSettings.BranchOutRetTime, kept);
            }

            Assert.Contains("/UnAuthorized.aspx?type=BranchOutRetTime", web.Url);
            // A refused send leaves the item's status as it was.
            Assert.Equal((int)InItemStatus.ReturnApproved, Stored(item.EdrInId).Status);
        }

        [Theory]
        [InlineData("maker055", "/Inward/MakeItem055.aspx", 3)]
        [InlineData("maker170", "/Inward/MakeItem170.aspx", 1)]
        public void MakerDownloadsTheCoreBankingSheetAndFinalizes(string maker, string page, long branch)
        {
            // ForExchange items are the ones these maker pages offer for the sheet and for
            // finalizing.
            var item = NewItem(InItemStatus.ForExchange, ownBranch: branch, amount: 555.55m);
            var web = SignInTests.SignIn(TestData.UserLike(maker));
            web.Get(page);
            var tick = InRow(web, "hfEdrInId", item.EdrInId, "chkRow");

            // A ticked row checkbox posts "on"; only ticked rows go into the sheet.
            web.Post("btnDlExcel", (tick, "on"));
            Assert.Contains("filename=cbs_in.xls", web.Headers["Content-Disposition"]);
            // The response is the sheet, read as ASCII text, so account and amount can be found in
            // it.
            var sheet = Encoding.ASCII.GetString(web.Body);
            Assert.Contains(Receiver, sheet);
            Assert.Contains("555.55", sheet);

            // After the download the session holds the sheet, not the page, so the page is fetched
            // again to find the row before finalizing.
            web.Get(page);
            web.Post("btnFinalize", (InRow(web, "hfEdrInId", item.EdrInId, "chkRow"), "on"));
            Assert.True(web.Has("1 Item(s) Updated to ForSending"));
            Assert.Equal((int)InItemStatus.ForSending, Stored(item.EdrInId).Status);
        }

        [Theory]
        [InlineData("sender170", "/Inward/ItemStatus170.aspx", "linkInward", 1, ItemType.Inward)]
        [InlineData("sender055", "/Inward/ItemStatus055.aspx", "linkInward", 3, ItemType.Inward)]
        [InlineData("branch170", "/Inward/ItemStatusBranch.aspx", "linkButtonInward_1", 2, ItemType.Inward)]
        [InlineData("sender170", "/Inward/IlfStatus.aspx", "linkIlfIn", 1, ItemType.ILF)]
        public void StatusPagesCountAndListTodaysItems(string like, string page, string link, long branch, ItemType type)
        {
            var web = SignInTests.SignIn(TestData.UserLike(like));
            web.Get(page);
            // The count is read before the item is added and compared afterwards, since other rows
            // of the day may already be counted.
            var before = Count(web, link);
            var item = NewItem(InItemStatus.Maker, ownBranch: branch, type: type);

            web.Get(page);
            Assert.Equal(before + 1, Count(web, link));
            // Posting back the count link lists the counted items, which must include the new one.
            web.PostBack(Link(web, link), "");
            Assert.True(web.Has(item.TransactionId));
        }

        [Fact]
        public void IlfStatusLinksToTheOwnBanksSendPage()
        {
            var web = SignInTests.SignIn(TestData.UserLike("sender170"));
            web.Get("/Inward/IlfStatus.aspx");

            // Only the send link's own tag is searched, so another link to the same page does not
            // count.
            Assert.Contains("href=\"/Outward/SendItem170.aspx\"", Regex.Match(web.Html, "<a[^>]*linkSendOutward[^>]*>").Value);
        }

        [Fact]
        public void Status170CreatesAnOutwardItemFromAReturn()
        {
            var item = ItemWithReturn(InItemStatus.ReturnApproved);
            // AddEdrInReturn stores the return copy (EdrIn1, ReturnEdrInId) that the status page
            // lists under not-completed items.
            var ret = new InwardTransRepo().AddEdrInReturn(item.EdrInId, new Core.DAL.Entities.BankDetail { RoutingNo = "170260000" }, DateTime.Now, DateTime.Now, 1);
            var web = SignInTests.SignIn(TestData.UserLike("sender170"));
            web.Get("/Inward/ItemStatus170.aspx");
            web.PostBack(Link(web, "LinkNotCompleted"), "");
            // The row is found by the copy's id, not by the received item's id.
            web.PostBack(InRow(web, "hdEdrInId", ret.ReturnEdrInId.Value, "lbCreateOutward"), "");

            Assert.True(web.Has("Outward Item Created:"), web.Html);
            using (var db = new EFT_NewEntities())
            {
                // The outward item is found by its purpose text, which names the copy's
                // transaction id.
                var created = db.EdrOuts.Single(a => a.Purpose == "Return of " + ret.EdrIn1.TransactionId);
                // The outward item sends the same amount back: its receiver is the original sender
                // and its sender is the original receiver.
                Assert.Equal((item.Amount, "2001100000009", Receiver), (created.Amount, created.ReceiverAccount, created.SenderAccount));
            }
        }

        [Fact]
        public void RepairChangesDateBranchAndStatus()
        {
            // A Maker item of branch 1 that the repair page can find.
            var item = NewItem(InItemStatus.Maker);
            var web = SignInTests.SignIn(TestData.UserLike("checker170"));
            web.Get("/Inward/RepairIn.aspx");
            // Each button posts only its own field; the item found first stays selected for the
            // later posts.
            web.Post("ButtonFind", ("TextItemIdFind", item.EdrInId.ToString()));
            Assert.True(web.Has(item.TransactionId));

            // The date is entered day first, as the stored date checked below shows.
            web.Post("ButtonSettDate", ("TextSettDate", "20/12/2026"));
            Assert.True(web.Has("Success : ButtonSettDate"));
            web.Post("ButtonOperBranch", ("ddlOperBranch", "2"));
            // The status list posts the status number.
            web.Post("ButtonStatus", ("ddlStatus", ((int)InItemStatus.Accepted).ToString()));

            var stored = Stored(item.EdrInId);
            Assert.Equal((new DateTime(2026, 12, 20), 2L, (int)InItemStatus.Accepted), (stored.SettlementDate, stored.OwnBranch, stored.Status));
        }

        [Fact]
        public void AcceptIsRefusedUnlessTheBridgeFailed()
        {
            // UnderProcess is not the status a failed core-banking posting leaves, so accepting is
            // refused.
            var item = ItemWithReturn(InItemStatus.UnderProcess);
            var web = SignInTests.SignIn(TestData.UserLike("checker170"));
            web.Get("/Inward/CheckItemProcess.aspx?edrId=" + item.EdrInId);
            web.Post("btnAccept");

            // The refusal leaves the status unchanged, as checked below.
            Assert.True(web.Has("Not Bridge Error Status"));
            Assert.Equal((int)InItemStatus.UnderProcess, Stored(item.EdrInId).Status);
        }

        [Fact]
        public void AcceptToAnAccountT24DoesNotKnowDishonoursTheItem()
        {
            // An account unknown to core banking makes the posting fail.
            var item = ItemWithReturn(InItemStatus.BridgedEdrReception, account: "1001899999999");
            var web = SignInTests.SignIn(TestData.UserLike("checker170"));
            web.Get("/Inward/CheckItemProcess.aspx?edrId=" + item.EdrInId);
            web.Post("btnAccept");

            Assert.True(web.Has("Item Marked as Dishonored"), web.Html);
            Assert.Equal((int)InItemStatus.Dishonoured, Stored(item.EdrInId).Status);
            var ret = StoredReturn(item.EdrInId);
            // The dishonour writes its own return: code AC01 under the maker name "Process", with
            // the failed posting's text.
            Assert.Equal(("AC01", "Process"), (ret.ReturnCode, ret.MakerName));
            Assert.StartsWith("Tx(0) Failed", ret.MessageCbs);
        }

        [Theory]
        [InlineData("maker170", "/Inward/MakeItemProcess.aspx", InItemStatus.Maker)]
        [InlineData("checker170", "/Inward/CheckItemProcess.aspx", InItemStatus.UnderProcess)]
        public void ReturnNeedsAReason(string like, string page, InItemStatus status)
        {
            // The item has a return already, so both pages show it with a reason list.
            var item = ItemWithReturn(status);
            var web = SignInTests.SignIn(TestData.UserLike(like));
            web.Get(page + "?edrId=" + item.EdrInId);
            // "000" is the list's unselected entry; the page asks for a reason and changes
            // nothing.
            web.Post("Return", ("comboRejectReasons", "000"));

            Assert.True(web.Has("Please select a reason."));
            Assert.Equal((int)status, Stored(item.EdrInId).Status);
        }

        [Theory]
        [InlineData("00:00")]
        [InlineData("late")]
        public void InwardListsCloseAfterTheReturnTimeExceptForAdmins(string time)
        {
            // Both "00:00" and a value that is not a time close the lists, as the inline data
            // shows.
            var settings = new SettingsRepository();
            var kept = settings.GetSettingsValue(DALSettings.BranchOutRetTime);
            // Both users sign in before the time changes, so only the list pages meet the closed
            // time.
            var checker = SignInTests.SignIn(TestData.UserLike("checker170"));
            // The admin signs in with its own password instead of the default one.
            var admin = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");
            try
            {
                // Both pages are requested while the setting is changed; finally puts it back even
                // if a request throws.
                settings.SetSettingsValue(DALSettings.BranchOutRetTime, time);
                checker.Get("/Inward/CheckItem170.aspx");
                admin.Get("/Inward/CheckItem170.aspx");
            }
            finally
            {
                settings.SetSettingsValue(DALSettings.BranchOutRetTime, kept);
            }

            Assert.Contains("/UnAuthorized.aspx?type=BranchOutRetTime", checker.Url);
            // The admin's request stays on the list page instead of being redirected.
            Assert.EndsWith("/Inward/CheckItem170.aspx", admin.Url);
        }
    }
}
