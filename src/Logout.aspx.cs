/*
 * Signs the current user out: it logs the event when a user name is in Session, removes the user's
 * entry from WebUtilities.ActiveSession, abandons the session, blanks the known session keys and
 * redirects to the login page without caching the response.
 */
using System;
using Core.DAL.Entities;
using RtgsWeb.Utilities;
using Core.DAL.Repo;
using Core.Utilities;
using System.Web.UI;

namespace RtgsWeb
{
    public partial class Logout : SecuredPage
    {
        protected override void OnPreInit(EventArgs e)
        {
            // The flag is set before the base OnPreInit call, so it already holds during that
            // call.
            BypassChecking = true;

            base.OnPreInit(e);
        }
        LogRepository logRepo = new LogRepository();
        protected void Page_Load(object sender, EventArgs e)
        {
            string userName = Convert.ToString(Session["user_name"]);
            if (!string.IsNullOrWhiteSpace(userName))
            {
                logRepo.AddLog("Logged Out", ActionType.Login, userName);
            }
            // Convert.ToInt64 turns a missing user_id into 0, so an anonymous visit removes key 0.
            WebUtilities.ActiveSession.Remove(Convert.ToInt64(Session["user_id"]));
            // Abandon takes effect only when the request ends, so the keys below are still written
            // for the rest of this request.
            Session.Abandon();
            Session["user_id"] = "";
            Session["user_name"] = "";
            Session["user_role"] = "";
            Session["user_role_id"] = "";
            Session["branch_code"] = "";
            Session["branch_id"] = "";
            Session["branch_name"] = "";
            Session["page_list"] = null;
            Session["menu"] = null;
            Session["bank_rt"] = "";
            Session["UserLimitList"] = new System.Collections.Generic.List<UserLimitEntity>();
            // SetNoStore keeps the browser from caching this response.
            Response.Cache.SetNoStore();
            Response.Redirect("/Login.aspx");
        }
    }
}
