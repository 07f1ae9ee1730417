/*
 * Shows today's inward item counts and lists for one branch, or for all branches when the user is
 * an admin, who queries with branch id 0. On every request, including postbacks, it rebuilds one
 * link button per inward status, with its count, and refreshes the completed and not-completed
 * counts for returns. The dynamic buttons must exist again on each postback so that ASP.NET can
 * route their clicks to LinkButtonClicked. On the first request, the query-string values "type"
 * and "status" can preselect a list. After that, link clicks choose which items the grid shows.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public class ItemStatusBranch : SecuredPage
    {

        #region Constants

        /// <summary>
        /// Each inward button's ID is this prefix plus the numeric status, and LinkButtonClicked
        /// parses the number back out. For example, "linkButtonInward_5" becomes status 5.
        /// </summary>
        private const string LbInwardIdPrefix = "linkButtonInward_";
        private const string LbOutRetIdPrefix = "linkButtonOutRet_";

        #endregion

        protected HtmlGenericControl fsSummary;
        protected Label LabelBank;
        protected Panel panelInwardLinks;
        protected HtmlGenericControl Fieldset2;
        protected Label Label2;
        protected LinkButton LinkCompleted;
        protected LinkButton LinkNotCompleted;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label LabelItems;
        protected GridView gridviewItems;

        private readonly InwardTransRepo batchRepo = new InwardTransRepo();
        private readonly BranchRepo branchRepo;

        protected ItemStatusBranch()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            // This runs before the postback events fire, so the dynamic buttons are recreated in
            // time for their Click handlers to run.
            GenerateLinksInward(IsAdmin() ? 0 : BranchId);

            GenerateLinksOutRet(IsAdmin() ? 0 : BranchId);

            if (!IsPostBack)
            {
                ShowMessage(false, "");
                var type = Request.QueryString["type"];

                // Without a type in the query string, the page shows only the summary links.
                if (string.IsNullOrWhiteSpace(type))
                    return;

                int iType = 0;
                if (int.TryParse(type, out iType))
                {
                    // For returns, "status" acts only as a flag. When it is absent, completed
                    // returns load. Any value at all loads the not-completed ones.
                    if (iType == (int)ItemType.InwardReturn)
                    {
                        string status = Request.QueryString["status"];
                        if (string.IsNullOrWhiteSpace(status))
                            LoadReturnItems(true);
                        else
                            LoadReturnItems(false);

                        return;
                    }
                    else
                    {
                        // For other types, a missing status means Completed. Otherwise the value
                        // is read as a number, and a non-numeric value throws in Convert.ToInt32.
                        var status = Request.QueryString["status"];
                        if (string.IsNullOrWhiteSpace(status))
                            GetItems((ItemType)iType, InItemStatus.Completed);
                        else
                            GetItems((ItemType)iType, (InItemStatus)Convert.ToInt32(status));
                    }
                }
            }
        }

        protected void GenerateLinksOutRet(long branchId)
        {
            var summary = batchRepo.GetEdrBatchInReturnByDate(DateTime.Now.Date, branchId);

            int type = (int)ItemType.InwardReturn;
            int status = (int)InItemStatus.Completed;

            // Only rows with the inward-return type and the Completed status count as completed,
            // and every other row counts as not completed. For example, 10 rows with 7 matching
            // give "Completed (7)" and "Not Completed (3)".
            var completedCount = summary.Count(a => a.ItemType == type && a.Status == status);
            var notCompletedCount = summary.Count() - completedCount;

            LinkCompleted.Text = "Completed (" + completedCount + ")";
            LinkNotCompleted.Text = "Not Completed (" + notCompletedCount + ")";
        }


        protected void GenerateLinksInward(long branchId)
        {
            var summary = batchRepo.GetInwardItemStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);
            var messageCount = batchRepo.GetInwardMessageCount(DateTime.Now, DateTime.MaxValue, branchId);

            foreach (var statusCount in summary)
            {
                // The button text uses the enum name, so status Completed with a count of 4 shows
                // "Completed (4)". A number with no matching enum member prints as the number
                // itself.
                var stat = (InItemStatus)statusCount.status;
                var linkButton = new LinkButton
                {
                    Text = "" + stat + " (" + statusCount.count + ")",
                    CssClass = "linkButton",
                    ID = LbInwardIdPrefix + (int)stat,
                    ClientIDMode = ClientIDMode.Static
                };
                linkButton.Click += LinkButtonClicked;
                panelInwardLinks.Controls.Add(linkButton);
            }

            // The message count is added after all the status links, as plain text rather than as
            // a link.
            panelInwardLinks.Controls.Add(new Label { Text = string.Format("Message:{0}", messageCount) });
        }


        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            LinkButton lb = sender as LinkButton;
            if (lb == null)
            {
                ShowMessage(true, "Button Null");
                return;
            }

            // Inward status buttons always load InwardTransaction items, using the status parsed
            // from the button ID.
            if (lb.ID.StartsWith(LbInwardIdPrefix))
            {
                var no = Convert.ToInt32(lb.ID.Replace(LbInwardIdPrefix, ""));
                var status = (InItemStatus)no;
                LoadItems(ItemType.InwardTransaction, status);
            }
            else if (lb.ID == LinkCompleted.ID)
            {
                LoadReturnItems(true);
            }
            else if (lb.ID == LinkNotCompleted.ID)
            {
                LoadReturnItems(false);
            }
        }

        protected void LoadReturnItems(bool completed, bool reset = false)
        {
            int status = (int)InItemStatus.Completed;
            long branchId = IsAdmin() ? 0 : BranchId;

            // Passing reset as true returns the grid to its first page before binding, so a
            // shorter list does not open on a page that no longer exists.
            if (reset) gridviewItems.PageIndex = 0;
            var queryable = batchRepo.GetEdrBatchInReturnByDate(DateTime.Now, branchId);

            LabelItems.Text = "Reverse Items";

            if (completed)
            {
                gridviewItems.DataBindShortcut(queryable.Where(a => a.Status == status));
                return;
            }

            // Rows that are not completed are sorted by status, which groups each pending state
            // together.
            gridviewItems.DataBindShortcut(queryable.Where(a => a.Status != status).OrderBy(a => a.Status));
        }

        protected void GetItems(ItemType itemType, InItemStatus status, bool reset = false)
        {
            long branchId = IsAdmin() ? 0 : BranchId;

            if (reset) gridviewItems.PageIndex = 0;
            var queryable = batchRepo.InwardItemsByDateTypeStatusBranch(
                DateTime.Now, branchId, itemType, status);

            // The grid heading is the enum name of the item type being listed.
            LabelItems.Text = itemType.ToString();
            gridviewItems.DataBindShortcut(queryable);
        }

        private void LoadItems(ItemType itemType, InItemStatus status)
        {
            // Loading from a status link keeps the grid's current page index.
            GetItems(itemType, status, false);
        }
    }
}
