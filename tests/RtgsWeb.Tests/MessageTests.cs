/*
 * Drives the dashboards and Message pages of the running site through signed-in WebSession
 * objects, then checks the HTML and the effects on disk and in the database. Count tests read a
 * baseline, create items through ReportTests or EFT_NewEntities, reload the page and assert the
 * count grew by at least an amount, so rows already in the database don't matter. Pages that write
 * XML are checked by listing a folder before and after the post with NewFiles. The last theory
 * calls MessageRepository directly, with no page in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// The dashboards (About, BranchHome) and the Message pages through the running site: counts of made items,
    /// the camt.060 balance request, the camt.018 business-day request, notices to branches, camt.998 bank
    /// messages and the settlement report.
    /// </summary>
    public class MessageTests
    {
        /// <summary>The folder of the FTP stand-in that OutFtp ("in") names.</summary>
        private const string FtpIn = "/tmp/rtgsweb/ftp/in";

        private static WebSession Admin()
        {
            return SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");
        }

        /// <summary>The number in a dashboard link's text, e.g. "Cancelled (3)".</summary>
        private static int LinkCount(WebSession web, string id)
        {
            // The pattern anchors on "_" plus the id and a closing quote, which matches the end of
            // a generated client id, then skips attributes and link text up to the first "(" and
            // captures the digits inside it; "Cancelled (3)" gives 3. With no match the group is
            // empty and int.Parse throws, which fails the test.
            return int.Parse(Regex.Match(web.Html, "_" + id + "\"[^>]*>[^<(]*\\((\\d+)\\)").Groups[1].Value);
        }

        /// <summary>The count in a summary grid row (0 when there is no row).</summary>
        private static int SummaryCount(WebSession web, string name, string currency)
        {
            // The name, currency and count cells must be adjacent with no whitespace or
            // attributes, or the row is not found and 0 is returned.
            var m = Regex.Match(web.Html, "<td>" + name + "</td><td>" + currency + "</td><td>(\\d+)</td>");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        private static List<string> NewFiles(string folder, string pattern, Action action)
        {
            // Snapshot of full paths, so the Except below returns only files that appear during
            // the action and ignores those already present.
            var before = Directory.GetFiles(folder, pattern).ToList();
            action();
            return Directory.GetFiles(folder, pattern).Except(before).ToList();
        }

        [Fact]
        public void HeadOfficeDashboardCountsTodaysItemsOfAllBranchesAndShowsTheBalances()
        {
            var web = Admin();
            web.Get("/About.aspx");
            var cancelled = LinkCount(web, "linkCancelled");
            var inward = SummaryCount(web, "Inward Received", "JPY");
            // Next(100, 89900) gives 100 to 89899, so this is 101.00 to 998.99 with two decimals;
            // "0.00" formatting then reproduces it exactly in the assertion.
            var closing = 100 + new Random().Next(100, 89900) / 100m;

            // Creates two cancelled BDT outward items and two inward JPY items before the reload.
            ReportTests.MakeOut((int)OutItemStatus.Cancelled, "BDT", 1);
            ReportTests.MakeOut((int)OutItemStatus.Cancelled, "BDT", 2);
            ReportTests.MakeIn((int)ItemType.Inward, 0, "JPY", 2);
            using (var db = new EFT_NewEntities())
            {
                // First throws if branch 170 has no GBP settlement ("S") account.
                var gbp = db.BankAccounts.First(a => a.BankCode == "170" && a.AcType == "S" && a.Currency == "GBP");
                // Today's balance row with opening 50, expected on the dashboard as "50.00" next
                // to the random closing amount.
                db.BankAccountBalance052.Add(new BankAccountBalance052
                {
                    AccId = gbp.Id, DateBalance = DateTime.Now.Date, CreationTime = DateTime.Now, AmountOPBD = 50, AmountCLBD = closing,
                });
                db.SaveChanges();
            }
            web.Get("/About.aspx");

            Assert.True(LinkCount(web, "linkCancelled") >= cancelled + 2);
            Assert.True(SummaryCount(web, "Inward Received", "JPY") >= inward + 1);
            Assert.Matches("<td>GBP</td><td>50.00</td><td>" + closing.ToString("0.00") + "</td>", web.Html);
            // The query string is HTML-encoded in the href, hence "&amp;".
            Assert.Contains("href=\"/Outward/ItemStatus170.aspx?type=0&amp;status=6\"", web.Html);
        }

        [Fact]
        public void DashboardShowsZeroBalancesForACurrencyWithNoSettlementAccount()
        {
            var web = SignInTests.SignIn(TestData.UserLike("admin055"), "Admin@1234");
            using (var db = new EFT_NewEntities())
            {
                var jpy = db.BankAccounts.First(a => a.BankCode == "055" && a.AcType == "S" && a.Currency == "JPY");
                try
                {
                    // Changing AcType away from "S" leaves 055 with no JPY settlement account
                    // while the page is fetched.
                    jpy.AcType = "X";
                    db.SaveChanges();
                    web.Get("/About.aspx");
                }
                finally
                {
                    // Restored in finally so a failed Get cannot leave the account changed for
                    // other tests.
                    jpy.AcType = "S";
                    db.SaveChanges();
                }
            }

            // Checked after the restore because web.Html still holds the page fetched while the
            // account was changed.
            Assert.Contains("<td>JPY</td><td>0.00</td><td>0.00</td>", web.Html);
        }

        [Fact]
        public void BranchDashboardCountsItsOwnItemsAndLinksWithNumbers()
        {
            var web = SignInTests.SignIn(TestData.UserLike("branch170"));
            // A branch user lands on BranchHome rather than About after signing in.
            Assert.EndsWith("/BranchHome.aspx", web.Url);
            var cancelled = LinkCount(web, "linkCancelled");
            var inward = SummaryCount(web, "Inward Received", "EUR");

            ReportTests.MakeOut((int)OutItemStatus.Cancelled, "BDT", 2);
            ReportTests.MakeIn((int)ItemType.Inward, 0, "EUR", 2);
            web.Get("/BranchHome.aspx");

            Assert.True(LinkCount(web, "linkCancelled") >= cancelled + 1);
            Assert.True(SummaryCount(web, "Inward Received", "EUR") >= inward + 1);
            Assert.Contains("href=\"/Outward/ItemStatusBranch.aspx?type=0&amp;status=6\"", web.Html);
            // The inward link uses status=not, unlike the numeric status on the outward link.
            Assert.Contains("href=\"/Inward/ItemStatusBranch.aspx?type=1&amp;status=not\"", web.Html);
        }

        [Theory]
        [InlineData("admin", "GBP", "170100000005")]
        [InlineData("admin055", "EUR", "055100000003")]
        public void BalanceRequestWritesACamt060FileForTheOwnAccountAndUploadsIt(string admin, string currency, string account)
        {
            var web = SignInTests.SignIn(TestData.UserLike(admin), "Admin@1234");
            web.Get("/About.aspx");
            // Both lists are in page order, so the nth lbCamt060 postback target is paired with
            // the nth hdCurrency value.
            var links = Regex.Matches(web.Html, "__doPostBack\\(&#39;([^&]*lbCamt060)&#39;").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var currencies = Regex.Matches(web.Html, "hdCurrency\"[^>]*value=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            // If the currency is not on the page, IndexOf gives -1 and indexing the list throws.
            var uploaded = NewFiles(FtpIn, "Camt060_" + currency + "_*.xml", () => web.PostBack(links[currencies.IndexOf(currency)], ""));

            var xml = File.ReadAllText(Assert.Single(uploaded));
            Assert.Contains("camt.060.001.03", xml);
            Assert.Contains("<Ccy>" + currency + "</Ccy>", xml);
            Assert.Contains("<Id>" + account + "</Id>", xml);
            // A copy with the same file name must also sit in the local completed folder under
            // OutwardPath.
            Assert.True(File.Exists(Path.Combine(Settings.OutwardPath, Settings.OutLocalComplete, Path.GetFileName(uploaded[0]))));
            // The message id links the XML to the ReqResponses row recorded as Sent.
            var msgId = Regex.Match(xml, "<MsgId>(\\w+)</MsgId>").Groups[1].Value;
            using (var db = new EFT_NewEntities())
            {
                Assert.True(db.ReqResponses.Any(a => a.MessageId == msgId && a.ReqType == (short)FileType.Sent));
            }
        }

        [Fact]
        public void BusinessDayRequestWritesACamt018FileAndShowsTheResponse()
        {
            var web = Admin();
            web.Get("/Message/BusinessDay.aspx");

            // Clicking btSend should add exactly one request file to OutwardPath.
            var written = NewFiles(Settings.OutwardPath, "RTGS_Buiss_Day_Req_*.xml", () => web.Post("btSend"));

            Assert.True(web.Has("Business Day Request Generated"));
            var xml = File.ReadAllText(Assert.Single(written));
            Assert.Contains("camt.018.001.03", xml);
            var msgId = Regex.Match(xml, "<BizMsgIdr>(\\w+)</BizMsgIdr>").Groups[1].Value;
            var response = TestData.Unique("BusinessDayOpen");
            using (var db = new EFT_NewEntities())
            {
                // Single throws unless exactly one BusinessDay request has this id; writing
                // Response stands in for the reply that btShow then displays.
                var request = db.ReqResponses.Single(a => a.MessageId == msgId && a.ReqType == (short)DALUtilities.OutwardReqType.BusinessDay);
                request.Response = response;
                request.ResponseTime = DateTime.Now;
                db.SaveChanges();
            }

            web.Post("btShow");
            Assert.True(web.Has(response));
        }

        [Fact]
        public void NoticeSentToABranchIsReadAndDownloadedThere()
        {
            var subject = TestData.Unique("Notice");
            var admin = Admin();
            admin.Get("/Message/CreateMessage.aspx");
            // The branch is selected by the option value shown for its name.
            var motijheel = Regex.Match(admin.Html, "<option value=\"(\\d+)\">Motijheel Branch<").Groups[1].Value;

            admin.Post("btSend", ("lbBranchList", motijheel), ("tbSubject", subject), ("tbMessage", "Close at three"));
            // The expected text contains two spaces after "Message".
            Assert.True(admin.Has("Message  has been sent to Motijheel Branch"));

            var branch = SignInTests.SignIn(TestData.UserLike("branch170"));
            branch.Get("/Message/ViewMessage.aspx");
            Assert.True(branch.Has(subject));
            // A range with no notices should show the divnobatch panel (display:block); today's
            // range should hide it.
            branch.Post("btShow", ("tbStartDate", "01/01/2001"), ("tbEndDate", "02/01/2001"));
            Assert.Contains("display:block", Regex.Match(branch.Html, "id=\"[^\"]*divnobatch\"[^>]*").Value);
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            branch.Post("btShow", ("tbStartDate", today), ("tbEndDate", today));
            Assert.Contains("display:none", Regex.Match(branch.Html, "id=\"[^\"]*divnobatch\"[^>]*").Value);
            // The tempered pattern keeps the match inside a single table row that holds the
            // subject, and Singleline lets "." cross line breaks.
            var row = Regex.Match(branch.Html, "<tr>(?:(?!</tr>).)*" + subject + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            // The first .txt link in that row is the notice download.
            var download = Regex.Match(row, "href=\"([^\"]+\\.txt)\"").Groups[1].Value;

            branch.Get(download);
            // The downloaded text separates the label from the subject with a tab.
            Assert.Contains("Subject : \t" + subject, branch.Html);
            Assert.Contains("Close at three", branch.Html);
        }

        [Fact]
        public void BankMessageIsRecordedWrittenAsCamt998AndListed()
        {
            var text = TestData.Unique("Bank note ");
            var web = Admin();
            web.Get("/Message/MessageBank.aspx");

            // Button1 submits the message to bank "020".
            var written = NewFiles(Settings.OutwardPath, "RTGS_Out_Mess_*.xml",
                () => web.Post("Button1", ("DropDownListBank", "020"), ("tbMessage", text)));

            Assert.True(web.Has("Message Saved and XML Generated"));
            var xml = File.ReadAllText(Assert.Single(written));
            Assert.Contains("camt.998", xml);
            Assert.Contains("<Txt>" + text + "</Txt>", xml);
            // With bank 020 chosen, the XML must contain ALPHBDDH.
            Assert.Contains("ALPHBDDH", xml);

            web.Post("btShow");
            Assert.True(web.Has(text));
        }

        [Fact]
        public void SettlementReportShowsTheBalancesOfTheDayAndTheEntriesOfOne()
        {
            // Next(0, 7000) adds 0 to 6999 days to the start date, so each run usually uses a
            // different day.
            var day = new DateTime(2001, 1, 1).AddDays(new Random().Next(0, 7000));
            var tx = TestData.Unique("SETT");
            long balanceId;
            using (var db = new EFT_NewEntities())
            {
                var usd = db.BankAccounts.First(a => a.BankCode == "170" && a.AcType == "S" && a.Currency == "USD");
                var balance = new BankAccountBalance052 { AccId = usd.Id, DateBalance = day, CreationTime = day.AddHours(17), AmountOPBD = 10, AmountCLBD = 20 };
                db.BankAccountBalance052.Add(balance);
                // Saved first so balance.Id is set before the entry refers to it through
                // BalanceId.
                db.SaveChanges();
                db.BankAccountEntry052.Add(new BankAccountEntry052 { BalanceId = balance.Id, EntryTime = day.AddHours(10), TransactionId = tx, CrDr = "CRDT", Amount = 10 });
                db.SaveChanges();
                balanceId = balance.Id;
            }
            var web = Admin();
            web.Get("/Message/SettlementReport.aspx");

            web.Post("btShow", ("tbsettDate", day.ToString("dd/MM/yyyy")));
            // Finds the grid row whose cell holds exactly the new balance id.
            var row = Regex.Match(web.Html, "<tr>(?:(?!</tr>).)*<td>" + balanceId + "</td>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            Assert.Contains("170100000002", row);
            // The first postback link in that row opens the entry details for the balance.
            web.PostBack(Regex.Match(row, "__doPostBack\\(&#39;([^&]+)&#39;").Groups[1].Value, "");

            Assert.True(web.Has("DetailsDBSet"));
            Assert.True(web.Has(tx));
            // The details show the date in dd/MM/yyyy after a bold label.
            Assert.True(web.Has("<b>TransactionDate</b>: " + day.ToString("dd/MM/yyyy")));
        }

        /// <summary>A notice to "All" is stored for the head-office branch; branch 0 (an admin's "All") reads every notice.</summary>
        [Theory]
        [InlineData(1, 2, true)]
        [InlineData(2, 2, true)]
        [InlineData(2, 1, false)]
        [InlineData(2, 0, true)]
        public void ABranchReadsNoticesToItAndToAll(long sentTo, long reader, bool seen)
        {
            var subject = TestData.Unique("Rule");
            var repo = new MessageRepository();
            // addNewMessage returns true once the notice is stored for the listed branch ids.
            Assert.True(repo.addNewMessage(subject, "text", new List<long> { sentTo }));

            // The window runs from today to tomorrow, so the notice just added falls inside it.
            var read = repo.readAllCurrentMessage(reader, DateTime.Now.Date, DateTime.Now.Date.AddDays(1), "170");

            // With sentTo 2, reader 1 must not see the notice, while reader 2 and reader 0 must.
            Assert.Equal(seen, read.Any(a => a.Subject == subject));
        }
    }
}
