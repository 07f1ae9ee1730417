using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    /// <summary>
    /// The checker's page for the outward items that have no core-banking transfer to authorise: every item of a
    /// bank without the T24 bridge, and bank 170's bank-to-bank items (CheckItem170 takes the customer items with
    /// their T24 parking transfer). An approved item goes to the senders, one sent back to the makers.
    /// </summary>
    public class CheckItem : SecuredPage
    {
        readonly OutwardTransRepo batchRepo = new OutwardTransRepo();
        private readonly LogRepository logRepo;

        protected Panel PanelError;
        protected Label labelError;
        protected GridView gridviewItems;
        protected Button btnCheckAll;

        protected CheckItem()
        {
            logRepo = new LogRepository { DB = batchRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) return;

            ShowMessage(false, "");
            LoadItems();
        }

        protected void UpdateItem(object sender, EventArgs e)
        {
            var button = (LinkButton)sender;
            var id = Convert.ToInt64(((HiddenField)button.Parent.FindControl("hdEdrOutId")).Value);

            // The id is checked again at action time, as on CheckItem170.
            if (GetPendingIds(new List<long> { id }).Count == 0)
                ShowMessage(true, "Item ID - " + id + ": Item not found.");
            else if (button.ID == "LinkButtonRm")
                SetStatus(new List<long> { id }, OutItemStatus.Remake, "Sent to Remake: ID:{0},", "Item ID - " + id);
            else
                SetStatus(new List<long> { id }, OutItemStatus.Checked, "Checked: ID:{0},", "Item ID - " + id);

            LoadItems();
        }

        protected void CheckSelected(object sender, EventArgs e)
        {
            var selectedIds = new List<long>();
            foreach (GridViewRow gvrow in gridviewItems.Rows)
            {
                var chkrow = gvrow.Cells[0].FindControl("chkRow") as CheckBox;
                if (chkrow != null && chkrow.Checked)
                    selectedIds.Add(Convert.ToInt64(((HiddenField)gvrow.Cells[0].FindControl("hdEdrOutId")).Value));
            }
            selectedIds = GetPendingIds(selectedIds);
            if (selectedIds.Count == 0)
            {
                ShowMessage(true, "No item selected!");
                return;
            }

            SetStatus(selectedIds, OutItemStatus.Checked, "Checked: ID:{0},", "Item Count - " + selectedIds.Count);
            LoadItems();
        }

        /// <summary>
        /// Checked items get today's settlement date, as on CheckItem170, so the send pages of the day list them.
        /// Each change is written to the action log.
        /// </summary>
        private void SetStatus(List<long> ids, OutItemStatus status, string log, string messagePrefix)
        {
            foreach (var id in ids)
            {
                if (status == OutItemStatus.Checked)
                    batchRepo.UpdateEdrOutStatusWithSettDateById(id, status, DateTime.Now);
                else
                    batchRepo.UpdateEdrOutStatusById(id, status);
                if (batchRepo.IsError) break;

                try
                {
                    logRepo.AddLog(String.Format(log, id), ActionType.Modify, UserName);
                }
                catch (Exception)
                {
                }
            }

            ShowMessage(true, messagePrefix + ": " + (batchRepo.IsError ? " Failed:" + batchRepo.Message : batchRepo.Message));
        }

        /// <summary>
        /// The own bank's items waiting for the checker with no T24 parking transfer, each within the user's checker
        /// limit of its currency (a currency without a limit is never listed).
        /// </summary>
        private List<EdrBatchOut> GetItems()
        {
            return batchRepo.GetOutwardBatchItemsByStatusAndDate(0, (int)OutItemStatus.ForChecker, DateTime.Now, DateTime.MaxValue, 0)
                .Where(a => a.CbsTxIdParking == null || a.CbsTxIdParking == "")
                .ToList()
                .Where(a => a.Amount <= UserLimitValue(a.Currency).CheckerLimit)
                .ToList();
        }

        private List<long> GetPendingIds(List<long> ids)
        {
            var pending = GetItems().Select(a => a.EdrOutId).ToList();
            return ids.Where(pending.Contains).ToList();
        }

        private void LoadItems()
        {
            gridviewItems.DataBindShortcut(GetItems());
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
