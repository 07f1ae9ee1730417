/*
 * Backs a report page that lets a user pick one of four inward or outward-reverse reports, a date
 * range, a currency, a branch and an item status, then renders the matching RDLC layout in a
 * ReportViewer. Page_Load fills the drop-downs once, and the button click runs generateReport,
 * which turns the date choice into a range through getDateTime, queries the inward repository and
 * filters the result in memory. All three repositories are built on the branch repository's DB,
 * and `now` is fixed when the page object is built, so one request uses a single date for every
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

using Microsoft.Reporting.WebForms;
using Core.DAL.Repo;
using RtgsWeb.Utilities;
using Core.Utilities;
using Core.DAL.EFTModel;
using Core.AppException.Report;

namespace RtgsWeb.Report
{
    public partial class ReportInward : SecuredPage
    {
        /// <summary>
        /// Its DB is handed to the other three repositories in the constructor, so they are built
        /// on the same DB as this one.
        /// </summary>
        BranchRepo branchRepo = new BranchRepo();
        ReportRepository reportRepo;
        OutwardTransRepo outTxRepo;
        InwardTransRepo inTxRepo;

        /// <summary>
        /// The numeric values (20 to 23) are what the report drop-down carries as its values, and
        /// generateReport compares the selected value against them after converting it back to int.
        /// </summary>
        private enum ReportList
        {
            Inward_Items_Customer = 20,
            Inward_Items_Bank = 21,
            Outward_Reverse_Completed = 22,
            Outward_Reverse_Not_Completed = 23
        }

        DateTime now;
        /// <summary>
        /// Only the date part of the current time is kept, so "Today" and "Yesterday" give a range
        /// whose start and end are both midnight of that day.
        /// </summary>
        protected ReportInward()
        {
            reportRepo = RepositoryBase.GetNew<ReportRepository>(branchRepo.DB);
            outTxRepo = RepositoryBase.GetNew<OutwardTransRepo>(branchRepo.DB);
            inTxRepo = RepositoryBase.GetNew<InwardTransRepo>(branchRepo.DB);
            now = DateTime.Now.Date;
        }

        /// <summary>
        /// The flag is set before base.OnPreInit runs, so it is already in place when the
        /// SecuredPage base does its own pre-init work.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            IgnoreCheckTimeSpan = true;
            base.OnPreInit(e);
        }

        /// <summary>
        /// The lists are bound only on the first request; on postback they keep their items and
        /// selections through view state, so rebinding here would reset the user's choices.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                //inward transactions filter
                loadDateDDL();
                loadBranchList();
                LoadReportList();
                // Only these eight InItemStatus values are offered, and the chosen int is passed
                // straight to the inward item query in generateReport.
                ddlStatus.DataBindShortcut
                    (
                        DALUtilities.GetNameValueFromEnum
                        (
                            typeof(InItemStatus),
                            new List<int>() { (int)InItemStatus.NotSet, (int)InItemStatus.ReturnACKed, (int)InItemStatus.Valid, (int)InItemStatus.Recalling, (int)InItemStatus.Recalled, (int)InItemStatus.Recallable, (int)InItemStatus.Returned, (int)InItemStatus.Completed }
                        ),
                        "name",
                        "value"
                    );
                ShowMessage(string.Empty);
            }
        }

        private void LoadReportList()
        {
            ddlReportName.DataBindShortcut(DALUtilities.GetNameValueFromEnum(typeof(ReportList)), "name", "value");
        }

        protected void btnGenReport_Click(object sender, EventArgs e)
        {
            ShowMessage(string.Empty);
            generateReport();
        }

        /// <summary>
        /// Works by the drop-down's position, not its value: 0 is Today, 1 Yesterday, 2 This Month,
        /// 3 Custom, and any other index gives the widest range. A failed custom parse sets that
        /// end to DateTime.MinValue, which is what generateReport tests for.
        /// </summary>
        private void getDateTime(ref DateTime fromDateTime, ref DateTime toDateTime, ref string dateParam, bool fromDateOnly = false)
        {
            dateParam = "Date: ";

            if (ddlDate.SelectedIndex == 0)
            {
                fromDateTime = toDateTime = now;
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 1)
            {
                fromDateTime = toDateTime = now.AddDays(-1);
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 2)
            {
                fromDateTime = new DateTime(now.Year, now.Month, 1);
                // DaysInMonth gives the last day, so a 30-day month yields the 1st to the 30th,
                // both at midnight.
                toDateTime = new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));
                dateParam += fromDateTime.ToString("dd/MM/yyyy") + " To " + toDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 3)
            {
                try
                {
                    // Text is read as day/month/year. Fewer than three parts throws on indexing,
                    // and a part that fails TryParse becomes 0, which makes the DateTime
                    // constructor throw; either way the catch leaves MinValue.
                    string[] arr = tbFromDate.Text.Split('/');
                    int day, month, year;
                    int.TryParse(arr[0], out day);
                    int.TryParse(arr[1], out month);
                    int.TryParse(arr[2], out year);

                    fromDateTime = new DateTime(year, month, day);
                    toDateTime = fromDateTime;
                    dateParam += fromDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    fromDateTime = DateTime.MinValue;
                }

                // An empty to-date copies the from-date text back into the box, so a single custom
                // day becomes a one-day range and the user sees the filled box after postback.
                if (string.IsNullOrWhiteSpace(tbToDate.Text))
                {
                    tbToDate.Text = tbFromDate.Text;
                }

                try
                {
                    string[] arr = tbToDate.Text.Split('/');
                    int day, month, year;
                    int.TryParse(arr[0], out day);
                    int.TryParse(arr[1], out month);
                    int.TryParse(arr[2], out year);

                    toDateTime = new DateTime(year, month, day);
                    dateParam += " To " + toDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    toDateTime = DateTime.MinValue;
                }
            }
            else//null
            {
                fromDateTime = DateTime.MinValue;
                // One day is taken off MaxValue so that a later step adding a day to the end date
                // does not overflow.
                toDateTime = DateTime.MaxValue.AddDays(-1);
                dateParam += "Null";
            }
        }

        /// <summary>
        /// The values "1" to "4" are not read anywhere; getDateTime uses SelectedIndex, so the
        /// order of these four items decides the meaning of each choice.
        /// </summary>
        private void loadDateDDL()
        {
            List<ListItem> items = new List<ListItem>();
            items.Add(new ListItem("Today", "1"));
            items.Add(new ListItem("Yesterday", "2"));
            items.Add(new ListItem("This Month", "3"));
            items.Add(new ListItem("Custom", "4"));
            ddlDate.DataSource = items;
            ddlDate.DataBind();
        }

        private void loadBranchList()
        {
            // A non-admin sees only their own branch, read from session. If either session key is
            // missing the exception is swallowed and the list stays empty.
            if (!IsAdmin())
            {
                try
                {
                    ddlBranch.Items.Add(new ListItem(Session["branch_name"].ToString(), Session["branch_id"].ToString()));
                }
                catch { }
            }
            else
            {
                // "ALL" carries 0, which is passed as the branch id to the repository queries like
                // any real branch id.
                ddlBranch.Items.Add(new ListItem("ALL", "0"));
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(Settings.GetOwnBankCode()), "BranchName", "BranchId");
            }
        }

        private void generateReport()
        {
            string ownBankName = Settings.OwnBankName;
            // Specify the local report path
            string rdlcPath = @"Report\Design\" + Settings.ReportRdlcPath;
            string path = @"Report\Design\";
            List<ReportParameter> rptParams = new List<ReportParameter>();
            ReportParameter param = new ReportParameter();
            ReportDataSource reportDataSource = new ReportDataSource();

            string ownBankCode = Settings.GetOwnBankCode();
            // With no own bank code configured the method returns without a message or a report.
            if (string.IsNullOrEmpty(ownBankCode)) return;

            // Convert.ToInt32 throws if no report is selected; this call is outside every try
            // block here.
            int reportId = Convert.ToInt32(ddlReportName.SelectedValue);

            // Clear the report
            ReportViewer1.Reset();

            // These defaults are overwritten by getDateTime on every path.
            DateTime fromDate = DateTime.MinValue, toDate = DateTime.MaxValue.AddDays(-1);
            string dateParam = "";

            getDateTime(ref fromDate, ref toDate, ref dateParam);
            // A failed from-date or to-date (either left as MinValue) stops the report here.
            if (fromDate == DateTime.MinValue || toDate == DateTime.MinValue)
            {
                ShowMessage("Date Error");
                return;
            }
            // The date parameter is added before the branch-specific ones, and every layout here
            // expects "date", "ReportName" and "ownbankname"; if a branch's query throws, its
            // error is shown and no report is made.
            rptParams.Add(new ReportParameter("date", dateParam));

            if (reportId == (int)ReportList.Inward_Items_Customer)
            {
                reportDataSource.Name = "EDRBatch";
                try
                {
                    int txType = 0;

                    //inward
                    var items = inTxRepo.GetInwardBatchItemsByTypeStatusAndDate(fromDate, toDate, Convert.ToInt32(ddlStatus.SelectedValue), (int)ItemType.Inward, Convert.ToInt32(ddlBranch.SelectedValue));
                    // LocalInstrument 0 marks customer items; the bank report below runs the same
                    // query and keeps LocalInstrument 1 instead. Both also keep only the selected
                    // currency.
                    items = items.Where(a => a.LocalInstrument == txType && a.Currency == ddlCurrency.SelectedValue);
                    rptParams.Add(new ReportParameter("ReportName", "Inward Items - Customer (" + ddlCurrency.SelectedValue + ")"));
                    rptParams.Add(new ReportParameter("ownbankname", ownBankName));
                    reportDataSource.Value = items;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }

                // The path is set only after the data query succeeds, so a failed query returns
                // before any layout is chosen.
                ReportViewer1.LocalReport.ReportPath = path + "InwardItemsCustomerBranch.rdlc";
            }
            else if (reportId == (int)ReportList.Inward_Items_Bank)
            {
                reportDataSource.Name = "EDRBatch";
                try
                {
                    int txType = 1;

                    //inward
                    var items = inTxRepo.GetInwardBatchItemsByTypeStatusAndDate(fromDate, toDate, Convert.ToInt32(ddlStatus.SelectedValue), (int)ItemType.Inward, Convert.ToInt32(ddlBranch.SelectedValue));
                    items = items.Where(a => a.LocalInstrument == txType && a.Currency == ddlCurrency.SelectedValue);
                    rptParams.Add(new ReportParameter("ReportName", "Inward Items - Bank (" + ddlCurrency.SelectedValue + ")"));
                    rptParams.Add(new ReportParameter("ownbankname", ownBankName));
                    reportDataSource.Value = items;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }

                ReportViewer1.LocalReport.ReportPath = path + "InwardItemsFinInstBranch.rdlc";
            }
            else if (reportId == (int)ReportList.Outward_Reverse_Completed)
            {
                reportDataSource.Name = "EDRBatch";
                try
                {
                    // The status is captured for the lambda below; the not-completed branch uses
                    // the same value with the opposite test.
                    int status = (int)InItemStatus.Completed;
                    //inward
                    var returns = inTxRepo.GetEdrBatchInReturnByDate(fromDate, toDate, Convert.ToInt32(ddlBranch.SelectedValue));
                    // Only Completed counts as completed; the not-completed report takes every other
                    // status with the same query.
                    returns = returns.Where(a => a.Status == status && a.Currency == ddlCurrency.SelectedValue);
                    rptParams.Add(new ReportParameter("ReportName", "Outward Reverse - Customer - Completed (" + ddlCurrency.SelectedValue + ")"));
                    rptParams.Add(new ReportParameter("ownbankname", ownBankName));
                    reportDataSource.Value = returns;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }

                ReportViewer1.LocalReport.ReportPath = path + "OutwardReverseCustomerBranch.rdlc";
            }
            else if (reportId == (int)ReportList.Outward_Reverse_Not_Completed)
            {
                reportDataSource.Name = "EDRBatch";
                try
                {
                    // Same query and layout as the completed report, only the status test is
                    // inverted.
                    int status = (int)InItemStatus.Completed;
                    //inward
                    var returns = inTxRepo.GetEdrBatchInReturnByDate(fromDate, toDate, Convert.ToInt32(ddlBranch.SelectedValue));
                    returns = returns.Where(a => a.Status != status && a.Currency == ddlCurrency.SelectedValue);
                    rptParams.Add(new ReportParameter("ReportName", "Outward Reverse - Customer - Not Completed (" + ddlCurrency.SelectedValue + ")"));
                    rptParams.Add(new ReportParameter("ownbankname", ownBankName));
                    reportDataSource.Value = returns;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }

                ReportViewer1.LocalReport.ReportPath = path + "OutwardReverseCustomerBranch.rdlc";
            }

            // Old data sources are cleared so that only this single source remains. Its name,
            // "EDRBatch", has to match a dataset defined in the chosen RDLC, and SetParameters
            // fails if a parameter is not declared in that layout; any failure here is shown as
            // the error message.
            try
            {
                ReportViewer1.LocalReport.EnableExternalImages = true;
                ReportViewer1.LocalReport.DataSources.Clear();
                ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer1.LocalReport.SetParameters(rptParams.ToArray());
                ReportViewer1.LocalReport.Refresh();
                ReportViewer1.Visible = true;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// An empty or whitespace message hides the error panel, which is why each button click
        /// first calls this with an empty string to clear the previous error.
        /// </summary>
        private void ShowMessage(string message)
        {
            PanelError.Visible = !string.IsNullOrWhiteSpace(message);
            labelError.Text = message;
        }
    }
}
