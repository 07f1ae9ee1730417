/*
 * Shows outward transfer status counts from the current time onward, lists the items for one
 * chosen status in a grid, and writes request XML files for the rows a user checks. On the first
 * request, Page_Load fills the summary link texts through LoadSummary and may load the grid from
 * the "type" and "status" query values. Later clicks on a summary link go through
 * LinkButtonClicked to LoadItems and GetItems. The action buttons go to SendSelected, which calls
 * GetTxReq, CancelReq or ChPriorityReq for each checked row and collects one result message.
 * Admins query with branch id 0, and all other users query with their own BranchId.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;
using System.IO;

namespace RtgsWeb.Outward
{
    public partial class ItemStatus055 : SecuredPage
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Panel panelTask;
        protected global::System.Web.UI.WebControls.HyperLink linkSendOutward;
        protected global::System.Web.UI.WebControls.LinkButton linkCancelled;
        protected global::System.Web.UI.WebControls.LinkButton linkCompleted;
        protected global::System.Web.UI.WebControls.LinkButton linkFutureDated;
        protected global::System.Web.UI.WebControls.LinkButton linkPending;
        protected global::System.Web.UI.WebControls.LinkButton linkProcessing;
        protected global::System.Web.UI.WebControls.LinkButton linkForChecker;
        protected global::System.Web.UI.WebControls.LinkButton linkRejected;
        protected global::System.Web.UI.WebControls.LinkButton linkRemake;
        protected global::System.Web.UI.WebControls.LinkButton linkSentFailed;
        protected global::System.Web.UI.WebControls.LinkButton linkSentAck;
        protected global::System.Web.UI.WebControls.LinkButton linkSentNak;
        protected global::System.Web.UI.WebControls.LinkButton linkSent;
        protected global::System.Web.UI.WebControls.LinkButton linkReadySend;
        protected global::System.Web.UI.WebControls.LinkButton linkReturn;
        protected global::System.Web.UI.WebControls.Label LabelItems;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
        protected global::System.Web.UI.WebControls.Button btnGetStatus;
        protected global::System.Web.UI.WebControls.Button btnCancelAll;
        protected global::System.Web.UI.WebControls.Button btnChangePriority;
        protected global::System.Web.UI.WebControls.DropDownList ddPriority;
        /// <summary>
        /// Created once per page instance. The constructor builds branchRepo on this repository's
        /// DB, so the two share one DB object.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();

        private readonly BranchRepo branchRepo;
        /// <summary>
        /// Folder where every generated request file is written, read from Settings when the page
        /// is constructed.
        /// </summary>
        private readonly string PathOutward = Settings.OutwardPath;

        protected ItemStatus055()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(outRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first GET builds the summary and the grid. Postbacks rely on view state and
            // on the event handlers below.
            if (!IsPostBack)
            {
                ShowMessage(PanelError, labelError, false, "");

                panelTask.Visible = IsAdmin();
                // The same branch value is used for the summary and the grid: 0 for admins,
                // BranchId for everyone else.
                var branchId = IsAdmin() ? 0 : BranchId;
                PageStart(branchId);

                // The target page name carries the own bank code, so a code of "XYZ" gives
                // "/Outward/SendItemXYZ.aspx".
                linkSendOutward.NavigateUrl = string.Format("/Outward/SendItem{0}.aspx",Settings.GetOwnBankCode());
                var queryType = Request.QueryString["type"];
                // Without a "type" value, only the summary counts are shown and the grid stays
                // unbound.
                if (string.IsNullOrWhiteSpace(queryType)) return;
                var type = -1;
                // A non-numeric type is ignored. A numeric type other than the two checked below
                // also loads nothing.
                if (int.TryParse(queryType, out type))
                {
                    if (type == ItemTypes.Outward)
                    {
                        var status = Request.QueryString["status"];
                        if (string.IsNullOrWhiteSpace(status))
                        {
                            GetItems(OutItemStatus.Settled, ItemType.Transfer, branchId);
                        }
                        else
                        {
                            // Convert.ToInt32 throws on non-numeric text. Any integer is cast to
                            // OutItemStatus without a range check.
                            GetItems((OutItemStatus)Convert.ToInt32(status), ItemType.Transfer, branchId);
                        }
                    }
                    else if (type == ItemTypes.ExchRtnIn) // return request
                    {
                        // The Return branch of GetItems never reads the status argument, so
                        // Settled here has no effect.
                        GetItems(OutItemStatus.Settled, ItemType.Return, branchId);
                    }
                }
            }
        }

        private void PageStart(long branchId)
        {
            LoadSummary(branchId);
        }

        private void LoadSummary(long branchId)
        {
            // Each returned entry carries a numeric status and a count for the period from now to
            // DateTime.MaxValue.
            var countList = outRepo.GetOutwardStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);
            
            foreach (var item in countList)
            {
                // Statuses without a case below keep button null and are skipped. Links whose
                // status returns no entry keep their markup text.
                LinkButton button = null;
                var status = (OutItemStatus)item.status;
                var text = "";
                switch (status)
                {
                    case OutItemStatus.Cancelled:
                        button = linkCancelled;
                        text = status.ToString();
                        break;
                    case OutItemStatus.Settled:
                        button = linkCompleted;
                        text = "Settled";
                        break;
                    case OutItemStatus.FutureDated:
                        button = linkFutureDated;
                        // Three statuses get display names that differ from the enum name:
                        // FutureDated is "Inactive", Pending is "Queued" and Processing is "In
                        // Process". For example, an entry with status Pending and count 4 gives
                        // the text "Queued (4)".
                        text = "Inactive";
                        break;
                    case OutItemStatus.Pending:
                        button = linkPending;
                        text = "Queued";
                        break;
                    case OutItemStatus.Processing:
                        button = linkProcessing;
                        text = "In Process";
                        break;
                    case OutItemStatus.ForCheckerApproval:
                        button = linkForChecker;
                        text = status.ToString();
                        break;
                    case OutItemStatus.Rejected:
                        button = linkRejected;
                        text = status.ToString();
                        break;
                    case OutItemStatus.ForRemake:
                        button = linkRemake;
                        text = status.ToString();
                        break;
                    case OutItemStatus.SentFailed:
                        button = linkSentFailed;
                        text = status.ToString();
                        break;
                    case OutItemStatus.SentAck:
                        button = linkSentAck;
                        text = status.ToString();
                        break;
                    case OutItemStatus.SentNak:
                        button = linkSentNak;
                        text = status.ToString();
                        break;
                    case OutItemStatus.Sent:
                        button = linkSent;
                        text = status.ToString();
                        break;
                    case OutItemStatus.ReadyToSend:
                        button = linkReadySend;
                        text = status.ToString();
                        break;
                }
                if(button != null)
                    button.Text = $"{text} ({item.count})";
            }
            {
                //reverse received
                int count = outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId).Count();
                // The return view is enumerated once only to count its rows.
                linkReturn.Text = "Reverse Received (" + count + ")";
            }
        }

        /// <summary>
        /// reset moves the grid back to page 0. LoadItems always passes true when the user picks a
        /// new list, while Page_Load keeps the default of false.
        /// </summary>
        protected void GetItems(OutItemStatus status, ItemType itemType, long branchId, bool reset = false)
        {
            if (reset)
                gridviewItems.PageIndex = 0;

            if (itemType == ItemType.Transfer)
            {
                var data = outRepo.GetOutwardBatchItemsByStatusAndDate(
                    (int) TxType.Transfer, (int) status,
                    DateTime.Now, DateTime.MaxValue, branchId);

                LabelItems.Text = status.ToString();
                // The grid needs at least three columns, counted from the end. With 10 columns,
                // columns 8 and 7 are shown only for Rejected, SentFailed and SentNak.
                foreach (var i in new[] {2, 3})
                {
                    if (status == OutItemStatus.Rejected ||
                        status == OutItemStatus.SentFailed ||
                        status == OutItemStatus.SentNak)
                        gridviewItems.Columns[gridviewItems.Columns.Count - i].Visible = true;
                    else
                        gridviewItems.Columns[gridviewItems.Columns.Count - i].Visible = false;
                }
                // For transfers the last column is always hidden. With 10 columns, that is column
                // 9.
                gridviewItems.Columns[gridviewItems.Columns.Count - 1].Visible = false;
                gridviewItems.DataBindShortcut(data);
            }
            else if (itemType == ItemType.Return)
            {
                var data = outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId);
                LabelItems.Text = "Reverse Received";
                // Reverse Received items show all three trailing columns, including the last one
                // that transfers hide.
                for (var i = 1; i <= 3; i++)
                {
                    gridviewItems.Columns[gridviewItems.Columns.Count - i].Visible = true;
                }
                gridviewItems.DataBindShortcut(data);
            }
        }

        private void LoadItems(OutItemStatus status, ItemType itemType, long branchId)
        {
            GetItems(status, itemType, branchId, true);
        }

        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            var button = sender as LinkButton;
            // If the sender matches none of the status links, as with linkReturn, status stays at
            // the enum's default. The Return path ignores it.
            var status = default(OutItemStatus);
            if (button != null)
            {
                if (button.ID == linkCancelled.ID) status = OutItemStatus.Cancelled;
                else if (button.ID == linkCompleted.ID) status = OutItemStatus.Settled;
                else if (button.ID == linkFutureDated.ID) status = OutItemStatus.FutureDated;
                else if (button.ID == linkPending.ID) status = OutItemStatus.Pending;
                else if (button.ID == linkProcessing.ID) status = OutItemStatus.Processing;
                else if (button.ID == linkForChecker.ID) status = OutItemStatus.ForCheckerApproval;
                else if (button.ID == linkRejected.ID) status = OutItemStatus.Rejected;
                else if (button.ID == linkRemake.ID) status = OutItemStatus.ForRemake;
                else if (button.ID == linkSentFailed.ID) status = OutItemStatus.SentFailed;
                else if (button.ID == linkSentAck.ID) status = OutItemStatus.SentAck;
                else if (button.ID == linkSentNak.ID) status = OutItemStatus.SentNak;
                else if (button.ID == linkSent.ID) status = OutItemStatus.Sent;
                else if (button.ID == linkReadySend.ID) status = OutItemStatus.ReadyToSend;

                var type = button.ID == linkReturn.ID ? ItemType.Return : ItemType.Transfer;
                
                // Same branch rule as Page_Load: admins pass 0, others pass their BranchId.
                LoadItems(status, type, IsAdmin() ? 0 : BranchId);
            }

        }

        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only data rows on the current grid page are changed. Every chkRow checkbox is set to
            // the radio button's state.
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType != DataControlRowType.DataRow) continue;
                var cbRow = row.Cells[0].FindControl("chkRow") as CheckBox;
                if (cbRow != null)
                    cbRow.Checked = RadioButton1.Checked;
            }
        }

        protected void SendSelected(object sender, EventArgs e)
        {
            var button = sender as Button;
            var message = "";
            string bulkMsg;
            // Each checked data row adds "ID:<id> : <result>, " to message. So ids 12 and 15 with
            // the status button give "ID:12 : Get Tx Request Generated, ID:15 : Get Tx Request
            // Generated, ".
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType != DataControlRowType.DataRow) continue;
                var cbRow = row.Cells[0].FindControl("chkRow") as CheckBox;
                if (cbRow != null && cbRow.Checked)
                {
                    // The hidden field holds the item's id. It is converted to a long before each
                    // generator is called, outside the generator's try block.
                    var hdEdrOutId = (HiddenField)row.Cells[0].FindControl("hdEdrOutId");
                    if (button.ID == btnGetStatus.ID)
                    {
                        GetTxReq(Convert.ToInt64(hdEdrOutId.Value), out bulkMsg);
                    }
                    else if (button.ID == btnCancelAll.ID)
                    {
                        CancelReq(Convert.ToInt64(hdEdrOutId.Value), out bulkMsg);
                    }
                    else if (button.ID == btnChangePriority.ID)
                    {
                        ChPriorityReq(Convert.ToInt64(hdEdrOutId.Value), out bulkMsg);

                    }
                    else
                    {
                        bulkMsg = "Invalid Command";
                    }
                    
                    message += "ID:" + hdEdrOutId.Value +" : "+ bulkMsg + ", ";
                }
            }
            // The message panel is shown even when no row was checked, in which case the message
            // is empty.
            ShowMessage(PanelError, labelError, true, message);
        }

        /// <summary>
        /// Loads the item by id and takes the next sequence number from the repository. It then
        /// builds the request XML with the GetTxOrig request type and writes it to the outward
        /// folder. Any exception from these steps is caught and returned as a failure message. If a
        /// later step fails, a sequence number may already have been taken.
        /// </summary>
        protected void GetTxReq(long edroutid, out string message)
        {
            // generate
            try
            {
                var txItem = outRepo.GetEdrBatchOutById(edroutid);
                var seqNo = outRepo.GetNextSeq();
                var xmlString = XmlBuilderCamt005.GenerateXml(seqNo.ToString(), GetTxReqType.GetTxOrig, txItem.TransactionId, txItem.SettlementDate, Application);
                
                // The format string starts with an underscore, so the name reads
                // "RTGS_Get_Tx_Req_<TransactionId>_<seq>__D<yyyyMMdd>-T<HHmmss>.xml". Timestamps
                // are to the second, so the sequence number is what keeps names distinct within
                // one second.
                var filePath = Path.Combine(PathOutward, "RTGS_Get_Tx_Req_" + txItem.TransactionId + "_" + seqNo + "_" + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml");
                File.WriteAllText(filePath, xmlString);
                message = "Get Tx Request Generated";
            }
            catch (Exception ex)
            {
                message = "Get Tx Request generation Failed:" + ex.FullMessage();
            }
        }

        /// <summary>
        /// Follows the same lookup, sequence, build and write steps as GetTxReq, using a different
        /// XML builder and file prefix, and with no request type.
        /// </summary>
        protected void CancelReq(long edroutid, out string message)
        {
            // generate
            try
            {
                var txItem = outRepo.GetEdrBatchOutById(edroutid);
                var seqNo = outRepo.GetNextSeq();
                var xmlString = XmlBuilderCamt008.GenerateXml(seqNo.ToString(), txItem.TransactionId, txItem.SettlementDate, Application);
                
                var filePath = Path.Combine(PathOutward, "RTGS_Cancel_Tx_Req_" + txItem.TransactionId + "_" + seqNo + "_" + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml");
                File.WriteAllText(filePath, xmlString);
                message = "Cancel Tx Request Generated";
            }
            catch (Exception ex)
            {
                message = "Cancel Tx Request generation Failed:" + ex.FullMessage();
            }
        }

        /// <summary>
        /// Follows the same steps as CancelReq, but adds the priority chosen in ddPriority. In one
        /// SendSelected call, every selected row gets that same priority.
        /// </summary>
        protected void ChPriorityReq(long edroutid, out string message)
        {
            // generate
            try
            {
                var txItem = outRepo.GetEdrBatchOutById(edroutid);
                var seqNo = outRepo.GetNextSeq();
                var xmlString = XmlBuilderCamt007.GenerateXml(seqNo.ToString(), txItem.TransactionId, txItem.SettlementDate, ddPriority.SelectedValue, Application
                    );

                // Names follow the pattern
                // "RTGS_Change_Pty_Tx_Req_<TransactionId>_<seq>__D<date>-T<time>.xml", with the
                // same double underscore before the timestamp.
                var filePath = Path.Combine(PathOutward,
                    "RTGS_Change_Pty_Tx_Req_" + txItem.TransactionId + "_" + seqNo + "_" +
                    DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml");
                File.WriteAllText(filePath, xmlString);
                message = "Change Priority Request Generated";
            }
            catch (Exception ex)
            {
                message = "Change Priority Request generation Failed:" + ex.FullMessage();
            }
        }
    }
}
