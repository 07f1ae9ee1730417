/*
 * Admin page for maintaining users: it creates and updates a user with role, branch, employee ID
 * and maker/checker/send limits in five currencies, lists users by employee code or branch, loads
 * a selected user back into the form, resets a password, clears a login lockout, and renders a
 * user-list report. The user, log and settings repositories share one data context. State between
 * postbacks lives in the controls: LabelUserID holds the selected user's id and decides create
 * versus update. A grid selection must come before an update or unlock to target an existing user.
 */
using RtgsWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.EFTModel;
using Core.Utilities;
using RtgsWeb.Reports.DataSets;
using Microsoft.Reporting.WebForms;
using System.Data;
using Core.DAL.Repo;

namespace RtgsWeb.Admin
{
    public partial class User : SecuredPage
    {
        /// <summary>
        /// Owns the data context; the log and settings repositories below are built on its DB so
        /// all three work on the same context.
        /// </summary>
        readonly UserRepository userRepository = new UserRepository();
        readonly LogRepository _logRepo;
        SettingsRepository settingsRepo;
        /// <summary>
        /// Field initializers run before this body, so userRepository.DB already exists when the
        /// other repositories are created from it.
        /// </summary>
        protected User()
        {
            _logRepo = RepositoryBase.GetNew<LogRepository>(userRepository.DB);
            settingsRepo = RepositoryBase.GetNew<SettingsRepository>(userRepository.DB);

        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Lists are filled only on the first request; on postbacks view state keeps the items
            // and the user's selections, which a reload here would reset.
            if (!IsPostBack)
            {
                loadBranches();
                loadRoleList();

                showMessage(false, string.Empty);
                panelStatus.Visible = false;
            }
        }

        /// <summary>
        /// Each dropdown gets a "0" entry before binding: in the editor it means no branch and is
        /// rejected by AddUpdateUser, in the report list it means every branch and makes
        /// ButtonUserReport_Click call getUsers.
        /// </summary>
        private void loadBranches()
        {
            DropDownListBranch.Items.Clear();
            ddlBranchReport.Items.Clear();

            DropDownListBranch.Items.Add(new ListItem("Select Branch", "0"));
            ddlBranchReport.Items.Add(new ListItem("All Branch", "0"));

            var branches = new Core.DAL.Repo.BranchRepo { DB = userRepository.DB }
                .GetOwnActiveBranches(Settings.GetOwnBankCode());

            DropDownListBranch.DataBindShortcut(branches, "BranchName", "BranchId");
            ddlBranchReport.DataBindShortcut(branches, "BranchName", "BranchId");
        }


        /// <summary>
        /// Shows both errors and success notices; focus moves to the panel only when it is shown.
        /// </summary>
        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
            if (isVisible) PanelError.Focus();
        }
        /// <summary>
        /// The "0" placeholder is what AddUpdateUser checks to reject a missing role.
        /// </summary>
        private void loadRoleList()
        {
            ddlRole.Items.Clear();
            ddlRole.Items.Add(new ListItem("Select Role", "0"));
            ddlRole.DataBindShortcut(userRepository.GetRoles(), "RoleName", "RoleID");
        }
        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            AddUpdateUser();

        }
        /// <summary>
        /// Validation runs in order: names, role, branch, employee ID, the password expiry setting,
        /// then all fifteen limits. The first failure shows its message and returns before anything
        /// is saved.
        /// </summary>
        private void AddUpdateUser()
        {
            if (string.IsNullOrEmpty(TextBoxName.Text.Trim()) || string.IsNullOrEmpty(txtFullName.Text.Trim()))
            {
                showMessage(true, "Name / Full Name Required.");
                return;
            }

            if (ddlRole.SelectedValue == "0")
            {
                showMessage(true, "Select A Role.");
                return;
            }

            if (DropDownListBranch.SelectedValue == "0")
            {
                showMessage(true, "Select A Branch.");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtCode.Text.Trim()))
            {
                showMessage(true, "Employee ID Required.");
                return;
            }

            long userID = 0;
            // An empty or non-numeric LabelUserID, as after Clear, becomes 0, which means a new
            // user; any other id makes the call below an update.
            try { userID = Convert.ToInt64(LabelUserID.Text); } catch { userID = 0; }

            // The expiry read here is passed unchanged to the repository; without the setting
            // nothing is saved.
            var passwordExpiry = settingsRepo.GetSettingsValueInt(DALSettings.PasswordExpiry, out int passwordExpire);
            if (!passwordExpiry)
            {
                showMessage(true, "Password Expiry Settings Not Found.");
                return;
            }

            // Parsing uses the current culture; a blank field fails, but ClearLimitTb fills every
            // field with "0", so untouched fields parse to 0.
            bool nMakeLimitBdt = decimal.TryParse(txtMakeLimitBdt.Text.Trim(), out decimal MakeLimitBdt);
            bool nMakeLimitUsd = decimal.TryParse(txtMakeLimitUsd.Text.Trim(), out decimal MakeLimitUsd);
            bool nMakeLimitEur = decimal.TryParse(txtMakeLimitEur.Text.Trim(), out decimal MakeLimitEur);
            bool nMakeLimitJpy = decimal.TryParse(txtMakeLimitJpy.Text.Trim(), out decimal MakeLimitJpy);
            bool nMakeLimitGbp = decimal.TryParse(txtMakeLimitGbp.Text.Trim(), out decimal MakeLimitGbp);

            bool nCheckLimitBdt = decimal.TryParse(txtCheckLimitBdt.Text.Trim(), out decimal CheckLimitBdt);
            bool nCheckLimitUsd = decimal.TryParse(txtCheckLimitUsd.Text.Trim(), out decimal CheckLimitUsd);
            bool nCheckLimitEur = decimal.TryParse(txtCheckLimitEur.Text.Trim(), out decimal CheckLimitEur);
            bool nCheckLimitJpy = decimal.TryParse(txtCheckLimitJpy.Text.Trim(), out decimal CheckLimitJpy);
            bool nCheckLimitGbp = decimal.TryParse(txtCheckLimitGbp.Text.Trim(), out decimal CheckLimitGbp);

            bool nSendLimitBdt = decimal.TryParse(txtSendLimitBdt.Text.Trim(), out decimal SendLimitBdt);
            bool nSendLimitUsd = decimal.TryParse(txtSendLimitUsd.Text.Trim(), out decimal SendLimitUsd);
            bool nSendLimitEur = decimal.TryParse(txtSendLimitEur.Text.Trim(), out decimal SendLimitEur);
            bool nSendLimitJpy = decimal.TryParse(txtSendLimitJpy.Text.Trim(), out decimal SendLimitJpy);
            bool nSendLimitGbp = decimal.TryParse(txtSendLimitGbp.Text.Trim(), out decimal SendLimitGbp);


            // One combined check, so the message does not say which of the fifteen fields failed.
            if (!nMakeLimitBdt || !nMakeLimitUsd || !nMakeLimitEur || !nCheckLimitBdt || !nCheckLimitUsd || !nCheckLimitEur
                                     || !nMakeLimitJpy || !nCheckLimitJpy || !nMakeLimitGbp || !nCheckLimitGbp
                                    || !nSendLimitBdt || !nSendLimitUsd || !nSendLimitEur || !nSendLimitJpy || !nSendLimitGbp)
            {
                showMessage(true, "Invalid Make/Check/Send Limit.");
                return;
            }

            // One entity per currency. Currency is stored as the enum name string, which
            // LoadLimitTb matches again when the user is reloaded.
            List<UserLimitEntity> limits = new List<UserLimitEntity> {
                new UserLimitEntity {
                    CheckerLimit= CheckLimitBdt,MakerLimit= MakeLimitBdt,Currency=Currency.BDT.ToString(),SendLimit=SendLimitBdt },
                new UserLimitEntity {
                    CheckerLimit=CheckLimitUsd,MakerLimit=MakeLimitUsd,Currency=Currency.USD.ToString(),SendLimit=SendLimitUsd },
                new UserLimitEntity {
                    CheckerLimit=CheckLimitEur,MakerLimit=MakeLimitEur,Currency=Currency.EUR.ToString(),SendLimit=SendLimitEur },
                new UserLimitEntity {
                    CheckerLimit=CheckLimitJpy,MakerLimit=MakeLimitJpy,Currency=Currency.JPY.ToString(),SendLimit=SendLimitJpy },
                new UserLimitEntity {
                    CheckerLimit=CheckLimitGbp,MakerLimit=MakeLimitGbp,Currency=Currency.GBP.ToString(),SendLimit=SendLimitGbp },
            };

            try
            {
                var notification = "";
                // The password passed is the SHA-256 hash of the ASCII bytes of
                // Constants.FirstPassword. modifiedBy is built as "name:id" of the logged-in
                // admin, the status starts as Active, and notification is filled by reference for
                // the log entry below.
                userRepository.CreateUpdateUserEFT(
                        userID: userID,
                        userName: TextBoxName.TrimmedText(),
                        password: new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes(Constants.FirstPassword)),
                        roleID: int.Parse(ddlRole.SelectedValue),
                        branchId: long.Parse(DropDownListBranch.SelectedValue),
                        fullName: txtFullName.TrimmedText(),
                        cellPhone: txtPhoneNo.TrimmedText(),
                        isUpdate: userID != 0,
                        ownerName: UserName,
                        passwordExpire: passwordExpire,
                        limits: limits,
                        modifiedBy: $"{UserName}:{UserId}",
                        isDisabled: CheckBoxInactive.Checked,
                        initialStatus: (int)EFTUserStatus.Active,
                        empId: txtCode.TrimmedText(),
                        notification: ref notification);
                // Shown before logging and reloading, using the untrimmed name text.
                showMessage(true, $"{TextBoxName.Text} user created / updated.");

                // Logging failures are swallowed so a user that was already saved is not reported
                // as a failure. The action is AddUser when userID was 0, otherwise UpdateUser.
                try
                {
                    _logRepo.AddLog($"UserName:{TextBoxName.TrimmedText()}, FullName:{txtFullName.TrimmedText()} Branch:{DropDownListBranch.SelectedItem.Text}, {notification}"
                           , userID == 0 ? ActionType.AddUser : ActionType.UpdateUser
                           , UserName);
                }
                catch { }
                // Clear does not touch tbCode or DropDownListBranch, so LoadUsers refreshes the
                // same list that was shown before the save.
                Clear();
                LoadUsers();
            }
            catch (Exception ex)
            {
                // Reached for failures in the save, Clear or LoadUsers; FullMessage supplies the
                // text.
                showMessage(true, $"Failed: {ex.FullMessage()}");
            }
        }

        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            LoadUsers();
        }

        /// <summary>
        /// A non-blank employee code takes priority over the branch. With a code, the branch
        /// dropdown moves to the branch of the first match that is neither Deleted nor Deactive.
        /// Without one, the branch value is parsed, so the "0" placeholder queries branch id 0.
        /// </summary>
        private void LoadUsers()
        {
            IQueryable<UserView> users;

            if (!string.IsNullOrEmpty(tbCode.Text.Trim()))
            {
                users = userRepository.GetUserViewByCode(tbCode.Text.Trim());
                var first = users.FirstOrDefault(a => a.ActivityStatus != (int)EFTUserStatus.Deleted && a.ActivityStatus != (int)EFTUserStatus.Deactive);
                if (first != null) DropDownListBranch.SelectedValue = first.BranchID + "";

                LabelBranch.Text = "Code: " + tbCode.TrimmedText();
            }
            else
            {
                users = userRepository.GetUserViewByBranch(long.Parse(DropDownListBranch.SelectedValue));
                LabelBranch.Text = "Users of " + DropDownListBranch.SelectedItem.Text;
            }

            // Deleted and Deactive users are hidden on both paths; the Where is composed onto the
            // IQueryable before binding.
            gridviewActive.DataSource = users.Where(a => a.ActivityStatus != (int)EFTUserStatus.Deleted && a.ActivityStatus != (int)EFTUserStatus.Deactive);
            gridviewActive.DataBind();
        }

        /// <summary>
        /// Reads the user id from the row's hdUserID hidden field and fills the form. Setting
        /// LabelUserID turns the next Add/Update into an update and gives brnUnlock_Click its
        /// target.
        /// </summary>
        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                GridViewRow row = gridviewActive.Rows[e.NewSelectedIndex];
                HiddenField hdUserID = (HiddenField)row.FindControl("hdUserID");

                long userID = Convert.ToInt64(hdUserID.Value);
                var user = userRepository.GetUserByUserID(userID);

                TextBoxName.Text = user.Name;
                LabelUserID.Text = $"{user.UserID}";
                txtFullName.Text = user.FullName;
                txtPhoneNo.Text = user.PhoneNo;
                txtCode.Text = user.Code;

                LoadLimitTb(user.UserLimits.ToList());

                ddlRole.DropdownSelect(user.RoleID + "");
                panelStatus.Visible = true;
                // Unlock is offered only when lockout is enabled and the attempts have reached the
                // limit: with a limit of 3, attempt 3 shows the button and attempt 2 hides it. A
                // null LoginAttempt makes the lifted comparison false, so the button stays hidden.
                if (Settings.WrongPasswordCount > 0 && user.LoginAttempt >= Settings.WrongPasswordCount && user.LoginAttempt != null) brnUnlock.Visible = true;
                else brnUnlock.Visible = false;
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// A currency with no row shows "0"; if a currency appears twice, the first row wins.
        /// Values are rounded to two places, for example 1234.567 shows as "1234.57". Any exception
        /// resets all fields to "0" and shows "Limit Not Found".
        /// </summary>
        private void LoadLimitTb(List<UserLimit> limits)
        {
            try
            {
                ClearLimitTb();

                var bL = limits.FirstOrDefault(a => a.Currency == Currency.BDT.ToString());
                var uL = limits.FirstOrDefault(a => a.Currency == Currency.USD.ToString());
                var eL = limits.FirstOrDefault(a => a.Currency == Currency.EUR.ToString());
                var jL = limits.FirstOrDefault(a => a.Currency == Currency.JPY.ToString());
                var gL = limits.FirstOrDefault(a => a.Currency == Currency.GBP.ToString());

                txtCheckLimitBdt.Text = bL == null ? "0" : Math.Round(bL.CheckerLimit, 2) + "";
                txtCheckLimitUsd.Text = uL == null ? "0" : Math.Round(uL.CheckerLimit, 2) + "";
                txtCheckLimitEur.Text = eL == null ? "0" : Math.Round(eL.CheckerLimit, 2) + "";
                txtCheckLimitJpy.Text = jL == null ? "0" : Math.Round(jL.CheckerLimit, 2) + "";
                txtCheckLimitGbp.Text = gL == null ? "0" : Math.Round(gL.CheckerLimit, 2) + "";

                txtMakeLimitBdt.Text = bL == null ? "0" : Math.Round(bL.MakerLimit, 2) + "";
                txtMakeLimitUsd.Text = uL == null ? "0" : Math.Round(uL.MakerLimit, 2) + "";
                txtMakeLimitEur.Text = eL == null ? "0" : Math.Round(eL.MakerLimit, 2) + "";
                txtMakeLimitJpy.Text = jL == null ? "0" : Math.Round(jL.MakerLimit, 2) + "";
                txtMakeLimitGbp.Text = gL == null ? "0" : Math.Round(gL.MakerLimit, 2) + "";

                txtSendLimitBdt.Text = bL == null ? "0" : Math.Round(bL.SendLimit, 2) + "";
                txtSendLimitUsd.Text = uL == null ? "0" : Math.Round(uL.SendLimit, 2) + "";
                txtSendLimitEur.Text = eL == null ? "0" : Math.Round(eL.SendLimit, 2) + "";
                txtSendLimitJpy.Text = jL == null ? "0" : Math.Round(jL.SendLimit, 2) + "";
                txtSendLimitGbp.Text = gL == null ? "0" : Math.Round(gL.SendLimit, 2) + "";
            }
            catch
            {
                ClearLimitTb();
                showMessage(true, "Limit Not Found");
            }
        }


        protected void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
        }
        /// <summary>
        /// Emptying LabelUserID makes the next save a create. The role goes back to its "0"
        /// placeholder.
        /// </summary>
        private void Clear()
        {
            TextBoxName.Text = LabelUserID.Text = txtPhoneNo.Text = txtFullName.Text = txtCode.Text = "";
            ClearLimitTb();
            ddlRole.DropdownSelect("0");
            panelStatus.Visible = false;
        }
        /// <summary>
        /// Fields are set to "0" rather than left empty so they pass the decimal parsing in
        /// AddUpdateUser.
        /// </summary>
        private void ClearLimitTb()
        {
            txtMakeLimitBdt.Text = txtCheckLimitBdt.Text = txtSendLimitBdt.Text = "0";
            txtMakeLimitUsd.Text = txtCheckLimitUsd.Text = txtSendLimitUsd.Text = "0";
            txtMakeLimitEur.Text = txtCheckLimitEur.Text = txtSendLimitEur.Text = "0";
            txtMakeLimitJpy.Text = txtCheckLimitJpy.Text = txtSendLimitJpy.Text = "0";
            txtMakeLimitGbp.Text = txtCheckLimitGbp.Text = txtSendLimitGbp.Text = "0";
        }


        #region USER REPORT
        /// <summary>
        /// Branch "0" (All Branch) reports every user through getUsers; any other value reports
        /// that branch only. The data source name "UserEFT" is how the report's dataset finds this
        /// data, and ReportName is the one parameter passed.
        /// </summary>
        protected void ButtonUserReport_Click(object sender, EventArgs e)
        {
            List<ReportParameter> rptParams = new List<ReportParameter>(); //list of parameters that will be passed to report
            ReportParameter rptParam = new ReportParameter();

            ReportDataSource reportDataSource = new ReportDataSource();
            reportDataSource.Name = "UserEFT";

            IQueryable<UserEFT> reportData;
            long branchID = long.Parse(ddlBranchReport.SelectedValue);

            if (branchID == 0)
                reportData = userRepository.getUsers();
            else
                reportData = userRepository.GetUserByBranch(branchID);

            reportDataSource.Value = reportData;
            rptParams.Add(new ReportParameter("ReportName", "User List"));

            ReportViewer1.LocalReport.ReportPath = @"Admin\user.rdlc";

            try
            {
                ReportViewer1.LocalReport.EnableExternalImages = true;
                // Old sources are removed first so a previous run's data source is not kept beside
                // the new one.
                ReportViewer1.LocalReport.DataSources.Clear();
                ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer1.LocalReport.SetParameters(rptParams.ToArray());
                ReportViewer1.LocalReport.Refresh();
                ReportViewer1.Visible = true;

            }
            catch (Exception ex)
            {
                // The inner exception's message, when present, is appended directly after the
                // outer one.
                showMessage(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
            }
        }
        #endregion

        /// <summary>
        /// The user is found by the name typed in TextBoxName, not by LabelUserID. The password is
        /// set back to the first-password bytes with a fresh expiry and PasswordReset status.
        /// </summary>
        protected void btnResetPassword_Click(object sender, EventArgs e)
        {
            try
            {
                var userData = userRepository.GetUserByUserName(TextBoxName.TrimmedText());
                if (userData == null)
                {
                    showMessage(true, "User not found.");
                    return;
                }
                var passwordExpiry = settingsRepo.GetSettingsValueInt(DALSettings.PasswordExpiry, out int passwordExpire);
                if (!passwordExpiry)
                {
                    showMessage(true, "Password Expiry Settings Not Found.");
                    return;
                }
                var isPwdReset = userRepository.UpdatePassword(userData, Constants.FirstPassword.GetPasswordByteArray(), passwordExpire,
                                                               UserName, 0, $"{UserName}:{UserId}", UserStatus.PasswordReset);
                if (isPwdReset)
                {
                    showMessage(true, $"Password Successfully Reset.");
                    return;
                }

            }
            catch (Exception ex)
            {
                showMessage(true, "Failed: " + ex.FullMessage());
            }


        }
        /// <summary>
        /// Works on LabelUserID, set by the grid selection; an empty or non-numeric value reports
        /// "User not found". On success the button is hidden again.
        /// </summary>
        protected void brnUnlock_Click(object sender, EventArgs e)
        {
            long userID = 0;
            if (long.TryParse(LabelUserID.Text, out userID))
            {
                var result = userRepository.UnlockUser(userID);
                if (result)
                {
                    brnUnlock.Visible = false;
                    showMessage(true, "User unlocked successfully.");
                }
                else showMessage(true, "Error: Problem in unlocking selected User.");
            }
            else { showMessage(true, "User not found."); }
        }
    }


}
