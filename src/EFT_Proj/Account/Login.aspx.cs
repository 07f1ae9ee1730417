/*
 * Login page code-behind that carries the incoming ReturnUrl over to the registration link.
 */
using System;
using System.Web;
using System.Web.UI;

namespace EFT_Proj.Account
{
    public partial class Login : Page
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            // The value is URL-encoded so that it stays one query parameter; without a ReturnUrl
            // the link ends with an empty value.
            RegisterHyperLink.NavigateUrl = "Register.aspx?ReturnUrl=" + HttpUtility.UrlEncode(Request.QueryString["ReturnUrl"]);
        }

        #endregion
    }
}
