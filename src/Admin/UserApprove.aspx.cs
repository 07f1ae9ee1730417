/*
 * Lists users waiting for approval and lets a different admin approve them. ButtonGetUser_Click
 * fills the grid with users whose ActivityStatus is 2 or 4. Selecting a row moves status 2 to 3
 * and status 4 to Active, records the approver as name:id and writes a UserVerified log. The
 * approval is refused when the id in ModifiedBy matches the current admin's own id. ShowDetails
 * shows the latest UserUpdated log for a row's user.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;

namespace RtgsWeb.Admin
{
    public class UserApprove : SecuredPage
    {
        protected Panel PanelError;
        protected Label labelError;
        protected Button ButtonGetUser;
        protected Label LabelBranch;
        protected GridView gridviewActive;
        protected ScriptManager ScriptManager1;

        readonly UserRepository userRepository = new UserRepository();
        readonly LogRepository _logRepo;
        SettingsRepository settingsRepo;

        protected UserApprove()
        {
            // Both repositories are created from userRepository's DB object, so all three work
            // through that one object.
            _logRepo = RepositoryBase.GetNew<LogRepository>(userRepository.DB);
            settingsRepo = RepositoryBase.GetNew<SettingsRepository>(userRepository.DB);
        }

        void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                ShowMessage(false, "");
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            LoadUsers();
        }

        private void LoadUsers()
        {
            gridviewActive.DataSource =
                userRepository.GetUserView().Where(a => a.ActivityStatus == 2 ||
                                                        a.ActivityStatus == 4);
            gridviewActive.DataBind();
            LabelBranch.Text = "Pending Users";
        }

        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            try
            {
                GridViewRow row = gridviewActive.Rows[e.NewSelectedIndex];
                HiddenField hdUserID = (HiddenField)row.FindControl("hdUserID");
                // The row's hidden hdUserID field carries the id; a non-numeric value throws and
                // its message is shown by the catch.
                long userID = Convert.ToInt64(hdUserID.Value);

                Core.DAL.EFTModel.UserEFT user = userRepository.GetUserByUserID(userID);
                if(user == null)
                {
                    throw new Exception("User not found.");
                }

                if(user.ModifiedBy != null)
                {
                    // ModifiedBy is read as name:id, the same form written by the update below.
                    // For admin:17 the id 17 is compared with the current UserId; a value with no
                    // colon throws an IndexOutOfRangeException, which the catch below displays.
                    if(Convert.ToInt32(user.ModifiedBy.Split(':')[1]) == UserId)
                    {
                        throw new Exception("You can not authorize this user.");
                    }

                    //update user
                    if(user.ActivityStatus == 2)
                    {
                        user.ActivityStatus = 3;
                    }

                    else if(user.ActivityStatus == 4)
                    {
                        user.ActivityStatus = (int)EFTUserStatus.Active;
                    }

                    userRepository.UpdateUserStatus(user, user.ActivityStatus, string.Format("{0}:{1}", UserName, UserId));
                    // UpdateUserStatus reports failure through IsError and Message rather than by
                    // throwing, so the flag is checked here.
                    if(userRepository.IsError)
                    {
                        throw new Exception(userRepository.Message);
                    }
                    ShowMessage(true, "User Approved Successfully.");
                    LoadUsers();

					//Log details
                    try
                    {
                        // The empty catch stops a failed log write from replacing the success
                        // message; the status update has already run by this point.
                        _logRepo.AddLog(string.Format("UserName:{0}, FullName:{1} Branch:{2}", user.Name, user.FullName,user.BranchNameExt), ActionType.UserVerified, UserName);
                    }
                    catch
                    {
                    }
				}
                else
                {
                    throw new Exception("You can not authorize this user.");
                }
            }
            catch(Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void ShowDetails(object sender, EventArgs e)
        {
            try
            {
                LinkButton b = (LinkButton)sender;
                var hdUserID = (HiddenField)b.Parent.FindControl("hdUserID");
                var userID = Convert.ToInt64(hdUserID.Value);
                var user = userRepository.GetUserByUserID(userID);
                if(user == null) throw new Exception("User not found.");

                // The trailing comma ties the match to the whole name: for user ab, a log starting
                // UserName:abc, does not match.
                var texttosearch = string.Format("UserName:{0},", user.Name);
                var actionLog =
                    _logRepo.GetLogs(ActionType.UserUpdated).Where(a=>a.Details.StartsWith(texttosearch)).OrderByDescending(a => a.ActionTime).FirstOrDefault();
				if(actionLog == null) throw new Exception("Update log not found");

                // Encoding first leaves the inserted <br/> tags as the only markup, so each
                // comma-separated field shows on its own line.
                ShowMessage(true, Server.HtmlEncode(actionLog.Details).Replace(",", "<br/>"));
            }
            catch(Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
    }
}
