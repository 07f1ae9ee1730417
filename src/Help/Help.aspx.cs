/*
 * Code-behind for a help page: the constructor sets BypassChecking to true, and Page_Load has only
 * an empty first-request branch inside a try block that catches and ignores any exception.
 */
using System;
using Core.DAL;
using Core.DAL.Entities;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Core.DAL.EFTModel;
using System.Web.UI.HtmlControls;

namespace RtgsWeb.Help
{
    public partial class Help : SecuredPage
    {
        Core.DAL.Repo.BranchRepo branchRepo = new Core.DAL.Repo.BranchRepo();
        /// <summary>
        /// BypassChecking is set in the constructor, so it already holds before any page life-cycle
        /// event runs.
        /// </summary>
        protected Help() { BypassChecking = true; }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {

                }
            }
            catch (Exception)
            {

            }

        }
    }
}
