/*
 * Base page for Web Forms pages that gates each request in OnInit before the page's own
 * initialization runs. It sends users with no session user name to the login page, checks the
 * current page against the session's page list, can confine non-admins to a report page outside a
 * configured time window, and forces a new login when a different session id is active for the
 * user. The session-backed properties share Session keys with these checks. Since
 * Response.Redirect ends the response, the first failing check decides where the user goes.
 */
using Core.DAL.Entities;
using Core.DAL.Repo;
using RtgsWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RtgsWeb
{
    public class SecuredPage : Page
    {
        protected void ShowMessage(Panel panelError, Label labelError, bool isVisible, string message)
        {
            panelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected string LoginUrl
        {
            get 
            { 
                return "~/Login.aspx"; 
            }
        }

        protected string LogoutUrl
        {
            get
            {
                return "~/Logout.aspx";
            }
        }
               
        protected bool IgnoreCheckTimeSpan { get; set; }

        private bool IsLoginPage
        {
            get
            {
                // Only file names are compared, ignoring case, so a Login.aspx in any folder
                // counts as the login page.
                return VirtualPathUtility.GetFileName(Request.Path).ToLower() == VirtualPathUtility.GetFileName(LoginUrl.ToLower());
            }
        }

        private bool IsLogoutPage
        {
            get
            {
                return VirtualPathUtility.GetFileName(Request.Path).ToLower() == VirtualPathUtility.GetFileName(LogoutUrl.ToLower());
            }
        }

        protected bool IsAdmin()
        {
            // Needs "user_role" in Session, since a missing value throws; any role beginning with
            // "admin" counts.
            return Session["user_role"].ToString().ToLower().StartsWith("admin");
        }

        protected long UserId
        {
            get
            {
                // Convert.ToInt64 turns a missing value into 0, so UserId reads 0 before login.
                return Convert.ToInt64(Session["user_id"]);
            }
            set
            {
                Session["user_id"] = value;
            }
        }

        protected UserLimitEntity UserLimitValue(string currency)
        {
            UserLimitEntity limit;
            try
            {
                // A missing list, a wrong stored type or an absent currency all end in the catch
                // below.
                limit = ((List<UserLimitEntity>)Session["UserLimitList"]).FirstOrDefault(a => a.Currency == currency); 
                if (limit == null)
                    throw new Exception();

                return limit;
            }
            catch
            {
                // Limits of -1 mark a currency with no configured limit.
                return new UserLimitEntity { Currency = currency, MakerLimit = -1m, CheckerLimit = -1m, SendLimit = -1m };
            }
        }
        
        protected string UserName
        {
            get
            {
                // Convert.ToString gives an empty string for a missing value, which the login
                // checks test with IsNullOrEmpty.
                return Convert.ToString(Session["user_name"]);
            }
            set
            {
                Session["user_name"] = value;
            }
        }

        protected long BranchId 
        {
            get
            {
                return Convert.ToInt64(Session["branch_id"]);
            }
            set
            {
                Session["branch_id"] = value;
            }
        }

        protected string BranchName 
        {
            get
            {
                // Unlike UserName, this throws when the key is missing.
                return Session["branch_name"].ToString();
            }
            set
            {
                Session["branch_name"] = value;
            }
        }

        protected string DefaultPage { get; set; }

        protected bool BypassChecking { get; set; }

        protected void RequestLogin()
        {            
            Response.Redirect(this.LoginUrl);
        }

        protected void RedirectFromLoginPage(string targetUrl)
        {
            // With no user name set, the user stays on the login page.
            if (!String.IsNullOrEmpty(this.UserName))
            {
                Response.Redirect(targetUrl);
            }
        }

        protected void RedirectFromLoginPage()
        {
            RedirectFromLoginPage(DefaultPage);
        }

        protected override void OnInit(EventArgs e)
        {
            if (DesignMode)
            { return; }

            Response.Cache.SetNoStore();

            // For "/app/Payments.aspx" this gives "/Payments.aspx", keeping the leading slash that
            // the access and time checks compare against.
            string currentPage = Request.Path.Substring(Request.Path.LastIndexOf("/"));

            // Session can be null for requests without session state, and then this check is
            // skipped.
            if (this.Context != null && this.Context.Session != null && string.IsNullOrEmpty(this.UserName) && !this.IsLoginPage)
            {
                this.RequestLogin();
            }


            // BypassChecking must be set before OnInit runs to take effect.
            if (this.Context != null && !this.IsLoginPage && !this.IsLogoutPage && !BypassChecking)
            {
                UserRepository userRepo = new UserRepository();
                bool hasAccess = userRepo.CheckAccess(Session["page_list"], currentPage);
                if (!hasAccess)
                    Response.Redirect("/UnAuthorized.aspx");
            }

            // Outside the window, a non-admin may only open Settings.ReportPage. It is compared
            // with the lowercased page, so it must be lowercase with a leading slash.
            if (Settings.TimeBasedAccess && CheckAndRestrictTimeBasedAccess() && currentPage.ToLower() != "/login.aspx" && currentPage.ToLower() != "/logout.aspx")
                if (!IsAdmin())
                    if (currentPage.ToLower() != Settings.ReportPage)
                        Response.Redirect("/UnAuthorized.aspx");

            // A different session id recorded for this user abandons this session, so only one
            // session per user stays active.
            string activeSessionId = WebUtilities.GetActiveSessionId(UserId);
            if(activeSessionId!=null)
                if (!activeSessionId.Equals(Session.SessionID))
                {
                    Session.Abandon();
                    RequestLogin();
                }

            // Runs after all checks, so controls initialize only for requests that were not
            // redirected.
            base.OnInit(e);            
        }

        private bool CheckAndRestrictTimeBasedAccess()
        {
            // False means "not restricted".
            if (IgnoreCheckTimeSpan)
                return false;

            // Times are stored as "hour.minute" strings. "8.30" gives 8:30, but "8.5" gives 8:05,
            // and a value without a dot throws.
            int stHr =  Convert.ToInt32(((string)Application[Settings.StartTime]).Split(new Char[] { '.' })[0]);
            int stMin = Convert.ToInt32(((string)Application[Settings.StartTime]).Split(new Char[] { '.' })[1]);
            int endHr = Convert.ToInt32(((string)Application[Settings.EndTime]).Split(new Char[] { '.' })[0]);
            int endMin = Convert.ToInt32(((string)Application[Settings.EndTime]).Split(new Char[] { '.' })[1]);

            TimeSpan currentTime = DateTime.Now.TimeOfDay;
            TimeSpan startTime = new TimeSpan(stHr, stMin, 0);
            TimeSpan endTime = new TimeSpan(endHr, endMin, 0);

            // Both ends count as inside. With 8.30 to 17.0, 17:00:30 is outside. A start later
            // than the end puts every time outside.
            if (currentTime < startTime || currentTime > endTime)
                return true;

            return false;
        }
    }
}
