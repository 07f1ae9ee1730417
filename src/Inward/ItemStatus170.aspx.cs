/*
 * Shows today's inward item counts as link captions and lists the matching items in one grid. The
 * list is limited to the user's branch unless the user is an admin. On first load the summary
 * links are filled, and if the query string names an item type, that list is shown at once. Later
 * clicks on the summary links go through one shared handler that picks which list to bind. Reverse
 * items are split into completed and not-completed lists by status, and a grid row button turns a
 * returned item into an outward one, then shows the repository's message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{

    public partial class ItemStatus170 : SecuredPage
    {
        #region repository

        private readonly InwardTransRepo inRepo = new InwardTransRepo();
        private readonly BranchRepo branchRepo; 

        #endregion repository

        protected ItemStatus170()
        {
            // The branch repository is built over inRepo's database context, so both work through
            // one context.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(inRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks return early so the summary captions and grid keep their view state
            // instead of being rebound before the click handlers run.
            if (IsPostBack) return;

            ShowMessage(false, "");

            // Admins pass 0 instead of their own branch id; every loader below repeats this same
            // choice.
            long branchId = IsAdmin() ? 0L : BranchId;
            PageStart(branchId);
            string queryTransactionType = Request.QueryString["type"];

            // A missing or non-numeric type leaves only the summary on screen.
            if (string.IsNullOrWhiteSpace(queryTransactionType)) return;
            int queryTxType;

            if (!Int32.TryParse(queryTransactionType, out queryTxType)) return;

            if (queryTxType == (int)ItemType.Reverse)
            {
                string status = Request.QueryString["status"];
                // A reverse-type request with any status parameter shows the not-completed list;
                // without one it shows the completed list.
                if (string.IsNullOrWhiteSpace(status))
                    LoadReturnItems(true);
                else
                    LoadReturnItems(false);

                return;
            }

            // Any other parsed number is cast to ItemType as it is and listed without a status
            // filter.
            GetItems((ItemType)queryTxType);
        }

        private void PageStart(long branchId)
        {
            LoadSummary(branchId);
        }

        private void LoadSummary(long branchId)
        {
            List<TypeCount> items = inRepo.GetInwardItemSummary(DateTime.Now, DateTime.MaxValue, branchId);
           
            LinkButton lb;
            foreach (TypeCount itemCount in items)
            {
                lb = null;
                ItemType itemType = (ItemType)itemCount.type;
                // Only CtsCredit and DD have summary links, so counts for other types are skipped,
                // and a link whose type has no row keeps its markup text.
                switch (itemType)
                {
                    case ItemType.CtsCredit:
                        lb = linkInward;
                        break;
                    case ItemType.DD:
                        lb = linkDd;
                        break;
                }
                if (lb != null)
                    lb.Text = itemType + " (" + itemCount.count + ")";
            }

            var dishonored = inRepo.InwardItemsByDateTypeStatusBranch(DateTime.Now, branchId, ItemType.CtsCredit, InItemStatus.Dishonored);
            int countDishonored = dishonored.Count();
            linkDishonored.Text = "Dishonored (" + countDishonored + ")";

            var totalReverse = inRepo.GetEdrBatchInReturnByDate(DateTime.Now.Date, branchId);
            int type = (int) ItemType.Reverse, status = (int) InItemStatus.Entered;
            // Completed counts only rows that are Reverse type with Entered status; every other
            // row in the day's return batch counts as not completed. For example, 10 rows with 4
            // such rows give Completed (4) and Not Completed (6).
            int countComplete = totalReverse.Count(a => a.ItemType == type && a.Status == status);
            int countNotComplete = totalReverse.Count() - countComplete;

            LinkCompleted.Text = "Completed (" + countComplete + ")";
            LinkNotCompleted.Text = "Not Completed (" + countNotComplete + ")";
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            // A sender that is not a LinkButton leaves the page unchanged.
            var linkButton = sender as LinkButton;

            // CtsCredit is the default, so only the DD link needs to change the type.
            ItemType itemType = ItemType.CtsCredit;

            if (linkButton != null)
            {
                if (linkButton.ID == linkDd.ID)
                    itemType = ItemType.DD;
                if (linkButton.ID == linkInward.ID || linkButton.ID == linkDishonored.ID)
                    itemType = ItemType.CtsCredit;

                // Dishonored is tested first because it shares the CtsCredit type with linkInward
                // but needs the status filter.
                if (linkButton.ID == linkDishonored.ID)
                    LoadItems(itemType, InItemStatus.Dishonored);
                else if (linkButton.ID == LinkCompleted.ID)
                    LoadReturnItems(true);
                else if (linkButton.ID == LinkNotCompleted.ID)
                    LoadReturnItems(false);
                else
                    LoadItems(itemType);
            }
        }

        protected void LoadReturnItems(bool completed, bool reset = false)
        {
            int status = (int) InItemStatus.Entered;
            long branchId = IsAdmin() ? 0L : BranchId;
    
            // Reset rewinds paging to the first page; every caller in this page passes false.
            if (reset) gridviewItems.PageIndex = 0;

            var returnIn = inRepo.GetEdrBatchInReturnByDate(DateTime.Now, branchId);
            LabelItems.Text = "Reverse Items";
            if (completed)
            {
                // The first column is shown only for not-completed rows, so whatever it holds is
                // offered only for items whose status is not Entered.
                gridviewItems.Columns[0].Visible = false;
                gridviewItems.DataBindShortcut(returnIn.Where(a => a.Status == status));
            }
            else
            {
                gridviewItems.Columns[0].Visible = true;
                // Not-completed rows are grouped by ascending status.
                gridviewItems.DataBindShortcut(returnIn.Where(a => a.Status != status).OrderBy(a => a.Status));
            }
        }

        protected void GetItems(ItemType itemType, bool reset = false)
        {
            long branchId = IsAdmin() ? 0L : BranchId;
      
            if (reset) gridviewItems.PageIndex = 0;

            var incomings = inRepo.GetInwardBatchItemsByTypeAndDate(DateTime.Now,DateTime.MaxValue,(int)itemType, branchId);
            LabelItems.Text = itemType.ToString();
            // Plain item lists hide the first column.
            gridviewItems.Columns[0].Visible = false;
            gridviewItems.DataBindShortcut(incomings);
        }

        private void LoadItems(ItemType itemType)
        {
            // Fixes reset to false so the grid keeps its current page.
            GetItems(itemType,false);
        }

        protected void GetItems(ItemType itemType, InItemStatus status, bool reset = false)
        {
            long branchId = IsAdmin() ? 0L : BranchId;
          
            if (reset) gridviewItems.PageIndex = 0;

            var incomings = inRepo.InwardItemsByDateTypeStatusBranch(DateTime.Now, branchId, itemType, status);
            LabelItems.Text = itemType.ToString();
            gridviewItems.DataBindShortcut(incomings);
        }

        private void LoadItems(ItemType itemType, InItemStatus status)
        {
            // Same wrapper as above, for the status-filtered overload.
            GetItems(itemType,status,false);
        }

        protected void ButtonCreateOutwardClick(object sender,EventArgs e) {
            var button = (LinkButton)sender;
            // The item id comes from the hidden field next to the clicked button, so it matches
            // the row where the click happened.
            var hiddenField= (HiddenField) button.Parent.FindControl("hdEdrInId");
            // The own bank code is passed along, and the repository's Message is shown afterwards
            // whatever the outcome.
            inRepo.CreateOutwardFromReturn(Convert.ToInt64(hiddenField.Value),Settings.GetOwnBankCode());
            ShowMessage(true,inRepo.Message);
        }
    }



}
