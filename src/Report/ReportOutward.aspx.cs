/*
 * Builds an outward-items report in a ReportViewer from the filters a user picks on the page. On
 * first load Page_Load fills the currency, date, branch, report and status lists, and the button
 * click clears any message and calls generateReport. generateReport gets a date range from
 * getDateTime and queries outward batch items by status, date and branch through the outward
 * repository. It then narrows them by instrument type and currency, and hands the query, an rdlc
 * path and the parameters to the viewer. Failures are shown through ShowMessage and the viewer is
 * not made visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using RtgsWeb.Utilities;
using Microsoft.Reporting.WebForms;
using Core.Utilities;

namespace RtgsWeb.Report
{
    public partial class ReportOutward : SecuredPage
    {
        private BranchRepo branchRepo = new BranchRepo();
        private OutwardTransRepo outTxRepo;
        private InwardTransRepo inTxRepo;
        private ReportRepository reportRepo;


        DateTime now;
        protected ReportOutward()
        {
            // All three repositories are built on the same DB object as branchRepo, so every query
            // on the page goes through one shared context.
            reportRepo = RepositoryBase.GetNew<ReportRepository>(branchRepo.DB);
            outTxRepo = RepositoryBase.GetNew<OutwardTransRepo>(branchRepo.DB);
            inTxRepo = RepositoryBase.GetNew<InwardTransRepo>(branchRepo.DB);
            // Midnight of today, fixed when the page object is built; every date range below is
            // computed from this value rather than the clock.
            now = DateTime.Now.Date;
        }
        protected override void OnPreInit(EventArgs e)
        {
            // The flag is set before base.OnPreInit runs, so the base class already sees it during
            // its own pre-init.
            IgnoreCheckTimeSpan = true;
            base.OnPreInit(e);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Lists are bound only on the first request; rebinding on postback would overwrite the
            // user's selections.
            if (!IsPostBack)
            {
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();

                loadDateDDL();
                loadBranchList();
                LoadReportList();
                // Only these seven statuses can be chosen; the selected enum integer is passed to
                // the repository as the status filter.
                ddlStatus.DataBindShortcut(DALUtilities.GetNameValueFromEnum(typeof(OutItemStatus), new List<int>{ 
                    (int)OutItemStatus.PendingItem,
                    (int)OutItemStatus.SettleInProgress,
                    (int)OutItemStatus.Rejected,
                    (int)OutItemStatus.AllBatchFinal,
                    (int)OutItemStatus.SCLFileReceived,
                    (int)OutItemStatus.SCLSigned,
                    (int)OutItemStatus.BatchSubmitted
                }), "name", "value");

                ShowMessage(string.Empty);
                
            }
        }

        /// <summary>
        /// These integers are the dropdown values that generateReport compares against the selected
        /// report.
        /// </summary>
        enum ReportList
        {
            Outward_Items_Customer = 10,
            Outward_Items_Bank = 11
            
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
        /// The range is chosen by the position of the selected ddlDate item, not by its value, so
        /// the item order in loadDateDDL must match these branches.
        /// </summary>
        private void getDateTime(ref DateTime fromDateTime, ref DateTime toDateTime, ref string dateParam, bool fromDateOnly = false)
        {
            dateParam = "Date: ";

            if (ddlDate.SelectedIndex == 0) // Today
            {
                fromDateTime = toDateTime = now;
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 1) //Yesterday
            {
                fromDateTime = toDateTime = now.AddDays(-1);
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 2) //This Month
            {
                fromDateTime = new DateTime(now.Year, now.Month, 1);
                // DaysInMonth gives the last day, so a 30-day month yields a range from day 1 to
                // day 30.
                toDateTime = new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));
                dateParam += fromDateTime.ToString("dd/MM/yyyy") + " To " + toDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 3) // Custom date
            {
                try
                {
                    // Text is split on '/' as day, month and year. A part that fails TryParse
                    // stays 0, which makes the DateTime constructor throw. Text with fewer than
                    // two slashes throws on indexing. Either way the catch leaves MinValue.
                    string[] d = tbFromDate.Text.Split('/');
                    int day, month, year;
                    int.TryParse(d[0], out day);
                    int.TryParse(d[1], out month);
                    int.TryParse(d[2], out year);
                    fromDateTime = toDateTime = new DateTime(year, month, day);
                    dateParam += fromDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    fromDateTime = DateTime.MinValue;
                }

                // A blank To box is filled from the From box, giving a one-day range, and the copy
                // stays visible in the box after the postback.
                if (string.IsNullOrWhiteSpace(tbToDate.Text))
                {
                    tbToDate.Text = tbFromDate.Text;
                }
                try
                {
                    string[] d = tbToDate.Text.Split('/');
                    int day, month, year;
                    int.TryParse(d[0], out day);
                    int.TryParse(d[1], out month);
                    int.TryParse(d[2], out year);
                    toDateTime = new DateTime(year, month, day);
                    dateParam += " To " + toDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    // A bad To date sets MinValue, which generateReport reports as a date error.
                    toDateTime = DateTime.MinValue;
                }
            }
            else
            {
                // Reached only when no item is selected.
                fromDateTime = DateTime.MinValue;
                toDateTime = DateTime.MaxValue.AddDays(-1);
                dateParam += "Null";
            }
        }
        private void loadDateDDL()
        {
            List<ListItem> items = new List<ListItem>();
            // Values "1" to "4" are not read by getDateTime, which goes by index.
            items.Add(new ListItem("Today", "1"));
            items.Add(new ListItem("Yesterday", "2"));
            items.Add(new ListItem("This Month", "3"));
            items.Add(new ListItem("Custom", "4"));
            ddlDate.DataSource = items;
            ddlDate.DataBind();
        }
        private void loadBranchList()
        {
            if (!IsAdmin())
            {
                try
                {
                    // A missing session key throws, and the error is swallowed, leaving the list
                    // empty. generateReport's Convert.ToInt32 of the empty selected value then
                    // fails inside its try, and the error is shown as a message.
                    ddlBranch.Items.Add(new ListItem(Session["branch_name"].ToString(), Session["branch_id"].ToString()));
                }
                catch { }
            }
            else
            {
                // When ALL is chosen, value 0 is passed to the repository as the branch id.
                ddlBranch.Items.Add(new ListItem("ALL", "0"));
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(Settings.GetOwnBankCode()), "BranchName", "BranchId");
            }
        }
        private void generateReport()
        {
            string ownBank = Settings.OwnBankName;
            string reportFilePath = "Report\\Design\\" + Settings.ReportRdlcPath;
            string rdlcPath = "Report\\Design\\";
            List<ReportParameter> reportParameters = new List<ReportParameter>();
            ReportParameter parameter = new ReportParameter();
            ReportDataSource reportDataSource = new ReportDataSource();
            string ownBankCode = Settings.GetOwnBankCode();

            // Returns without any message, so the page simply shows no report.
            if (string.IsNullOrEmpty(ownBankCode))
            {
                return;
            }

            int reportIndex = Convert.ToInt32(ddlReportName.SelectedValue);

            // Reset discards the previous report definition before a new path and data source are
            // set.
            ReportViewer1.Reset();

            DateTime fromDateTime = DateTime.MinValue;
            DateTime toDateTime = DateTime.MaxValue.AddDays(-1);
            DateTime reportGenTimeLocal = DateTime.Now;
            string dateParam = "";
            getDateTime(ref fromDateTime, ref toDateTime, ref dateParam);
            // An unparsable start or end date (either left as MinValue) stops the report here.
            if (fromDateTime == DateTime.MinValue || toDateTime == DateTime.MinValue)
            {
                ShowMessage("Date Error");
                return;
            }
            reportParameters.Add(new ReportParameter("date", dateParam));

            if (reportIndex == (int)ReportList.Outward_Items_Customer)
            {
                reportDataSource.Name = "EDRBatch";
                // customer
                int txType = (int)TransactionType.Customer;
                try
                {
                    IQueryable<EdrBatchOut> itemList = outTxRepo.GetOutwardBatchItemsByStatusAndDate(
                        (int)ValueType.BatchOut, Convert.ToInt32(ddlStatus.SelectedValue), fromDateTime, toDateTime, Convert.ToInt32(ddlBranch.SelectedValue));

                    // This only composes the IQueryable, so no rows are read here. The surrounding
                    // try catches errors from building the query and parameters, not from running
                    // it.
                    itemList = itemList.Where(a => a.LocalInstrument == txType && a.Currency == ddlCurrency.SelectedValue);

                    // {1} is the status item text and {0} the currency value, giving for example
                    // "Outward Items - <status> - Customer (<currency>)".
                    reportParameters.Add(new ReportParameter("ReportName", string.Format("Outward Items - {1} - Customer ({0})", ddlCurrency.SelectedValue, ddlStatus.SelectedItem.Text)));
                    reportParameters.Add(new ReportParameter("ownbankname", ownBank));

                    reportDataSource.Value = itemList;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }
                // The path is set only when the try succeeds; on error the method has already
                // returned.
                ReportViewer1.LocalReport.ReportPath = rdlcPath + "OutwardItemsCustomerBranch.rdlc";
            }
            else if (reportIndex == (int)ReportList.Outward_Items_Bank)
            {
                // bank
                reportDataSource.Name = "EDRBatch";
                // The bank report differs from the customer one only in this instrument type, its
                // title and its rdlc file.
                int txType = (int)TransactionType.Financial;
                try
                {
                    IQueryable<EdrBatchOut> itemList = outTxRepo.GetOutwardBatchItemsByStatusAndDate(
                        (int)ValueType.BatchOut, Convert.ToInt32(ddlStatus.SelectedValue), fromDateTime, toDateTime, Convert.ToInt32(ddlBranch.SelectedValue));

                    itemList = itemList.Where(a => a.LocalInstrument == txType && a.Currency == ddlCurrency.SelectedValue);

                    reportParameters.Add(new ReportParameter("ReportName", string.Format("Outward Items - {1} - Bank ({0})", ddlCurrency.SelectedValue, ddlStatus.SelectedItem.Text)));
                    reportParameters.Add(new ReportParameter("ownbankname", ownBank));

                    reportDataSource.Value = itemList;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                    return;
                }
                ReportViewer1.LocalReport.ReportPath = rdlcPath + "OutwardItemsFinInstBranch.rdlc";
            }


            try
            {
                ReportViewer1.LocalReport.EnableExternalImages = true;
                // Clearing first ensures the report gets exactly one data source, named EDRBatch
                // to match the dataset the rdlc expects.
                ReportViewer1.LocalReport.DataSources.Clear();
                ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
                // Parameter names must match those declared in the rdlc, or SetParameters throws,
                // the viewer stays hidden and the error is shown.
                ReportViewer1.LocalReport.SetParameters(reportParameters.ToArray());
                ReportViewer1.LocalReport.Refresh();
                // The viewer becomes visible only after parameters and refresh succeed.
                ReportViewer1.Visible = true;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
        }
        private void ShowMessage(string message)
        {
            // An empty or whitespace message hides the panel, which is how the button click and
            // first load clear old errors.
            PanelError.Visible = !string.IsNullOrWhiteSpace(message);
            labelError.Text = message;
        }
    }
}
