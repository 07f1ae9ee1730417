/*
 * Shows today's inward item status for the user's branch, or for branch id 0 when the user is an
 * admin, and lists the chosen group in one grid. LoadSummary writes counts into the link texts:
 * per item type, the message count, dishonour-pending items, and return items split by
 * InItemStatus.EoDCompleted. Page_Load does this once on the first request and can open a list
 * from the "type" and "status" query values. Later clicks go through LinkButtonClicked, which
 * chooses GetItems for plain types, the status-filtered GetItems for dishonoured items, or
 * LoadReturnItems for returns. GenerateInExcel builds a spreadsheet of BDT inward items and
 * streams it as a download.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public class ItemStatus055 : SecuredPage
    {
        private readonly InwardTransRepo batchRepo = new InwardTransRepo();
        private readonly BranchRepo branchRepo;
        protected HtmlGenericControl fsSummary;
        protected Label LabelBank;
        protected LinkButton linkInward;
        protected LinkButton linkDd;
        protected LinkButton linkDishonored;
        protected HtmlGenericControl Fieldset2;
        protected Label Label2;
        protected LinkButton LinkCompleted;
        protected LinkButton LinkNotCompleted;
        protected HtmlGenericControl Fieldset3;
        protected Label Label3;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label LabelItems;
        protected GridView gridviewItems;

        protected ItemStatus055()
        {
            // BranchRepo shares batchRepo's DB; the field initializer has already run, so
            // batchRepo exists here.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                PageStart(IsAdmin() ? 0 : BranchId);

                var type = Request.QueryString["type"];
                if (string.IsNullOrWhiteSpace(type)) return;

                int intType;
                if (int.TryParse(type, out intType))
                {
                    if (intType == (int) ItemType.Return)
                    {
                        //parse status
                        var status = Request.QueryString["status"];
                        // For returns, a missing status lists completed ones, and any non-empty
                        // status, whatever its value, lists those not completed.
                        if (string.IsNullOrWhiteSpace(status))
                        {
                            LoadReturnItems(true);

                        }
                        else
                            LoadReturnItems(false);
                    }
                    else
                        GetItems((ItemType) intType);
                }
            }
        }
        private void PageStart(long branchId)
        {
            LoadSummary(branchId);
        }
        private void LoadSummary(long branchId)
        {
            

            // Each entry carries a type and a count for items from now up to DateTime.MaxValue.
            var typeCounts = batchRepo.GetInwardItemSummary(DateTime.Now, DateTime.MaxValue, branchId);


            var messageCount = batchRepo.GetInwardMessageCount(DateTime.Now, DateTime.MaxValue, branchId);

            foreach (var typeCount in typeCounts)
            {
                LinkButton lb = null;
                var itemType = (ItemType)typeCount.type;
                // Only Inward and Dd have links, so counts for other types are ignored; a type
                // with no entry keeps its markup text.
                switch (itemType)
                {
                    case ItemType.Inward:
                        lb = linkInward;
                        break;
                    case ItemType.Dd:
                        lb = linkDd;
                        break;
                }
                if (lb != null)
                {
                    lb.Text = string.Format("{0} ({1})", itemType, typeCount.count);
                }
            }
            // Appends to whatever the Inward link already holds: "Inward (5)" with 3 messages
            // becomes "Inward (5) [ Message:3 ]". Running this a second time in one request would
            // append the text again.
            linkInward.Text += string.Format(" [ Message:{0} ]", messageCount);

            // Counts only inward items whose status is DishonorPending.
            var dishonorPendingCount = batchRepo.InwardItemsByDateTypeStatusBranch(DateTime.Now, branchId, ItemType.Inward,
                InItemStatus.DishonorPending).Count();

            linkDishonored.Text = string.Format("Dishonored ({0})", dishonorPendingCount);

            var returns = batchRepo.GetEdrBatchInReturnByDate(DateTime.Now.Date, branchId);
            const int type = (int) ItemType.Return;
            const int status = (int) InItemStatus.EoDCompleted;
            // Completed means type Return together with status EoDCompleted.
            var countCompleted = returns.Count(a => a.ItemType == type && a.Status == status);
            // Every other returned row, of whatever type, counts as not completed: 10 rows with 4
            // completed give "Completed (4)" and "Not Completed (6)".
            var countNotCompleted = returns.Count() - countCompleted;
            LinkCompleted.Text = string.Format("Completed ({0})", countCompleted);
            LinkNotCompleted.Text = string.Format("Not Completed ({0})", countNotCompleted);
            
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// The type starts as Inward, so any LinkButton that matches nothing below lists inward
        /// items.
        /// </summary>
        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            var button = sender as LinkButton;
            var type = ItemType.Inward;
            if (button != null)
            {
                if (button.ID == linkDd.ID)
                    type = ItemType.Dd;
                // Dishonoured items are inward items, so the type is set back to Inward before the
                // status-filtered load.
                if (button.ID == linkInward.ID || button.ID == linkDishonored.ID)
                    type = ItemType.Inward;

                if (button.ID == linkDishonored.ID)
                {
                    LoadItems(type, InItemStatus.DishonorPending);
                    return;
                }

                if (button.ID == LinkCompleted.ID)
                {
                    LoadReturnItems(true);
                    return;
                }
                if (button.ID == LinkNotCompleted.ID)
                {
                    LoadReturnItems(false);
                    return;
                }
                LoadItems(type);

            }
        }
        /// <summary>
        /// Takes inward items from every branch by passing branch 0.
        /// </summary>
        private void GenerateInExcel()
        {
            var inward = batchRepo.GetInwardBatchItemsByTypeAndDate(DateTime.Now, DateTime.MaxValue,
                (int)ItemType.Inward, 0);
            const int txType = 0;
            // Keeps items with LocalInstrument 0 and currency "BDT"; if there are none, it returns
            // before anything is written to the response.
            var bdtInward =
                inward.Where(a => a.LocalInstrument == txType && a.Currency == "BDT");
            if (bdtInward.Count() < 1) return;
            // ToList materialises the query before each item's amount and receiver account are
            // projected into a row, with the amount turned into text by ToString.
            var cbsCollection = bdtInward.ToList().Select(item => new { item.Amount, item.ReceiverAccount }).Select(data => new Core.DAL.Entities.CbsEntityQuaneTec
            {
                Acc = data.ReceiverAccount,
                Type = "02",
                Amount = data.Amount.ToString()
            }).ToList();

            var fileBytes = WebUtilities.GenerateExcelQuaneTec(cbsCollection);


            Response.ContentType = "application/vnd.ms-excel";

            //Add header
            Response.AddHeader("Content-Disposition", "attachment;filename=cbs.xls");
            // Response.End stops the rest of the page lifecycle, so only the spreadsheet bytes
            // reach the browser.
            Response.OutputStream.Write(fileBytes, 0, fileBytes.Length);
            Response.End();
        }
        /// <summary>
        /// Completed returns are those with status EoDCompleted. The rest are sorted by Status, so
        /// rows that share a status appear together.
        /// </summary>
        protected void LoadReturnItems(bool completed, bool reset = false)
        {
            const int completedStatus = (int)InItemStatus.EoDCompleted;
            
            var branchId = IsAdmin() ? 0L : BranchId;
            if (reset)
                gridviewItems.PageIndex = 0;

            var returns = batchRepo.GetEdrBatchInReturnByDate(DateTime.Now, branchId);
            LabelItems.Text = "Reverse Items";
            if (completed)
            {
                gridviewItems.DataBindShortcut(returns.Where(a=>a.Status == completedStatus));
            }
            else//non-complete
            {
                gridviewItems.DataBindShortcut(returns.Where(a=> a.Status != completedStatus).OrderBy(a=>a.Status));
            }
        }

        protected void GetItems(ItemType itemType, bool reset = false)
        {
            var branchId = IsAdmin() ? 0L : BranchId;
            if (reset)
                gridviewItems.PageIndex = 0;

            var items = batchRepo.GetInwardBatchItemsByTypeAndDate(DateTime.Now, DateTime.MaxValue, (int)itemType,
                branchId);
            LabelItems.Text = itemType.ToString();
            gridviewItems.DataBindShortcut(items);
        }
        private void LoadItems(ItemType itemType)
        {
            GetItems(itemType);
        }

        /// <summary>
        /// Works like the other GetItems but also filters by InItemStatus through
        /// InwardItemsByDateTypeStatusBranch.
        /// </summary>
        protected void GetItems(ItemType itemType, InItemStatus status, bool reset = false)
        {
            var branchId = IsAdmin() ? 0L : BranchId;
            if (reset)
                gridviewItems.PageIndex = 0;

            var items = batchRepo.InwardItemsByDateTypeStatusBranch(DateTime.Now, branchId, itemType, status);

            LabelItems.Text = itemType.ToString();
            gridviewItems.DataBindShortcut(items);
        }
        /// <summary>
        /// Used by the dishonoured link with InItemStatus.DishonorPending.
        /// </summary>
        private void LoadItems(ItemType itemType, InItemStatus status)
        {
            GetItems(itemType, status);
        }
    }
}
