/*
 * Registration page code-behind that keeps a ReturnUrl only when it is local. After a user is
 * created, it signs that user in and redirects to the kept URL, or to the site root when the URL
 * is not local.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;

namespace EFT_Proj.Account
{
    /// <summary>
    /// Register Code
    /// </summary>
    public partial class Register : Page
    {
        #region Event Handlers

        /// <summary>
        /// Page_Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            string returnUrl = Request.QueryString["ReturnUrl"];
            // A ReturnUrl that is not local is dropped and the destination is set to an empty
            // string.
            RegisterUser.ContinueDestinationPageUrl = IsLocalUrl(returnUrl) ? returnUrl : String.Empty;
        }

        private static bool IsLocalUrl(string url)
        {
            if (String.IsNullOrEmpty(url))
            {
                return false;
            }
            if (url[0] == '/')
            {
                return url.Length == 1 || (url[1] != '/' && url[1] != '\\');
            }
            if (url.Length > 1 && url[0] == '~' && url[1] == '/')
            {
                return url.Length == 2 || (url[2] != '/' && url[2] != '\\');
            }
            return false;
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            // The authentication cookie is not persistent, so the sign-in ends when the browser
            // session ends.
            FormsAuthentication.SetAuthCookie(RegisterUser.UserName, false /* createPersistentCookie */);

            string continueUrl = RegisterUser.ContinueDestinationPageUrl;
            // Any destination that is not local, including the empty string, falls back to the
            // site root "~/".
            if (!IsLocalUrl(continueUrl))
            {
                continueUrl = "~/";
            }
            Response.Redirect(continueUrl);
        }
        #endregion
    }
}
