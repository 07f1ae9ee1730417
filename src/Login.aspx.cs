/*
 * Signs users in through an ASP.NET Login control, against a directory server when one is
 * configured or against the local user table otherwise, then fills the Session keys that other
 * pages read. Page_Load sends an already signed-in user straight on and decides whether the form
 * is usable from the branch-limit, stop and notice settings. LoginUser_Authenticate applies the
 * lock, holiday, activity and password-expiry rules, records the session in
 * WebUtilities.ActiveSession, fills Session, logs the sign-in and redirects. The three
 * repositories made in the constructor share the user repository's DB object.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Core.DAL.Repo;
using Core.DAL.EFTModel;
using RtgsWeb.Utilities;
using Core.DAL.Entities;
using Core.Utilities;

namespace RtgsWeb
{
    public partial class Login : SecuredPage
    {
        UserRepository userRepository = new UserRepository();
        const string Dummyname = "";
        SettingsRepository srepo;
        HolidayRepository holidayRepository;
        LogRepository logRepo;
        private long userID;

        protected Login()
        {
            // Giving each repository the same DB object means settings, holiday and log access in
            // one request all go through a single data context.
            srepo = new SettingsRepository() { DB = userRepository.DB };
            holidayRepository = new HolidayRepository() { DB = userRepository.DB };
            logRepo = new LogRepository() { DB = userRepository.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                linkChPass.Visible = false;

                ((TextBox)LoginUser.FindControl("UserName")).Focus();
                ((TextBox)LoginUser.FindControl("UserName")).Text = Dummyname;
                labelBankName.Text = Settings.OwnBankName;
                // A non-zero user_id means a sign-in already happened in this session, so the form
                // is skipped and the stored default page is used for the redirect.
                userID = Session.Get<long>("user_id");
                if (userID != 0)
                {
                    DefaultPage = (String)Session["defaultpage"];
                    RedirectFromLoginPage();
                    return;
                }

                // When the branch limit is reported as exceeded, the form is disabled and the
                // method returns before the notice settings are read, so Notice keeps the limit
                // message.
                if (WebUtilities.BranchLimitExceeded(Application, srepo.DB))
                {
                    LoginUser.Enabled = false;
                    Notice.Text = "Branch Limit Exceeded!!";
                    return;
                }
                else if (srepo.GetSettingsValue("Stop").Equals("1"))
                {
                    LoginUser.Enabled = false;
                    LabelMessage.Text = srepo.GetSettingsValue("Message");
                }
                else
                {
                    LoginUser.Enabled = true;
                    LabelMessage.Text = "";
                }

                // An "EnableNotice" setting of "1" shows the notice panel with the configured
                // text. Any other value hides the panel and puts the fixed sign-in hint into
                // Notice.
                if (srepo.GetSettingsValue("EnableNotice").Equals("1"))
                {
                    NotHead.Visible = true;
                    Notice.Text = srepo.GetSettingsValue("Notice");

                }
                else
                {

                    NotHead.Visible = false;
                    Notice.Text = "Please sign in if you already <br />have an account. <h4> Or</h4> Contact IT or Clearing department.";
                }
            }
        }

        /// <summary>
        /// Returns true only when today counts as a holiday and the user is not an admin, so admins
        /// can sign in on any day. Today counts when the holiday repository lists the date, or when
        /// it is Friday or Saturday and the matching weekly flag string equals "false".
        /// </summary>
        private bool IsHoliday(UserEFT user, bool isAdmin)
        {
            holidayRepository = new HolidayRepository();
            bool isHoliday = holidayRepository.IsHoliday(DateTime.Now);
            string friday, saturday;
            holidayRepository.GetWeeklyHoliday(out friday, out saturday);
            if ((DateTime.Now.DayOfWeek == DayOfWeek.Saturday && saturday == "false") 
                || (DateTime.Now.DayOfWeek == DayOfWeek.Friday && friday == "false"))
                isHoliday = true;
            if (isHoliday)
            {
                if (isAdmin)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the Login control's Authenticate event. Every failure branch sets FailureText
        /// and leaves e.Authenticated false. Success ends in a redirect.
        /// </summary>
        protected void LoginUser_Authenticate(object sender, AuthenticateEventArgs e)
        {
            string userName = LoginUser.UserName;
            string password = LoginUser.Password;
            int loginAttempt = 0;

            // A non-empty ADServer setting switches the whole password check to the directory, and
            // then the local CheckLogin call is skipped.
            bool useAdLogin = !string.IsNullOrEmpty(Settings.ADServer);

            UserEFT user = userRepository.GetUserByUserName(userName);

            if (useAdLogin)
            {
                string ADDomainUser = string.Format("{0}@{1}", userName, Settings.ADDomain);
                string msg;
                bool isGoodAD = WebUtilities.AdLogin(Settings.ADServer, ADDomainUser, password, out msg);
                // A good directory password still needs a matching local user, because roles,
                // branch and limits come only from the local record.
                if (isGoodAD)
                {
                    if (user == null)
                    {
                        LoginUser.FailureText = "AD OK but User not Found in RTGS";
                        e.Authenticated = false;
                        return;
                    }
                }
                else
                {
                    //AD login failed
                    LoginUser.FailureText = String.Format("AD Login Failed for {0}: {1}", ADDomainUser, msg);
                    e.Authenticated = false;
                    return;
                }
            }
            else
            {
                // Inactive (status 2) and locked accounts are turned away before the password is
                // checked at all.
                if (user != null)
                {
                    if (user.ActivityStatus == 2)
                    {
                        LoginUser.FailureText = "Your account is not active.";
                        e.Authenticated = false;
                        return;
                    }
                    // A WrongPasswordCount of 0 or less turns locking off. With a count of 3, a
                    // user whose LoginAttempt has reached 3 is locked.
                    if (Settings.WrongPasswordCount > 0 && user.LoginAttempt >= Settings.WrongPasswordCount)
                    {
                        LoginUser.FailureText = "Your account is Locked. Please contact Admin";
                        e.Authenticated = false;
                        return;
                    }
                }
                // CheckLogin returns null when the local check fails, and that null leads to the
                // "Invalid Username/Password." branch below.
                user = userRepository.CheckLogin(userName, password, Settings.WrongPasswordCount, ref loginAttempt);
            }
            try
            {
                if (user != null)
                {
                    bool expiryOn = false;
                    // a directory sign-in gets the same lock, holiday, activity and expiry checks as a local one
                    {
                        // This repeats the lock test for the directory path, which never passed
                        // through the earlier one.
                        if (Settings.WrongPasswordCount > 0 && user.LoginAttempt >= Settings.WrongPasswordCount)
                        {
                            LoginUser.FailureText = "Your account is Locked. Please contact Admin";
                            e.Authenticated = false;
                            return;
                        }

                        if (Settings.CheckHoliday)
                        {
                            // Admin status comes from the lower-cased role name containing
                            // "admin", so a role named "SysAdmin" is exempt from the holiday rule.
                            if (IsHoliday(user, user.Role.RoleName.ToLower().Contains("admin")))
                            {
                                LoginUser.FailureText = "Today is holiday";
                                e.Authenticated = false;
                                return;
                            }
                        }

                        // Status 3 sends the user to the password-change page.
                        // Response.Redirect(string) ends the response, so the rest of the handler
                        // does not run.
                        if (user.ActivityStatus == 3)
                        {
                            Session["user_name"] = userName;
                            Response.Redirect("ChPass.aspx");
                        }
                        else if (user.ActivityStatus != (int)EFTUserStatus.Active)
                        {
                            LoginUser.FailureText = "Your account is not active.";
                            e.Authenticated = false;
                            return;
                        }

                        int expiryDays;
                        // expiryOn is kept for the seven-day warning further down. An already
                        // expired password goes straight to the password-change page with t=1.
                        expiryOn = srepo.GetSettingsValueInt(DALSettings.PasswordExpiry, out expiryDays);
                        if (expiryOn && DateTime.Now > user.ExpiresOn)
                        {
                            Session["page_list"] = null;
                            Session["user_name"] = userName;
                            Response.Redirect("ChPass.aspx?t=1");
                        }
                    }

                    // Stores this session's ID under the user's ID. Logout removes the entry by
                    // the same key.
                    WebUtilities.ActiveSession[user.UserID] = Session.SessionID;

                    e.Authenticated = true;
                    LoginUser.FailureText = "OK";
                    BranchId = user.BranchID;
                    Session["user_id"] = user.UserID;
                    Session["user_name"] = userName;
                    Session["user_role"] = user.Role.RoleName.ToLower();
                    Session["user_role_id"] = user.Role.RoleID;
                    // The user's limit rows are copied into UserLimitEntity objects, so later
                    // pages read limits from Session.
                    Session["UserLimitList"] = user.UserLimits
                        .Select(a => new UserLimitEntity() { Currency = a.Currency, MakerLimit = a.MakerLimit, CheckerLimit = a.CheckerLimit, SendLimit = a.SendLimit })
                        .ToList();
                    Session["branch_code"] = user.Branch.BranchCode;
                    Session["branch_name"] = user.Branch.BranchName;
                    Session["page_list"] = userRepository.GetPagesofRole(user.RoleID);
                    Session["bank_rt"] = user.Branch.Bank.DefaultRoutingNo.subStringOurs(3);
                    // A menu that fails to render is logged and does not stop the sign-in.
                    // Session["menu"] is then simply left unset.
                    try
                    {
                        PageRepository prepo = new PageRepository() { DB = userRepository.DB };
                        Session["menu"] = prepo.RenderMenu(user.RoleID);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Menu not rendered for " + userName, "Login", ex);
                    }
                    Session["defaultpage"] = "/" + user.Role.Description;

                    #region check for cbs

                    // Each stored CBS password is Base64-decoded and AES-decrypted with the
                    // configured key and IV. Any failure, such as a missing setting or bad Base64,
                    // stores an empty string so the sign-in still completes.
                    try
                    {
                        string encryptedPassword = srepo.GetSettingsValue(Core.Utilities.DALSettings.CBS_Inputer_Pass);
                        byte[] cipherBytes = Convert.FromBase64String(encryptedPassword);
                        string cbsPassword = AESEncrypter.Decrypt(cipherBytes, Core.Utilities.DALSettings.CBS_AES_Key, Core.Utilities.DALSettings.CBS_AES_IV);
                        Session[Core.Utilities.DALSettings.CBS_Inputer_Pass] = cbsPassword;
                    }
                    catch (Exception)
                    {
                        Session[Core.Utilities.DALSettings.CBS_Inputer_Pass] = "";
                    }

                    try
                    {
                        string encryptedPassword = srepo.GetSettingsValue(Core.Utilities.DALSettings.CBS_Authorizer_Pass);
                        byte[] cipherBytes = Convert.FromBase64String(encryptedPassword);
                        string cbsPassword = AESEncrypter.Decrypt(cipherBytes, Core.Utilities.DALSettings.CBS_AES_Key, Core.Utilities.DALSettings.CBS_AES_IV);
                        Session[Core.Utilities.DALSettings.CBS_Authorizer_Pass] = cbsPassword;
                    }
                    catch (Exception)
                    {
                        Session[Core.Utilities.DALSettings.CBS_Authorizer_Pass] = "";
                    }


                    #endregion

                    DefaultPage = (String)Session["defaultpage"];
                    logRepo.AddLog("Logged In", ActionType.Login, userName);
                    // When expiry is on and the password expires within seven days, the user sees
                    // a warning page first. For example, if ExpiresOn is five days away, Now plus
                    // 7 days is past it, so the warning page shows with that date.
                    if (expiryOn)
                    {
                        if (DateTime.Now.AddDays(7) > user.ExpiresOn)
                        {
                            Response.Redirect(string.Format("/UnAuthorized.aspx?type={0}&time={1}",
                                DALSettings.PasswordExpiry, user.ExpiresOn.ToString("dd-MMM-yyyy")));
                        }
                    }
                    RedirectFromLoginPage();
                }
                else
                {
                    LoginUser.FailureText = "Invalid Username/Password.";
                    e.Authenticated = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
