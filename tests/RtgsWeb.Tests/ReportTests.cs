/*
 * Drives the outward and inward report pages through a signed-in WebSession and checks which
 * stored items the generated report lists. MakeOut and MakeIn save items with unique transaction
 * IDs straight into the database. Generate loads a report page, and Post fills its dropdowns and
 * date boxes and clicks btnGenReport. Each test then searches the reply HTML for the IDs and
 * amounts it made. The page must be fetched before posting, because Post rebuilds the form from
 * the last page, and each test makes its own user and items.
 */
using System;
using Core.DAL.EFTModel;
using Core.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Report/ReportOutward and Report/ReportInward through the running site: made items appear in the generated
    /// report (the ReportViewer stand-in shows the bound rows), filters, the branch rule and the period rules. Each
    /// status the reports offer is a state the items take.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Branch keys stored on the items; the branch test expects the seeded branch170 user to
        /// see an item on Motijheel170 and not one on HeadOffice170.
        /// </summary>
        private const long HeadOffice170 = 1, Motijheel170 = 2;

        /// <summary>An outward item of bank 170 settled daysAgo days back, as the outward pages would store it.</summary>
        internal static string MakeOut(int status, string currency, long branch = HeadOffice170, int localInstrument = 0,
            int daysAgo = 0, decimal amount = 100)
        {
            using (var db = new EFT_NewEntities())
            {
                // SettlementDate is moved back by daysAgo at the current time of day, so daysAgo 1
                // gives yesterday; the period test uses this to tell Today from Yesterday.
                var item = new EdrOut
                {
                    TransactionId = TestData.Unique("RPO"), ItemType = 0, Status = status, LocalInstrument = localInstrument,
                    Amount = amount, Currency = currency, CreationDate = DateTime.Now, SettlementDate = DateTime.Now.AddDays(-daysAgo),
                    OwnBranch = branch, OtherBranch = "020260005", ReceiverName = "Report Receiver", SenderName = "Report Sender",
                };
                db.EdrOuts.Add(item);
                db.SaveChanges();
                // The returned ID is unique for every call (TestData.Unique), so finding it in the
                // report HTML shows that this very row was listed.
                return item.TransactionId;
            }
        }

        /// <summary>An inward item of bank 170 settled today, as the RTGS adapter would leave it.</summary>
        internal static string MakeIn(int itemType, int status, string currency, long branch = HeadOffice170,
            int localInstrument = 0, decimal amount = 100)
        {
            using (var db = new EFT_NewEntities())
            {
                // Unlike MakeOut, settlement is always now, so inward items fall in the default
                // Today period.
                var item = new EdrIn
                {
                    TransactionId = TestData.Unique("RPI"), ItemType = itemType, Status = status, LocalInstrument = localInstrument,
                    Amount = amount, Currency = currency, CreationDate = DateTime.Now, SettlementDate = DateTime.Now,
                    OwnBranch = branch, OtherBank = "020", OtherRtNo = "020260005", ReceiverName = "Report Receiver",
                };
                db.EdrIns.Add(item);
                db.SaveChanges();
                return item.TransactionId;
            }
        }

        private static WebSession Generate(WebSession web, string page, string report, string status, string currency,
            string period = "Today", string from = "", string to = "", string branch = "0")
        {
            // The GET loads this page's hidden fields and control names, which Post needs; without
            // it the previous page's form would be posted.
            web.Get(page);
            return Post(web, report, status, currency, period, from, to, branch);
        }

        private static WebSession Post(WebSession web, string report, string status, string currency, string period,
            string from, string to, string branch)
        {
            // Controls are given by ID and WebSession.NameOf adds the naming container prefix; the
            // dropdowns and date boxes are sent together in a single postback.
            web.Post("btnGenReport", ("ddlReportName", report), ("ddlStatus", status), ("ddlCurrency", currency),
                ("ddlDate", period), ("tbFromDate", from), ("tbToDate", to), ("ddlBranch", branch));
            return web;
        }

        [Theory]
        [InlineData("10", 0)]
        [InlineData("11", 1)]
        public void OutwardReportShowsTheItemsOfItsKindAndStatus(string report, int localInstrument)
        {
            var mine = MakeOut((int)OutItemStatus.Created, "EUR", localInstrument: localInstrument, amount: 4321.09m);
            // 1 - localInstrument swaps 0 and 1, so this item is of the other kind and must be
            // left out of the report.
            var otherKind = MakeOut((int)OutItemStatus.Created, "EUR", localInstrument: 1 - localInstrument);
            var otherStatus = MakeOut((int)OutItemStatus.Sent, "EUR", localInstrument: localInstrument);
            var web = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");

            // The report is asked for the PendingItem option while mine is Created, so the test
            // expects that option to cover Created items but not Sent ones.
            Generate(web, "/Report/ReportOutward.aspx", report, ((int)OutItemStatus.PendingItem).ToString(), "EUR");

            Assert.True(web.Has("EDRBatch"));
            Assert.True(web.Has(mine));
            // The amount must be printed with its two decimals for this substring to match.
            Assert.True(web.Has("4321.09"));
            Assert.False(web.Has(otherKind));
            Assert.False(web.Has(otherStatus));
        }

        [Theory]
        [InlineData("20", 10, 0, InItemStatus.Valid, InItemStatus.Accepted)]
        [InlineData("21", 10, 1, InItemStatus.Recallable, InItemStatus.Maker)]
        [InlineData("22", 1, 0, InItemStatus.Completed, InItemStatus.Completed)]
        [InlineData("23", 1, 0, InItemStatus.Recalling, InItemStatus.ReturnPendingChecker)]
        public void InwardReportShowsTheItemsOfItsKind(string report, int itemType, int localInstrument, InItemStatus offered, InItemStatus state)
        {
            var status = (int)offered;
            // The item takes the state, not the offered status; for example, under report 21 an
            // item in Maker must show when Recallable is chosen.
            var mine = MakeIn(itemType, (int)state, "USD", localInstrument: localInstrument, amount: 765.43m);
            // This item has the offered status exactly, so only its EUR currency keeps it out of
            // the USD report.
            var otherCurrency = MakeIn(itemType, status, "EUR", localInstrument: localInstrument);
            var web = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");

            Generate(web, "/Report/ReportInward.aspx", report, status.ToString(), "USD");

            Assert.True(web.Has("EDRBatch"));
            Assert.True(web.Has(mine));
            Assert.True(web.Has("765.43"));
            Assert.False(web.Has(otherCurrency));
        }

        [Fact]
        public void AFilterThatMatchesNothingGivesAnEmptyReport()
        {
            var web = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");

            // No item uses currency BTN, so the filter matches no row, yet the report itself must
            // still render with a zero row count.
            Generate(web, "/Report/ReportOutward.aspx", "11", ((int)OutItemStatus.BatchSubmitted).ToString(), "BTN");

            Assert.True(web.Has("EDRBatch"));
            Assert.True(web.Has("<p>0 row(s)</p>"));
        }

        [Fact]
        public void ABranchUserReportsOnlyItsOwnBranch()
        {
            var own = MakeOut((int)OutItemStatus.Completed, "GBP", Motijheel170);
            var other = MakeOut((int)OutItemStatus.Completed, "GBP", HeadOffice170);
            var web = SignInTests.SignIn(TestData.UserLike("branch170"));

            // The page is loaded apart from the post so that the branch dropdown can be checked
            // first: a branch user gets no ALL option.
            web.Get("/Report/ReportOutward.aspx");
            Assert.False(web.Has(">ALL<"));
            // The user asks for its own branch; the other branch's item, with the same status,
            // currency and day, must still be absent.
            Post(web, "10", ((int)OutItemStatus.AllBatchFinal).ToString(), "GBP", "Today", "", "", Motijheel170.ToString());

            Assert.True(web.Has(own));
            Assert.False(web.Has(other));
        }

        /// <summary>Custom takes from / to as days back (null = blank); a blank to is the from day.</summary>
        [Theory]
        [InlineData("Today", null, null, true, false)]
        [InlineData("Yesterday", null, null, false, true)]
        [InlineData("This Month", null, null, true, null)]
        [InlineData("Custom", 1, null, false, true)]
        [InlineData("Custom", 1, 0, true, true)]
        public void PeriodChoosesTheSettlementDays(string period, int? fromDaysAgo, int? toDaysAgo, bool today, bool? yesterday)
        {
            var todays = MakeOut((int)OutItemStatus.Checked, "USD");
            var yesterdays = MakeOut((int)OutItemStatus.Checked, "USD", daysAgo: 1);
            var web = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");
            // Days back become dd/MM/yyyy dates for the date boxes; null leaves the box blank.
            string Day(int? daysAgo) => daysAgo == null ? "" : DateTime.Now.AddDays(-daysAgo.Value).ToString("dd/MM/yyyy");

            // A blank Custom to-date means the from-day alone, so Custom from 1 day back lists
            // only yesterday's item, and from 1 to 0 lists both.
            Generate(web, "/Report/ReportOutward.aspx", "10", ((int)OutItemStatus.SCLSigned).ToString(), "USD", period, Day(fromDaysAgo), Day(toDaysAgo));

            Assert.Equal(today, web.Has(todays));
            // This Month passes null: on the first of a month, yesterday's item falls in the
            // previous month, so its presence is not checked.
            if (yesterday != null)
                Assert.Equal(yesterday, web.Has(yesterdays));
        }

        [Theory]
        [InlineData("31/02/2024", "")]
        [InlineData("", "")]
        [InlineData("01/02/2024", "31/02/2024")]
        public void ACustomPeriodWithABadDateIsADateError(string from, string to)
        {
            var web = SignInTests.SignIn(TestData.UserLike("admin"), "Admin@1234");

            // Each case holds a day past the month's end or a blank from-date; the page must show
            // a date error instead of generating a report.
            Generate(web, "/Report/ReportInward.aspx", "20", ((int)InItemStatus.Valid).ToString(), "BDT", "Custom", from, to);

            Assert.True(web.Has("Date Error"));
            Assert.False(web.Has("EDRBatch"));
        }
    }
}
