/*
 * Shows today's ILF activity for the signed-in user's branch, or for branch id 0 when the user is
 * an admin. It counts inward ILF debits and outward ILF returns, splits the returns into completed
 * and not completed, and lists one of those groups in a single grid. On the first request,
 * Page_Load fills the summary links, points the send link at the bank's own SendItem page, and may
 * open a list at once from the "type" and "status" query values. Later clicks on the summary links
 * go through LinkButtonClicked, which rebinds the grid through LoadIlfReturn or GetItems.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public class IlfStatus : SecuredPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this repository and its DB
        /// already exist when outRepo is built from it.
        /// </summary>
        private readonly InwardTransRepo batchRepo = new InwardTransRepo();
        private readonly OutwardTransRepo outRepo;
        protected HtmlGenericControl fsSummary;
        protected Label LabelBank;
        protected LinkButton linkIlfIn;
        protected HtmlGenericControl Fieldset1;
        protected Label Label1;
        protected LinkButton LinkCompleted;
        protected LinkButton LinkNotCompleted;
        protected HtmlGenericControl Fieldset2;
        protected Label Label2;
        protected HyperLink linkSendOutward;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label LabelItems;
        protected GridView gridviewItems;

        protected IlfStatus()
        {
            // The outward repository is created on batchRepo's DB, so both repositories query
            // through the same DB object.
            outRepo = RepositoryBase.GetNew<OutwardTransRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The summary, the link URL and any query-string list are set only on the first
            // request; postbacks are handled by LinkButtonClicked.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                PageStart(IsAdmin() ? 0 : BranchId);
                // The bank code is spliced into the page name, giving one SendItem page per own
                // bank code.
                linkSendOutward.NavigateUrl = string.Format("/Outward/SendItem{0}.aspx", Settings.GetOwnBankCode());

                var type = Request.QueryString["type"];
                // Without a type the page shows only the summary counts.
                if (string.IsNullOrWhiteSpace(type)) return;

                int intType;
                // A non-numeric type shows nothing more and no error; a numeric one other than 2
                // or ItemType.ILF shows "Invalid Type".
                if (int.TryParse(type, out intType))
                {
                    if (intType == 2)//ILF Return
                    {
                        //parse status
                        var status = Request.QueryString["status"];
                        // A missing status lists completed returns and Constants.NotCompleted
                        // lists the rest; any other status value leaves the grid unbound.
                        if (string.IsNullOrWhiteSpace(status))
                        {
                            LoadIlfReturn(LinkCompleted);
                        }
                        else if (status == Constants.NotCompleted)
                            LoadIlfReturn(LinkNotCompleted);
                    }else if (intType == (int) ItemType.ILF)
                    {
                        LoadItems(ItemType.ILF);
                    }
                    else
                        ShowMessage(true, "Invalid Type");
                }
            }
        }
        private void PageStart(long branchId)
        {
            LoadSummary(branchId);
        }

        private void LoadSummary(long branchId)
        {
            

            // Counts inward ILF items from now up to DateTime.MaxValue for the branch; 3 items
            // gives "ILF Debit (3)".
            var ilfItems = batchRepo.GetInwardBatchItemsByTypeAndDate(DateTime.Now, DateTime.MaxValue, (int)ItemType.ILF,
                branchId);

            linkIlfIn.Text = string.Format("ILF Debit ({0})", ilfItems.Count());


            // Outward returns are taken from the start of today, using DateTime.Now.Date rather
            // than the current time.
            var ilfReturns = outRepo.GetOutwardBatchItemsByTypeAndDate((int) DalOperationType.ILF, DateTime.Now.Date,
                DateTime.MaxValue, branchId);
            // Only OutItemStatus.Completed counts as completed, here and in LoadIlfReturn; both places must agree.
            var completedCount = ilfReturns.Count(a => a.Status == (int)OutItemStatus.Completed);
            // Example: statuses Completed, Completed and one other give "Completed (2)" and "Not
            // Completed (1)".
            var notCompletedCount = ilfReturns.Count(a => a.Status != (int)OutItemStatus.Completed);// all other status
            LinkCompleted.Text = string.Format("Completed ({0})", completedCount);
            LinkNotCompleted.Text = string.Format("Not Completed ({0})", notCompletedCount);
            
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Wired to the summary LinkButtons; a sender that is not a LinkButton does nothing.
        /// </summary>
        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            var button = sender as LinkButton;
            if (button != null)
            {
                // Buttons are matched by ID, so the two return links go to LoadIlfReturn and every
                // other LinkButton, such as the ILF debit link, lists inward ILF items.
                if (button.ID == LinkNotCompleted.ID || button.ID == LinkCompleted.ID)
                {
                    LoadIlfReturn(button);
                    return;
                }

                LoadItems(ItemType.ILF);
                
            }
        }
        /// <summary>
        /// Re-queries today's outward ILF returns and keeps the group that matches the link passed
        /// in; reset first moves the grid back to page 0.
        /// </summary>
        protected void LoadIlfReturn(LinkButton lb, bool reset = false)
        {
            if (reset)
                gridviewItems.PageIndex = 0;

            var ilfReturns = outRepo.GetOutwardBatchItemsByTypeAndDate((int)DalOperationType.ILF, DateTime.Now.Date,
                DateTime.MaxValue, IsAdmin() ? 0L : BranchId);

            // A button that is neither return link binds nothing but still sets the heading.
            if (lb.ID == LinkCompleted.ID)
                gridviewItems.DataBindShortcut(ilfReturns.Where(a => a.Status == (int)OutItemStatus.Completed));
            else if (lb.ID == LinkNotCompleted.ID)
                gridviewItems.DataBindShortcut(ilfReturns.Where(a => a.Status != (int)OutItemStatus.Completed));

            LabelItems.Text = "ILF Return";
        }
        /// <summary>
        /// Lists inward items of the given type for the user's branch, or branch 0 for admins, and
        /// titles the grid with the enum name.
        /// </summary>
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
        /// <summary>
        /// Calls GetItems without reset, so the grid keeps its current page index.
        /// </summary>
        private void LoadItems(ItemType itemType)
        {
            GetItems(itemType);
        }
    }
}
