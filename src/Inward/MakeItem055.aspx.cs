/*
 * Lists inward items at the maker stage for one settlement date, filtered by customer or bank
 * instrument and by currency, in a grid where each row has a checkbox. The checked rows are then
 * either exported as an Excel download built from two grid cells per row, or moved on to the
 * sending status in one repository call. On first load only, non-admin users are redirected once
 * the configured return time of day has passed. Every listing goes through LoadItems, which reads
 * the date box and the radio buttons again, so each handler that changes data rebinds through it.
 */
namespace RtgsWeb.Inward
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web.UI.WebControls;
    using Core.DAL.Entities;
    using Core.DAL.EFTModel;
    using Core.DAL.Repo;
    using Core.Utilities;
    using global::RtgsWeb.Utilities;

    public class MakeItem055 : SecuredPage
    {
        /// <summary>
        /// Status the grid is filtered by; finalizing moves the selected items from this status to
        /// ForSending, which removes them from the list.
        /// </summary>
        private const InItemStatus EdrInStatusForMaker = InItemStatus.ForExchange;
        protected const int PageSize = 10;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected Panel PanelError;
        protected Label labelError;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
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

        private readonly InwardTransRepo _txrepo = new InwardTransRepo();
        /// <summary>
        /// Zero-based cell indexes that GetCbsList reads the account and amount text from; they
        /// must match the column order in the grid markup, or the export picks up the wrong
        /// columns.
        /// </summary>
        protected int AccountCell = 9;
        protected int AmountCell = 7;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The cutoff check runs only on the first GET, so postbacks from a page that was
                // opened before the cutoff still go through.
                if (!IsAdmin())
                    CheckOperationPermission();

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
        
        /// <summary>
        /// Reads the return cutoff setting as "HH:mm", e.g. "15:30" gives 15 and 30, and at 15:31
        /// the current time of day is later, so the user is redirected. A null setting, a value
        /// with no colon, non-numeric parts or out-of-range hours or minutes throw, and the catch
        /// sends the user to the same page.
        /// </summary>
        private void CheckOperationPermission()
        {
            // Shares the transaction repository's DB context rather than opening a new one.
            var setting = new SettingsRepository() { DB = _txrepo.DB };
            var retTime = setting.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                var hh = Convert.ToInt32(retTime.Split(':')[0]);
                var mm = Convert.ToInt32(retTime.Split(':')[1]);

                // The date part has no effect; only TimeOfDay is compared.
                var retTimeLimit = new DateTime(1, 1, 1, hh, mm, 0);

                if (DateTime.Now.TimeOfDay > retTimeLimit.TimeOfDay)
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }


        }

        protected void ButtonTxListClick(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void LoadItems()
        {
            // A DateTime.MinValue result counts as no valid date, and the grid keeps whatever it
            // showed before.
            var settDate = tbsettDate.Text.Trim().getDateFromString();
            if(settDate.Equals(DateTime.MinValue))
                return;

            // Customer maps to LocalInstrument 0 and anything else to 1. For currency the checked
            // radio button's Text is compared with the item's Currency, so those texts must equal
            // the stored codes; if neither BDT nor USD is checked, EUR's text is used.
            var type = rbCustomer.Checked ? 0 : 1;
            var curr = rbBdt.Checked ? rbBdt.Text :
                        rbUsd.Checked ? rbUsd.Text : rbEur.Text;

            // The repository gets branch 0, all item types and the maker status; currency and
            // instrument filtering and the ordering by BranchId happen afterwards in LINQ.
            gridviewTxList.DataBindShortcut(_txrepo.InwardItemsByDateTypeStatusBranch(settDate, 0, ItemType.All, EdrInStatusForMaker)
                .Where(a => a.Currency == curr && a.LocalInstrument == type)
                .OrderBy(a => a.BranchId));
        }

        /// <summary>
        /// Select-all toggle: every data row's checkbox is set to RadioButton1's state, so choosing
        /// the other button clears them all.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType != DataControlRowType.DataRow) continue;
                var cb = row.Cells[0].FindControl("chkRow") as CheckBox;
                if (cb != null) cb.Checked = RadioButton1.Checked;
            }
        }

        /// <summary>
        /// Builds one export record per checked data row from the rendered text of the amount and
        /// account cells, each tagged with type "02".
        /// </summary>
        private List<CbsEntityQuaneTec> GetCbsList()
        {
            var list = new List<CbsEntityQuaneTec>();

            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var checkBox = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (checkBox != null && checkBox.Checked)
                    {
                        var amt = row.Cells[AmountCell].Text;
                        var acc = row.Cells[AccountCell].Text;

                        list.Add(new CbsEntityQuaneTec() { Acc = acc, Type = "02", Amount = amt });
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Collects the ids of checked rows by reading the named HiddenField in the first cell and
        /// parsing it with Convert.ToInt64.
        /// </summary>
        protected List<long> GetSelected(GridView gridview, string hiddenId)
        {
            var list = new List<long>();
            foreach (GridViewRow row in gridview.Rows)
            {
                if (row.RowType != DataControlRowType.DataRow) continue;
                var cb = row.Cells[0].FindControl("chkRow") as CheckBox;
                if (cb == null || !cb.Checked) continue;

                var hfItems = (HiddenField)row.Cells[0].FindControl(hiddenId);
                list.Add(Convert.ToInt64(hfItems.Value));
            }
            return list;
        }

        protected void PbClick(object sender, EventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Shared click handler for the export and finalize buttons, which tells them apart by
        /// control ID; both paths need at least one checked row.
        /// </summary>
        protected void PerformAction(object sender, EventArgs e)
        {
            var button = sender as Button;
            var edrList = GetSelected(gridviewTxList, "hfEdrInId");

            if (edrList.Count == 0)
            {
                ShowMessage(true, "Nothing Selected");
                return;
            }
            if (button.ID.Equals(btnDlExcel.ID))
            {
                var cbsList = GetCbsList();
                if (edrList.Count > 0)
                {
                    // The file bytes are written straight into the response, and Response.End
                    // stops the request, so no page markup is added to the download.
                    var contents = WebUtilities.GenerateExcelQuaneTec(cbsList);
                    Response.ContentType = "application/vnd.ms-excel";
                    Response.AddHeader("Content-Disposition", "attachment;filename=cbs_in.xls");
                    Response.OutputStream.Write(contents, 0, contents.Length);
                    Response.End();
                }
            }
            else if (button.ID.Equals(btnFinalize.ID))
            {
                // The repository reports through IsError and Message instead of throwing; its
                // message is shown on success too, and the reload then drops the finalized items.
                _txrepo.UpdateEdrStatus(edrList, InItemStatus.ForSending);
                if (_txrepo.IsError)
                    ShowMessage(true, _txrepo.Message);
                else
                {
                    ShowMessage(true, _txrepo.Message);
                    LoadItems();
                }
            }
            else
                ShowMessage(true, "Invalid Button: " + button.ID);
        }
    }
}
