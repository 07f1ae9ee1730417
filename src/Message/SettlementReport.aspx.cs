/*
 * Shows bank account balances from the settlement report for a chosen day and, on a row command,
 * renders that report's transaction entries in a local RDLC report. The date box drives the
 * balance query. LoadBalance copies the date into a hidden field, so the details report is
 * labelled with the date whose balances were loaded even if the box is edited afterwards. Each
 * row's command argument carries the report id and currency that the details handler needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Microsoft.Reporting.WebForms;
using RtgsWeb.Utilities;

namespace RtgsWeb.Message
{
    public partial class SettlementReport : SecuredPage
    {
        private MessageRepository messRepo = new MessageRepository();
        
        public SettlementReport()
        {

        }

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
               
                // The box and the hidden field both start at today's date in day/month/year form.
                DateHiddenField.Value = tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                ShowMessage(PanelError, labelError, false, "");
                LoadBalance();
            }

        }


        protected void LoadBalance()
        {
            DateTime date = new DateTime().getDateFromString(tbsettDate.Text);
            // Keeps the report date in step with the balances just loaded.
            DateHiddenField.Value = tbsettDate.Text;
            var balances = messRepo.GetBankAccBalance(date);
            // The grid is bound even when empty, so earlier rows are cleared.
            if (balances.Count() < 1)
                ShowMessage(PanelError, labelError, true, "No Settlement Report for " + date.ToString("dd-MM-yyyy"));
            else
                ShowMessage(PanelError, labelError, false, "");

            gvBalance.DataSource = balances;
            gvBalance.DataBind();
        }



        protected void btShow_Click(object sender, EventArgs e)
        {
            LoadBalance();
        }

        protected void lnkDetails(object sender, CommandEventArgs e)
        {
            try
            {
                string argument = e.CommandArgument.ToString();
                // The argument is "reportId;currency", so "57;USD" gives report 57 and currency
                // "USD". A missing part or a non-numeric id throws and falls into the generic
                // catch.
                string[] args = argument.Split(';');
                long reportId = Convert.ToInt64(args[0]);
                var txEntries = messRepo.GetBankAccEntries(reportId);
                string currency = args[1];
                if (txEntries.Count() > 0)
                {
                    divEntries.Visible = true;
                    // Reset drops the previous report before the new path, source and parameters
                    // are set.
                    ReportViewer1.Reset();
                    ReportDataSource rds = new ReportDataSource();
                    rds.Name = "DetailsDBSet";//This source is defined in rdlc dataset           
                    rds.Value = txEntries;

                    List<ReportParameter> parameters = new List<ReportParameter>();
                    parameters.Add(new ReportParameter("Currency", currency));
                    parameters.Add(new ReportParameter("TransactionDate", this.DateHiddenField.Value));

                    // The path and both parameter names must match the rdlc file, or loading or
                    // SetParameters throws into the catch.
                    ReportViewer1.LocalReport.ReportPath = "Message\\rdlc\\SettlementDetailsRpt.rdlc";
                    ReportViewer1.LocalReport.DataSources.Clear();
                    ReportViewer1.LocalReport.DataSources.Add(rds);
                    ReportViewer1.LocalReport.SetParameters(parameters.ToArray());
                    ReportViewer1.LocalReport.Refresh();
                    ShowMessage(PanelError, labelError, false, "");
                }
                else
                {
                    ShowMessage(PanelError, labelError, true, "No Transaction Entry Found");
                    // Hides the report area so an earlier report's entries are not left on screen.
                    divEntries.Visible = false;
                }
            }
            catch (Exception)
            {
                ShowMessage(PanelError, labelError, true, "Problem in generating transaction details report.");
            }
        }
    }
}
