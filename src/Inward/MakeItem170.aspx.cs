/*
 * Lets a maker list inward items still in Maker status for a settlement date, a currency and a
 * customer or bank kind. The maker can then download the ticked rows as a spreadsheet or move them
 * to ForSending. Non-admins are redirected to the unauthorised page once the time in the
 * BranchOutRetTime setting has passed. LoadItems rebuilds the grid from the date box and radio
 * buttons, and it runs again after a list click, the PostBack link and a successful finalize.
 * PerformAction reads ticked rows in two ways: GetSelected collects ids from a hidden field for
 * the status update, and GetCbsList reads amount and account from fixed cell positions for the
 * spreadsheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public class MakeItem170 : SecuredPage
    {
        private readonly InwardTransRepo _txrepo = new InwardTransRepo();
        /// <summary>
        /// Cell indexes read by GetCbsList; they must match the grid's column order, with account
        /// in cell 8 and amount in cell 7.
        /// </summary>
        protected int AccountCell = 8;
        protected int AmountCell = 7;
        private const InItemStatus EdrInStatusForMaker = InItemStatus.Maker;

        protected const int PageSize = 10;

        protected ScriptManager ScriptManager1;
        protected Panel PanelError;
        protected Label labelError;
        protected UpdatePanel downloadICE;
        protected HtmlGenericControl divEFTItemList;
        protected CalendarExtender CalendarExtender1;
        protected TextBox tbsettDate;
        protected Image Image1;
        protected RadioButton rbCustomer;
        protected RadioButton rbBank;
        protected RadioButton rbBdt;
        protected RadioButton rbUsd;
        protected RadioButton rbEur;
        protected Button ButtonTxList;
        protected GridView gridviewTxList;
        protected RadioButton RadioButton2;
        protected RadioButton RadioButton1;
        protected Button btnDlExcel;
        protected Button btnFinalize;
        protected LinkButton PostBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!IsAdmin())
                {
                    // Only non-admins are bound by the cut-off time; admins skip the check.
                    CheckOperationPermission();
                }
                // Defaults the settlement date to today in the dd/MM/yyyy form that LoadItems
                // parses back.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now);
                LoadItems();
                ShowMessage(false, "");
            }
        }

        

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void CheckOperationPermission()
        {
            var settingsRepo = new SettingsRepository
            {
                DB = _txrepo.DB
            };
            // Expected to hold a time as hours:minutes, for example "15:30".
            var timeString = settingsRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                // For "15:30", hr is 15 and mm is 30. The 1/1/1 date part does not matter because
                // only TimeOfDay is compared.
                var hr = Convert.ToInt32(timeString.Split(':')[0]);
                var mm = Convert.ToInt32(timeString.Split(':')[1]);
                var dateTime = new DateTime(1, 1, 1, hr, mm, 0);
                // With "15:30", a first load after 15:30:00 is redirected, and exactly 15:30:00 is
                // still allowed.
                if (DateTime.Now.TimeOfDay > dateTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }
            }
            catch (Exception)
            {
                // A null setting, a value without a colon or a non-numeric part throws and ends in
                // the same redirect, so a bad setting blocks non-admins.
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        protected void ButtonTxListClick(object sender, EventArgs e)
        {
            LoadItems();
        }
        private void LoadItems()
        {
            var settdate = tbsettDate.Text.Trim().getDateFromString();
            // An unparsable date returns without rebinding, which leaves the grid as it was.
            if (settdate.Equals(DateTime.MinValue)) return;
            // Customer maps to LocalInstrument 0 and bank to 1.
            var type = rbCustomer.Checked ? 0 : 1;
            // Each radio button's Text is the currency code compared with item.Currency; when
            // neither BDT nor USD is checked, the EUR text is used.
            var curr = rbBdt.Checked ? rbBdt.Text : (rbUsd.Checked ? rbUsd.Text : rbEur.Text);//eur


            // Queries branch 0 with status Maker, then sorts the matches by BranchId.
            gridviewTxList.DataBindShortcut(_txrepo.InwardItemsByDateTypeStatusBranch(settdate, 0, ItemType.Inward, InItemStatus.Maker)
                .Where(a => a.Currency == curr && a.LocalInstrument == type)
                .OrderBy(a=>a.BranchId)
                );
        }
        /// <summary>
        /// Ticks every row's chkRow when RadioButton1 is checked and clears them otherwise;
        /// GridView.Rows holds only the rows of the page being shown.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chk = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chk != null)
                        chk.Checked = RadioButton1.Checked;
                }
            }
        }
        

        private List<Core.DAL.Entities.CbsEntityQuaneTec> GetCbsList()
        {
            var cbsCollection = new List<Core.DAL.Entities.CbsEntityQuaneTec>();
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chk = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chk != null && chk.Checked)
                    {
                        // Reads the rendered cell text, so amount and account are whatever the
                        // grid displayed for that row.
                        var amount = row.Cells[AmountCell].Text;
                        var account = row.Cells[AccountCell].Text;
                        cbsCollection.Add(new Core.DAL.Entities.CbsEntityQuaneTec
                        {
                            Acc = account,
                            Type = "02",
                            Amount = amount
                        });
                    }
                }
            }
            return cbsCollection;
        }
        /// <summary>
        /// Returns the ids of ticked rows in grid order, read from the named HiddenField in the
        /// first cell.
        /// </summary>
        protected List<long> GetSelected(GridView gridview, string hiddenId)
        {
            var idList = new List<long>();

            foreach (GridViewRow row in gridview.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chk = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chk != null && chk.Checked)
                    {
                        var hiddenField = (HiddenField)row.Cells[0].FindControl(hiddenId);
                        // Convert.ToInt64 on a null string gives 0, so a row without the hidden
                        // field adds id 0; a non-numeric value throws.
                        idList.Add(Convert.ToInt64(hiddenField == null ? null : hiddenField.Value));
                    }
                }
            }

            return idList;
        }
        protected void PbClick(object sender, EventArgs e)
        {
            LoadItems();
        }
        protected void PerformAction(object sender, EventArgs e)
        {
            var button = sender as Button;
            var selectedList = GetSelected(gridviewTxList, "hfEdrInId");
            // Both actions need at least one ticked row.
            if (selectedList.Count == 0)
            {
                ShowMessage(true, "Nothing Selected");
                return;
            }
            if (button.ID.Equals(btnDlExcel.ID))
            {
                // GetCbsList reads the ticks from the grid again, so the spreadsheet covers the
                // same rows as the selection checked above.
                var contents = WebUtilities.GenerateExcelQuaneTec(GetCbsList());
                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment;filename=cbs_in.xls");
                Response.OutputStream.Write(contents, 0, contents.Length);
                Response.End();
                return;
            }

            if (button.ID.Equals(btnFinalize.ID))
            {
                // Moves the selected ids to ForSending; the repository's Message is shown whether
                // or not it failed.
                _txrepo.UpdateEdrStatus(selectedList, InItemStatus.ForSending);
                ShowMessage(true, _txrepo.Message);
                // On success the list reloads, and since it shows only Maker items, the updated
                // rows drop out.
                if (!_txrepo.IsError)
                    LoadItems();
                return;
            }
            // Any other button that reaches this handler only has its ID reported.
            ShowMessage(true, "Invalid Button: " + button.ID);
        }

    }
}
