/*
 * Admin page for creating and editing the bank's own branches. A grid filtered by the search box
 * lists the branches. Selecting a row copies that branch into the form, stores its id in the
 * hfSelectedBranchID hidden field and switches the form from Add to Edit mode. Add and Edit apply
 * the same checks (blank fields, routing check digit, own bank code prefix) and both call
 * AddOwnBranch, with Edit passing an update flag and the stored id. On success an action log entry
 * is written, and ClearFields returns the form to Add mode.
 */
using System;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class BranchManagement : SecuredPage
    {
        BranchRepo branchRepository = new BranchRepo();
        private LogRepository logRepo;

        protected BranchManagement()
        {
            // The log repository reuses branchRepository.DB, so both repositories work against the
            // same DB object.
            this.logRepo = new LogRepository { DB = this.branchRepository.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.showMessage(false, "");
                TxtSearch.Text = "";
                
                // Add mode is the initial state; Edit is shown only after a grid row is selected.
                this.SetButtonStatus(true, false);
               
            }
        }

        private void SetButtonStatus(bool add, bool edit)
        {
            this.btnAdd.Visible = add;
            this.btnEdit.Visible = edit;
        }

        private void showMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        #region Action

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            var branchName = this.txtName.Text.Trim();
            var branchNameShort = this.txtNameShort.Text.Trim();
            var routingNo = this.txtRouting.Text.Trim();
            var pvtBranchCode = this.txtPriCode.Text.Trim();

            // Only adding is checked against the branch limit; edits do not pass through this
            // check.
            if (WebUtilities.BranchLimitExceeded(Application,branchRepository.DB))
            {
                this.showMessage(true, "Branch Limit Exceeded!!");
                return;
            }
            // The short name is optional, while the name, routing number and private code are
            // required.
            if (String.IsNullOrEmpty(branchName) || String.IsNullOrEmpty(routingNo) ||
                String.IsNullOrEmpty(pvtBranchCode))
            {
                this.showMessage(true, "Field Blank");
                return;
            }

            // The routing number must pass the DALUtilities check-digit test before its prefix is
            // compared.
            if (Core.Utilities.DALUtilities.VerifyCheckDigit(routingNo) == false)
            {
                this.showMessage(true, "Routing Number Verification Failed.");
                return;
            }

            // The routing number has to begin with the own bank code from Settings, so a number
            // carrying another bank's prefix is refused.
            if (routingNo.StartsWith(Utilities.Settings.GetOwnBankCode()) == false)
            {
                this.showMessage(true, "Bank Code Error");
                return;
            }

            branchRepository.AddOwnBranch(branchName, branchNameShort, routingNo, pvtBranchCode, this.CheckBoxActive.Checked);

            if (!branchRepository.IsError)
            {
                // A failed log write is swallowed so that it cannot hide the branch result shown
                // below.
                try
                {
                    this.logRepo.AddLog("Branch Added " + "Name:" + branchName, Core.Utilities.ActionType.OB_ADD, this.UserName);
                }
                catch { }
            }

            // The repository's Message is shown whether the save worked or failed.
            this.showMessage(true, branchRepository.Message);

            // The fields are cleared after every attempt that reaches the repository, including
            // failed ones, and the form goes back to Add mode.
            this.ClearFields();
        }

        private void loadOwnBranches(string starts)
        {
            gvBranchList.DataBindShortcut(branchRepository.GetOwnBranches(starts,Utilities.Settings.GetOwnBankCode()));
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                var branchName = this.txtName.Text.Trim();
                var branchNameShort = this.txtNameShort.Text.Trim();
                var routingNo = this.txtRouting.Text.Trim();
                var pvtBranchCode = this.txtPriCode.Text.Trim();
                long branchId = 0;
                // The selected id is kept in a hidden field across postbacks; an empty or
                // non-numeric value, such as "abc", ends up as 0.
                if (!String.IsNullOrEmpty(this.hfSelectedBranchID.Value))
                {
                    try
                    {
                        branchId = Convert.ToInt64(this.hfSelectedBranchID.Value);
                    }
                    catch
                    {
                        branchId = 0;
                    }
                }

                // A value of 0 means nothing is selected, which also covers the case where
                // ClearFields emptied the hidden field.
                if (branchId==0)
                {
                    this.showMessage(true, "No Branch Selected");
                    return;
                }

                if (String.IsNullOrEmpty(branchName) || String.IsNullOrEmpty(routingNo) ||
                    String.IsNullOrEmpty(pvtBranchCode))
                {
                    this.showMessage(true, "Field Blank");
                    return;
                }

                if (Core.Utilities.DALUtilities.VerifyCheckDigit(routingNo) == false)
                {
                    this.showMessage(true, "Routing Number Verification Failed.");
                    return;
                }

                if (routingNo.StartsWith(Utilities.Settings.GetOwnBankCode()) == false)
                {
                    this.showMessage(true, "Bank Code Error");
                    return;
                }

                // This is the same call used for adding; passing true and the id makes it an
                // update of the existing branch.
                branchRepository.AddOwnBranch(branchName, branchNameShort, routingNo, pvtBranchCode, this.CheckBoxActive.Checked,true,branchId);

                if (!branchRepository.IsError)
                {
                    try
                    {
                        this.logRepo.AddLog("Branch Modified " + "Name:" + branchName, Core.Utilities.ActionType.OB_MODIFY, this.UserName);
                    }
                    catch { }
                }

                this.showMessage(true, branchRepository.Message);

                // The grid is reloaded with the current search text so that the edited row shows
                // its new values.
                this.loadOwnBranches(this.TxtSearch.TrimmedText().ToLower());
                this.ClearFields();

                // Application settings are reloaded after an edit, once the form has been cleared.
                WebUtilities.ReloadAppSettings(Application, Server);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the settings reload, is shown as the page
                // message.
                this.showMessage(true, ex.FullMessage());
            }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            this.ClearFields();
        }

        private void ClearFields()
        {
            this.CheckBoxActive.Checked = false;
            this.txtName.Text = "";
            this.txtNameShort.Text = "";
            this.txtRouting.Text = "";
            this.txtPriCode.Text = "";

            // Emptying the id makes a later Edit click stop at "No Branch Selected" until a row is
            // selected again.
            this.hfSelectedBranchID.Value = "";

            this.SetButtonStatus(true, false);
        }

        protected void gvBranchList_SelectedIndexChanging(object sender, System.Web.UI.WebControls.GridViewSelectEventArgs e)
        {
            // Any failure here, such as a missing control or branch, is swallowed, which leaves
            // the form unchanged or only partly filled.
            try
            {
                var row = gvBranchList.Rows[e.NewSelectedIndex];

                var hdBranchID = (System.Web.UI.WebControls.HiddenField)row.FindControl("hdBranchID");

                // The id comes from the row's hdBranchID hidden field, so the grid template must
                // contain that control.
                var branchId=Convert.ToInt64(hdBranchID.Value);
                this.hfSelectedBranchID.Value = branchId.ToString();

                var branch = branchRepository.GetBranchById(branchId);
                this.txtName.Text = branch.BranchName;
                this.txtNameShort.Text = branch.BranchShortName;
                this.txtRouting.Text = branch.RoutingNumber;
                this.txtPriCode.Text = branch.PrivateBranchCode;

                // The checkbox is ticked only when Rowstate is 0, so 0 is read as the active
                // state.
                this.CheckBoxActive.Checked = branch.Rowstate == 0;

                this.SetButtonStatus(false, true);
            }
            catch { }
        }

        protected void TxtSearch_TextChanged(object sender, EventArgs e)
        {
            // The search text is trimmed and lowercased before it is passed as the filter.
            this.loadOwnBranches(TxtSearch.TrimmedText().ToLower());
        }
        #endregion
    }
}
