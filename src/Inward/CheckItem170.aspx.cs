/*
 * Lists the inward exchange items waiting for a checker. It combines items in the
 * return-pending-checker status with items in the bridged-reception status and shows them in one
 * grid, sorted by status. On the first request, a non-admin user is checked against a configured
 * cut-off time of day. If that time has passed, or the setting cannot be read, the user is
 * redirected to the unauthorized page. Later postbacks from either button reload the list.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.DAL.EFTModel;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public class CheckItem170 : SecuredPage
    {
        #region Constants

        protected const int PageSize = 10;

        #endregion

        protected ScriptManager ScriptManager1;
        protected UpdatePanel downloadICE;
        protected HtmlGenericControl divEFTItemList;
        protected GridView gridviewTxList;
        protected LinkButton PostBack;

        private readonly InwardTransRepo _txrepo = new InwardTransRepo();

        /// <summary>
        /// LoadItems queries these two statuses, so changing either one changes which items reach
        /// the grid.
        /// </summary>
        protected InItemStatus EdrInStatusForChecker = InItemStatus.ReturnPendingChecker;
        protected InItemStatus EdrInStatusForChecker2 = InItemStatus.BridgedEdrReception;

        /// <summary>
        /// Page Loading by browser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Admins skip the cut-off check and can open the list at any time of day.
                if (!IsAdmin())
                {
                    CheckOperationPermission();
                }
                // The list is bound only on the first request; postbacks rely on ButtonTxListClick
                // or PbClick to rebind it.
                LoadItems();
            }
        }

        private void CheckOperationPermission()
        {
            var setRepo = new SettingsRepository { DB = _txrepo.DB };
            var branchEndTime = setRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                // The setting is split on ':' as hours then minutes, so "16:30" gives h=16 and
                // m=30. A value without a colon, or one with non-numeric parts, throws here and
                // falls into the catch below.
                int h = Convert.ToInt32(branchEndTime.Split(':')[0]);
                int m = Convert.ToInt32(branchEndTime.Split(':')[1]);
                // Only the time of day matters, so the date part is a placeholder. With "16:30",
                // any moment after 16:30:00 (16:30:00.5 included) triggers the redirect.
                var endTime = new DateTime(1, 1, 1, h, m, 0);
                if (DateTime.Now.TimeOfDay > endTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }
            }
            catch (Exception)
            {
                // A setting that cannot be parsed is treated the same as being past the cut-off.
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        /// <summary>
        /// Reload the item list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonTxListClick(object sender, EventArgs e)
        {
            LoadItems();
        }


        /// <summary>
        /// Load Idle Items.
        /// </summary>
        private void LoadItems()
        {
            // Union drops entries that compare equal across the two status queries. OrderBy then
            // groups the rows by status, so the two sets appear as separate blocks in the grid.
            gridviewTxList.DataBindShortcut(

                _txrepo.InwardItemsRetByTypeStatusBranch(0, ItemType.ExchIn, EdrInStatusForChecker)
                .Union(_txrepo.InwardItemsRetByTypeStatusBranch(0, ItemType.ExchIn, EdrInStatusForChecker2))
                .OrderBy(a => a.Status)
                );
        }

        #region Link Button Clicked

        /// <summary>
        /// Link Button Clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void PbClick(object sender, EventArgs e)
        {
            LoadItems();
        }

        #endregion
    }
}
