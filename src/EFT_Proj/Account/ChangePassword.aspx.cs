using System;
using System.Web.UI;

namespace EFT_Proj.Account
{
    /// <summary>
    ///  Change Password  Code
    /// </summary>
    public partial class ChangePassword : Page
    {

        #region Event Handlers

        /// <summary>
        /// PageLoad
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion

    }
}
