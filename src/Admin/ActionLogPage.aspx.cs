/*
 * Admin report page that lists logged actions for a date range, branch, user and action type.
 * branchRepo is created first, and its DB is handed to the log and user repositories, so all three
 * work against one DB object. The first load fills the date boxes with today, the type list from
 * the ActionType enum and the branch list by role. Picking a branch refills the user list, and the
 * report button checks the branch before GetActionLog queries and binds the grid. The session
 * values user_role and branch_id must be present, since they are read with ToString and
 * long.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using System.Web.UI.WebControls;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    

    public partial class ActionLogPage : SecuredPage
    {
        Core.DAL.Repo.BranchRepo branchRepo = new Core.DAL.Repo.BranchRepo();
        private LogRepository logRepo;
        private UserRepository userRepo;

        protected ActionLogPage()
        {
            // GetNew receives branchRepo.DB, which works because field initialisers run before the
            // constructor body.
            this.logRepo = Core.DAL.Repo.RepositoryBase.GetNew<LogRepository>(this.branchRepo.DB);
            this.userRepo = Core.DAL.Repo.RepositoryBase.GetNew<UserRepository>(this.branchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Both boxes start at today in dd/MM/yyyy form, so an unchanged report covers a
                // single day.
                this.tbFromDate.Text =
                    tbToDate.Text = DateTime.Now.ToString("dd/MM/yyyy");

                this.label.Text = "";

                this.LoadTypes();
                this.loadBranchList();
            }
        }

        private void LoadTypes()
        {
            this.ddlType.Items.Clear();
            // The value "-1" marks all types; GetActionLog passes it straight to GetLog as the
            // type number.
            this.ddlType.Items.Add(new ListItem("All", "-1"));
            ddlType.DataBindShortcut(Core.Utilities.DALUtilities.GetNameValueFromEnum(typeof(Core.Utilities.ActionType)), "name", "value");
        }

        private void loadUserList()
        {
            this.ddlUser.Items.Clear();
            this.ddlUser.Items.Add(new ListItem("All", "0"));
            // Roles starting with "admin" in any case, such as "Administrator", get every user;
            // others get only the users of the session's branch.
            ddlUser.DataBindShortcut(Session["user_role"].ToString().ToLower().StartsWith("admin") ? this.userRepo.DB.UserEFTs : this.userRepo.GetUserByBranch(long.Parse(Session["branch_id"].ToString())), "Name", "Name");
        }

        private void loadBranchList()
        {
            this.ddlBranch.Items.Clear();
            // The value "0" is the not-selected marker that btnGenReport_Click rejects.
            this.ddlBranch.Items.Add(new ListItem("Select Branch", "0"));
            if (Session["user_role"].ToString().ToLower().StartsWith("admin"))
            {   
                this.ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(Utilities.Settings.GetOwnBankCode()).ToList(), "BranchName", "BranchId");
            }
            else
            {
                // Non-admins see a single entry, their own session branch, so this list offers
                // them no other branch.
                this.ddlBranch.DataBindShortcut(new List<Branch> { branchRepo.GetBranchById(long.Parse(Session["branch_id"].ToString())) }, "BranchName", "BranchId");
            }
        }

        #region Actions

        protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ddlUser.Items.Clear();
            this.ddlUser.Items.Add(new ListItem("All", "0"));
            // The user list is rebuilt on each branch change, so a user picked earlier is dropped;
            // "0" means all users of the branch.
            ddlUser.DataBindShortcut(userRepo.GetUserByBranch(long.Parse(ddlBranch.SelectedValue)), "Name", "Name");
        }

        protected void btnGenReport_Click(object sender, EventArgs e)
        {
            if (ddlBranch.SelectedValue.Equals("0"))
            {
                this.label.Text = "Select a Branch.";

                return;
            }

            GetActionLog();
        }

        private void GetActionLog()
        {
            var fromDate = new DateTime();
            var toDate = new DateTime();

            fromDate = fromDate.getDateFromString(this.tbFromDate.TrimmedText());
            toDate = toDate.getDateFromString(this.tbToDate.TrimmedText());

            // A MinValue result from either box is treated as an unreadable date: the grid is
            // cleared and no query runs.
            if (fromDate == DateTime.MinValue || toDate == DateTime.MinValue)
            {
                this.label.Text = "No Entry Found.";
                this.gridviewItems.DataBindShortcut(null);
                return;
            }

            // GetLog always receives an explicit user list: the one chosen name or, for "All",
            // every user name of the selected branch, which limits results to that branch's users.
            var preferredUsers = new List<string>();
            if (ddlUser.SelectedValue != "0")
            {
                preferredUsers.Add(ddlUser.SelectedValue);
            }
            else
            {
                var branchUsers = userRepo.GetUserByBranch(long.Parse(ddlBranch.SelectedValue));
                preferredUsers.AddRange(branchUsers.Select(userEft => userEft.Name));
            }

            var res = logRepo.GetLog(fromDate, toDate, Convert.ToInt32(ddlType.SelectedValue), preferredUsers);
            this.gridviewItems.DataBindShortcut(res);
            // The label shows the number of rows returned, for example "12 Entries Found.".
            this.label.Text = res.Count() + " Entries Found.";
        }
        #endregion
    }
}
