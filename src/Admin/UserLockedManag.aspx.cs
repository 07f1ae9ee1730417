/*
 * Admin page that finds a locked user and clears the lock. The search stores the found user's id
 * in the hidden inputUserId, or "0" when no locked user matches, and shows the info block. The
 * unlock button reads that id back, so a search must come first. It then clears the lock through
 * the repository and writes a log entry.
 */
using Core.Utilities;
using RtgsWeb.Utilities;
using System;
using Core.DAL.Repo;
using System.Linq;

namespace RtgsWeb.Admin
{
    public partial class UserLockedManag : SecuredPage
    {
        readonly UserRepository userRepository = new UserRepository();
        readonly LogRepository _logRepo;
        public UserLockedManag()
        {
            _logRepo = RepositoryBase.GetNew<LogRepository>(userRepository.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tbUserName.TrimmedText()))
            {
                // Looks the user up by user name first; only if none is found does it use the
                // first user with that employee code.
                var user = userRepository.GetUserByUserName(tbUserName.TrimmedText())
                           ?? userRepository.GetUserByCode(tbUserName.TrimmedText()).FirstOrDefault();

                // A user counts as locked only when lockout is enabled and the attempts have
                // reached WrongPasswordCount. Otherwise "0" is stored and the block shows "No
                // Locked User Found".
                if (user != null && Settings.WrongPasswordCount > 0 && user.LoginAttempt != null &&
                    user.LoginAttempt.Value >= Settings.WrongPasswordCount)
                {
                    inputUserId.Value = user.UserID + "";
                    lbName.Text = $"{user.FullName} of {user.Branch.BranchName} Branch";
                    dvUserInfo.Attributes.Add("style", "display:block");
                }
                else
                {
                    inputUserId.Value = "0";
                    lbName.Text = $"No Locked User Found";
                    dvUserInfo.Attributes.Add("style", "display:block");
                }
            }
        }

        void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;

        }
        protected void btnUnlock_OnClick(object sender, EventArgs e)
        {
            // "0" is the marker the search writes when no locked user was found.
            if (inputUserId.Value != "0")
            {
                int id = Convert.ToInt32(inputUserId.Value);
                userRepository.UncheckUserById(id);
                ShowMessage(true, "Successfully unlocked");
                dvUserInfo.Attributes.Add("style", "display:none");
                inputUserId.Value = "0";
                // A log failure replaces the success text, since ShowMessage overwrites the same
                // label.
                try
                {
                    _logRepo.AddLog($"UserName:{tbUserName.Text}, FullName:{lbName.Text} ", ActionType.UserUnlockedByAdmin, UserName);
                }
                catch (Exception ex)
                {
                    ShowMessage(true, "Log Failed: " + ex.FullMessage());
                }
            }
            else
            {
                ShowMessage(true, "Failed , User not found");
            }

        }
    }
}
