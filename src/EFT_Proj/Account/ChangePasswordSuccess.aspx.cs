/*
 * Code-behind for the page shown after a password change; it has no logic of its own.
 */
using System;
using System.Web.UI;

namespace EFT_Proj.Account
{
    public partial class ChangePasswordSuccess : Page
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
