/*
 * Shows a branch's outward payment items as counts per status, and lets the user open the list
 * behind any count. On the first request, Page_Load captions every status link through
 * LoadSummary. When the query string carries a type, it also binds a starting list through
 * GetItems. After that, a click on a status link runs LinkButtonClicked, which maps the link to a
 * status and reloads the grid from page one. Every query goes through the one OutwardTransRepo,
 * with a branch id of 0 for admins and the user's own BranchId otherwise.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public class ItemStatusBranch : SecuredPage
    {
        private readonly BranchRepo branchRepo;
        protected HtmlGenericControl fsSummary;
        protected Label LabelBank;
        protected LinkButton linkForChecker;
        protected LinkButton linkRemake;
        protected HtmlGenericControl Fieldset1;
        protected Label Label1;
        protected LinkButton linkReadySend;
        protected LinkButton linkSent;
        protected LinkButton linkSentFailed;
        protected LinkButton linkSentAck;
        protected LinkButton linkSentNak;
        protected LinkButton linkFutureDated;
        protected LinkButton linkPending;
        protected LinkButton linkProcessing;
        protected LinkButton linkCancelled;
        protected LinkButton linkRejected;
        protected LinkButton linkCompleted;
        protected HyperLink linkSendOutward;
        protected HtmlGenericControl Fieldset2;
        protected Label Label2;
        protected LinkButton linkReturn;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label LabelItems;
        protected GridView gridviewItems;
        /// <summary>
        /// Single repository used by every query on the page. Field initializers run before the
        /// constructor body, so it already exists when the constructor reads its DB.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly string PathOutward = Settings.OutwardPath;

        protected ItemStatusBranch()
        {
            // Built on the same DB object as outRepo, so both repositories share one data
            // connection.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(outRepo.DB);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // set default settings
                ShowMessage(PanelError, labelError, false, "");

                // Admins are passed 0 instead of their BranchId. LinkButtonClicked repeats the
                // same choice, so the two places must change together.
                long branchId = IsAdmin() ? 0L : BranchId;

                PageStart(branchId);

                // The send page is chosen by inserting the own bank code between SendItem and
                // .aspx.
                linkSendOutward.NavigateUrl = string.Format("/Outward/SendItem{0}.aspx", Settings.GetOwnBankCode());

                var typeStr = Request.QueryString["type"];

                if (string.IsNullOrWhiteSpace(typeStr)) return; // normal for first visit

                int typeNum = -1;
                // A non-numeric type is ignored, leaving only the summary. A numeric type that
                // matches neither Outward nor ExchRtnIn has the same result.
                if (Int32.TryParse(typeStr, out typeNum))
                {
                    if (typeNum == ItemTypes.Outward)
                    {
                        // Unlike type, status goes through Convert.ToInt32, so a non-numeric value
                        // throws instead of being ignored. Any integer is cast to OutItemStatus,
                        // even one that names no member.
                        var statusStr = Request.QueryString["status"];

                        // if nothing passed in
                        if (string.IsNullOrWhiteSpace(statusStr))
                            GetItems(OutItemStatus.Completed, ItemType.Item, branchId);
                        else
                            GetItems((OutItemStatus)(Convert.ToInt32(statusStr)), ItemType.Item, branchId);
                    }
                    else if (typeNum == ItemTypes.ExchRtnIn)
                    {
                        // The Return branch of GetItems never reads the status argument passed
                        // here.
                        GetItems(OutItemStatus.Completed, ItemType.Return, branchId);
                    }
                }
            }
        }

        private void PageStart(long branchId)
        {
            LoadSummary(branchId);        
        }        

        /// <summary>
        /// Captions each status link as "name (count)" from one summary query, then captions the
        /// reversal link from a separate count.
        /// </summary>
        private void LoadSummary(long branchId)
        {
            var items = this.outRepo.GetOutwardStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);

            foreach (var item in items)
            {
                LinkButton link = null;
                // Four statuses display a name that differs from the enum name: Completed shows as
                // Settled, FutureDated as Inactive, Pending as Queued and Processing as In
                // Process.
                OutItemStatus status = (OutItemStatus)item.status;
                String statusName = "";
                switch (status)
                {
                    case OutItemStatus.Cancelled:
                        link = this.linkCancelled;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.Completed:
                        link = this.linkCompleted;
                        statusName = "Settled";
                        break;
                    case OutItemStatus.FutureDated:
                        link = this.linkFutureDated;
                        statusName = "Inactive";
                        break;
                    case OutItemStatus.Pending:
                        link = this.linkPending;
                        statusName = "Queued";
                        break;
                    case OutItemStatus.Processing:
                        link = this.linkProcessing;
                        statusName = "In Process";
                        break;
                    case OutItemStatus.ForChecker:
                        link = this.linkForChecker;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.Rejected:
                        link = this.linkRejected;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.Remake:
                        link = this.linkRemake;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.SentFailed:
                        link = this.linkSentFailed;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.SentAck:
                        link = this.linkSentAck;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.SentNak:
                        link = this.linkSentNak;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.Sent:
                        link = this.linkSent;
                        statusName = status.ToString();
                        break;
                    case OutItemStatus.ReadySend:
                        link = this.linkReadySend;
                        statusName = status.ToString();
                        break;
                }

                // A status with no case above leaves link null and is skipped. A link whose status
                // has no summary row keeps the text set in markup. For example, a Pending row with
                // count 4 sets linkPending to "Queued (4)".
                if (link != null)
                    link.Text = statusName + " (" + item.count + ")";
            }

            {
                var reversals = this.outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId);
                // Count() enumerates the whole return view only to count it. GetItems fetches the
                // same view again when the list is opened.
                this.linkReturn.Text = "Reverse Received (" + reversals.Count() + ")";
            }
        }

        /// <summary>
        /// Binds gridviewItems either to outward items of one status or to the reversal view, and
        /// sets which of the last three grid columns are visible. The grid must have at least three
        /// columns, because it indexes down to Columns.Count - 3.
        /// </summary>
        protected void GetItems(OutItemStatus status, ItemType itemType, long branchId, bool reset = false)
        {
            if (reset == true)
            {
                // A new list starts on page one. Without this, it would open at the page index
                // left by the previous list and could appear empty.
                this.gridviewItems.PageIndex = 0;
            }

            if (itemType == ItemType.Item)
            {
                var items = this.outRepo.GetOutwardBatchItemsByStatusAndDate(ItemType.Item, (int)status, DateTime.Now, DateTime.MaxValue, branchId);

                // The heading uses the raw enum name, so a Completed list is headed Completed even
                // though its link reads Settled.
                this.LabelItems.Text = status.ToString();

                // Toggles the second- and third-to-last columns. With 10 columns, ctr 2 and 3 hit
                // indices 8 and 7. These columns show only for Rejected, SentFailed and SentNak
                // items.
                for (int ctr = 2; ctr <= 3; ctr++)
                {
                    if (status == OutItemStatus.Rejected ||
                        status == OutItemStatus.SentFailed ||
                        status == OutItemStatus.SentNak)
                        this.gridviewItems.Columns[this.gridviewItems.Columns.Count - ctr].Visible = true;
                    else
                        this.gridviewItems.Columns[this.gridviewItems.Columns.Count - ctr].Visible = false;
                }

                // The last column is hidden for every outward list; only the Return branch shows
                // it.
                this.gridviewItems.Columns[this.gridviewItems.Columns.Count - 1].Visible = false;
                this.gridviewItems.DataBindShortcut(items);
            }
            else if (itemType == ItemType.Return)
            {
                var items = this.outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId);
                this.LabelItems.Text = "Reverse Received";

                // Return lists show all three trailing columns, from Count - 1 down to Count - 3.
                for (int ctr = 1; ctr <= 3; ctr++)
                {
                    this.gridviewItems.Columns[this.gridviewItems.Columns.Count - ctr].Visible = true;
                }

                this.gridviewItems.DataBindShortcut(items);
            }
        }

        /// <summary>
        /// Link clicks go through here so the grid always resets to page one. The initial load from
        /// the query string calls GetItems directly without a reset.
        /// </summary>
        private void LoadItems(OutItemStatus status, ItemType itemType, long branchId)
        {
            GetItems(status, itemType, branchId, true);
        }

        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            // Handles every status link and linkReturn. A sender that is not a LinkButton does
            // nothing.
            var link = sender as LinkButton;

            OutItemStatus status = 0;
            if (link != null)
            {
                // get status
                if (link.ID == this.linkCancelled.ID) { status = OutItemStatus.Cancelled; }
                else if (link.ID == this.linkCompleted.ID) { status = OutItemStatus.Completed; }
                else if (link.ID == this.linkFutureDated.ID) { status = OutItemStatus.FutureDated; }
                else if (link.ID == this.linkPending.ID) { status = OutItemStatus.Pending; }
                else if (link.ID == this.linkProcessing.ID) { status = OutItemStatus.Processing; }
                else if (link.ID == this.linkForChecker.ID) { status = OutItemStatus.ForChecker; }
                else if (link.ID == this.linkRejected.ID) { status = OutItemStatus.Rejected; }
                else if (link.ID == this.linkRemake.ID) { status = OutItemStatus.Remake; }
                else if (link.ID == this.linkSentFailed.ID) { status = OutItemStatus.SentFailed; }
                else if (link.ID == this.linkSentAck.ID) { status = OutItemStatus.SentAck; }
                else if (link.ID == this.linkSentNak.ID) { status = OutItemStatus.SentNak; }
                else if (link.ID == this.linkSent.ID) { status = OutItemStatus.Sent; }
                else if (link.ID == this.linkReadySend.ID) { status = OutItemStatus.ReadySend; }

                // The reversal link matches none of the status checks, so status stays at 0. A
                // reversal list then takes the Return branch, which ignores the status and has its
                // own heading.
                var itemType = link.ID == this.linkReturn.ID ? ItemType.Return : ItemType.Item;

                // Uses the same branch scoping as Page_Load: 0 for admins, the user's BranchId
                // otherwise.
                LoadItems(status, itemType, IsAdmin() ? 0 : BranchId);
            }
        }
    }
}
