/*
 * Lists inward exchange items awaiting checking in the grid. On first load it redirects non-admin
 * users once a configured cutoff time has passed. Both click handlers rebind the same list.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
	/// <summary>
	/// Summary description for CheckItem.
	/// </summary>
	public class CheckItem : SecuredPage
	{
		protected const int PageSize = 10;
		protected ScriptManager ScriptManager1;
		protected UpdatePanel downloadICE;
		protected HtmlGenericControl divEFTItemList;
		protected GridView gridviewTxList;
		protected LinkButton PostBack;
		private readonly InwardTransRepo _txrepo = new InwardTransRepo();
		protected InItemStatus EdrInStatusForChecker = InItemStatus.InvalidPendingProc;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				if (!IsAdmin())
					CheckOperationPermission();

				LoadItems();
			}
		}

		private void CheckOperationPermission()
		{
			var settingsRepo = new SettingsRepository { DB = _txrepo.DB };
			var branchOutwardTillTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
			try
			{
				// The setting is read as "HH:mm". With "14:30", access is allowed up to 14:30:00,
				// and any later time such as 14:30:05 redirects. A missing, colon-less or
				// non-numeric value throws, and the catch redirects as well.
				var onlyHour = Convert.ToInt32(branchOutwardTillTime.Split(':')[0]);
				var onlyMins = Convert.ToInt32(branchOutwardTillTime.Split(':')[1]);
				var dateTime = new DateTime(1, 1, 1, onlyHour, onlyMins, 0);
				if (DateTime.Now.TimeOfDay > dateTime.TimeOfDay)
				{
					Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
				}
			}
			catch (Exception)
			{
				Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
			}
		}

		protected void ButtonTxListClick(object sender, EventArgs e)
		{
			LoadItems();
		}

		private void LoadItems()
		{
			// Binds items of type ExchIn whose status is EdrInStatusForChecker, which defaults to
			// InvalidPendingProc.
			gridviewTxList.DataBindShortcut(_txrepo.InwardItemsByTypeStatusBranch(0, ItemType.ExchIn, EdrInStatusForChecker));
		}

		protected void PbClick(object sender, EventArgs e)
		{
			LoadItems();
		}
	}
}
