/*
 * Shows counts of outward RTGS items and inward returns by status, lists the items of one chosen
 * status in a grid, and acts on the listed items. Page_Load (from the query string) and the
 * summary LinkButtons both lead to GetItems, which picks the visible grid columns for the status
 * and binds the rows. SendSelected walks the checked rows and writes one request XML file per row
 * into the outward folder. ButtonReverseClick reverses a single item by one of three routes,
 * chosen by item type and local instrument, and then reloads the counts through PageStart. All
 * repositories work on the database object of outRepo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.EFTModel;
using Core.Utilities;
using Core.DAL;
using Core.DAL.Repo;
using RtgsWeb.PageAccessLogAfis;
using RtgsWeb.Utilities;
using Core.DAL.Entities.T24Entities;
using RtgsWeb.Builder;
using System.IO;

namespace RtgsWeb.Outward
{
    public partial class ItemStatus170 : SecuredPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so outRepo already exists when the
        /// constructor reads outRepo.DB.
        /// </summary>
        readonly OutwardTransRepo outRepo = new OutwardTransRepo();

        private readonly BranchRepo branchRepo;
        private readonly LogRepository logRepo;
        /// <summary>
        /// Read once per page instance; GetTxReq, CancelReq and ChPriorityReq all write their files
        /// into this folder.
        /// </summary>
        private readonly string PathOutward = Utilities.Settings.OutwardPath;

        /// <summary>
        /// Builds the branch and log repositories on outRepo.DB, so every repository on the page
        /// uses the same database object.
        /// </summary>
        protected ItemStatus170()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(outRepo.DB);
            logRepo = RepositoryBase.GetNew<LogRepository>(outRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request loads data here; on postbacks the click and change handlers
            // reload what they need.
            if (!IsPostBack)
            {
                linkSendOutward.NavigateUrl = string.Format("/Outward/SendItem{0}.aspx", Settings.GetOwnBankCode());
                
                ShowMessage(this.PanelError, this.labelError, false, "");
                panelTask.Visible = false;
                // Admins pass 0 in place of their own BranchId. Every later load and refresh on
                // the page repeats this choice.
                var branchId = IsAdmin() ? 0 : BranchId;
                PageStart(branchId);
                // With no "type" parameter the page shows only the summary counts and no item
                // list.
                var typeStr = Request.QueryString["type"];
                if (string.IsNullOrWhiteSpace(typeStr)) return;

                int type = -1;
                // A non-numeric type, or a number that is neither Transaction nor Return, also
                // leaves the list empty.
                if (int.TryParse(typeStr, out type))
                {
                    if (type == (int)ItemType.Transaction)
                    {
                        var statusStr = Request.QueryString["status"];
                        if (string.IsNullOrWhiteSpace(statusStr))
                        {
                            // A transaction link without a status opens the Completed list.
                            GetItems(OutItemStatus.Completed, ItemType.Transaction, branchId);
                        }
                        else
                        {
                            // Convert.ToInt32 throws on non-numeric text. Any integer is cast to
                            // the enum, even one with no named member; for example
                            // ?type=...&status=14 lists Pending items.
                            var status = Convert.ToInt32(statusStr);
                            GetItems((OutItemStatus)status, ItemType.Transaction, branchId);
                        }
                    }
                    else if (type == (int)ItemType.Return)
                        GetItems(OutItemStatus.Completed, ItemType.Return, branchId);
                }
            }

        }

        /// <summary>
        /// Single refresh point for the summary, called on first load and after each reversal
        /// attempt that reaches its refresh step.
        /// </summary>
        private void PageStart(Int64 branchId)
        {
            LoadSummary(branchId);
        }

        /// <summary>
        /// Fills each summary LinkButton with a display name and a count taken from the
        /// repository's per-status summary, then counts inward returns separately.
        /// </summary>
        private void LoadSummary(Int64 branchId)
        {
            var statusSummary = outRepo.GetOutwardStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);
            foreach (var item in statusSummary)
            {
                LinkButton link = null;
                var status = (OutItemStatus)item.status;
                string statusText = "";

                // Completed, FutureDated, Pending and Processing show the display names Settled,
                // Inactive, Queued and In Process; the other statuses show their enum names. A
                // status not listed here leaves link null and is skipped.
                switch (status)
                {
                    case OutItemStatus.Cancelled:
                        link = linkCancelled;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.Completed:
                        link = linkCompleted;
                        statusText = "Settled";
                        break;
                    case OutItemStatus.FutureDated:
                        link = linkFutureDated;
                        statusText = "Inactive";
                        break;
                    case OutItemStatus.Pending://pending = 14,
                        link = linkPending;
                        statusText = "Queued";
                        break;
                    case OutItemStatus.Processing://Processing = 15,
                        link = linkProcessing;
                        statusText = "In Process";
                        break;
                    case OutItemStatus.ForChecker:
                        link = linkForChecker;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.Rejected:
                        link = linkRejected;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.Remake:
                        link = linkRemake;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.SentFailed://SentFailed = 20,
                        link = linkSentFailed;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.SentAck://SentAck = 18,
                        link = linkSentAck;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.SentNak://SentNak = 19,
                        link = linkSentNak;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.Sent:
                        link = linkSent;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.ReadySend:
                        link = linkReadySend;
                        statusText = status.ToString();
                        break;
                    case OutItemStatus.Reversed:
                        link = linkReversed;
                        statusText = status.ToString();
                        break;
                }

                // For example, a summary row with status Pending and count 5 sets linkPending to
                // "Queued (5)". Links with no summary row keep the text from the markup.
                if (link != null)
                    link.Text = statusText + " (" + item.count + ")";
            }

            int completed = (int)OutItemStatus.Completed;
            int bridge = (int)OutItemStatus.BridgeError;
            // Return counts are taken from the full return view, not from a summary query. Only
            // Completed and BridgeError are counted, and returns in other statuses appear in
            // neither link.
            var returnItems = outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId);


            linkReturn.Text = "Completed (" + returnItems.Count(a => a.Status == completed) + ")";
            linkReturnBrigde.Text = "Bridge Error (" + returnItems.Count(a => a.Status == bridge) + ")";
        }
        /// <summary>
        /// Sets which grid columns are visible for the status and item type, then binds the
        /// matching rows. Passing reset moves the grid back to its first page before binding.
        /// </summary>
        protected void GetItems(OutItemStatus status, ItemType itemType, Int64 branchId, bool reset = false)
        {
            if (reset) gridviewItems.PageIndex = 0;
            if (itemType == ItemType.Transaction)
            {
                var edrOut = outRepo.GetOutwardBatchItemsByStatusAndDate(ItemType.Transaction, (int)status, DateTime.Now, DateTime.MaxValue, branchId);
                LabelItems.Text = status.ToString();

                // Toggles the second-last and third-last columns together. With 10 columns, i = 2
                // and 3 address indexes 8 and 7. They are visible only for Rejected, SentFailed
                // and SentNak.
                for (int i = 2; i <= 3; i++)
                {
                    if (status == OutItemStatus.Rejected || status == OutItemStatus.SentFailed || status == OutItemStatus.SentNak)
                        gridviewItems.Columns[gridviewItems.Columns.Count - i].Visible = true;
                    else
                        gridviewItems.Columns[gridviewItems.Columns.Count - i].Visible = false;
                }

                // The last column stays hidden for transactions; the return branch below shows it.
                gridviewItems.Columns[(gridviewItems.Columns.Count - 1)].Visible = false;

                // Column 1 is shown for ReadySend, Rejected, SentFailed, SentNak and Cancelled
                // transactions, and hidden for every other status.
                if (status == OutItemStatus.ReadySend || status == OutItemStatus.Rejected || status == OutItemStatus.SentFailed || status == OutItemStatus.SentNak || status == OutItemStatus.Cancelled)
                    gridviewItems.Columns[1].Visible = true;
                else gridviewItems.Columns[1].Visible = false;

                gridviewItems.DataBindShortcut(edrOut);
            }
            else if (itemType == ItemType.Return)
            {
                var statusValue = (int)status; // EF Core 3.1 passes a cast enum variable to Npgsql as the enum
                // The status filter is applied to the result of the view call, which receives only
                // the date range and branch.
                var edrOut = outRepo.GetEdrReturnView(DateTime.Now, DateTime.MaxValue, branchId).Where(a => a.Status == statusValue);
                LabelItems.Text = "In Ret: " + status.ToString();
                // For returns the last three columns are shown whatever the status.
                for (int i = 1; i <= 3; i++)
                    gridviewItems.Columns[(gridviewItems.Columns.Count - i)].Visible = true;
                // Column 1 is visible for returns only when the status is BridgeError.
                gridviewItems.Columns[1].Visible = (status == OutItemStatus.BridgeError);
                gridviewItems.DataBindShortcut(edrOut);
            }
        }

        /// <summary>
        /// Forwards to GetItems with reset left false, so the grid keeps its current page index.
        /// </summary>
        private void LoadItems(OutItemStatus status, ItemType itemType, Int64 branchId)
        {
            GetItems(status, itemType, branchId);
        }

        /// <summary>
        /// Maps the clicked link's ID to a status. linkReturn and linkReturnBrigde map to Completed
        /// and BridgeError and select the Return list; every other link selects Transaction. An
        /// unmatched link leaves status as Nothing, and a Transaction list for Nothing is loaded.
        /// </summary>
        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            var link = sender as LinkButton;
            var status = OutItemStatus.Nothing;

            if (link != null)
            {
                if (link.ID == linkCancelled.ID)
                    status = OutItemStatus.Cancelled;
                else if (link.ID == linkCompleted.ID) status = OutItemStatus.Completed;
                else if (link.ID == linkFutureDated.ID) status = OutItemStatus.FutureDated;
                else if (link.ID == linkPending.ID) status = OutItemStatus.Pending;
                else if (link.ID == linkProcessing.ID) status = OutItemStatus.Processing;
                else if (link.ID == linkForChecker.ID) status = OutItemStatus.ForChecker;
                else if (link.ID == linkRejected.ID) status = OutItemStatus.Rejected;
                else if (link.ID == linkRemake.ID) status = OutItemStatus.Remake;
                else if (link.ID == linkSentFailed.ID) status = OutItemStatus.SentFailed;
                else if (link.ID == linkSentAck.ID) status = OutItemStatus.SentAck;
                else if (link.ID == linkSentNak.ID) status = OutItemStatus.SentNak;
                else if (link.ID == linkSent.ID) status = OutItemStatus.Sent;
                else if (link.ID == linkReadySend.ID) status = OutItemStatus.ReadySend;
                else if (link.ID == linkReversed.ID) status = OutItemStatus.Reversed;
                else if (link.ID == linkReturn.ID) status = OutItemStatus.Completed;
                else if (link.ID == linkReturnBrigde.ID) status = OutItemStatus.BridgeError;

                var type = (link.ID == linkReturn.ID || link.ID == linkReturnBrigde.ID) ? ItemType.Return : ItemType.Transaction;

                LoadItems(status, type, IsAdmin() ? 0 : BranchId);
                switch (status)
                {
                    case OutItemStatus.FutureDated:
                    case OutItemStatus.Pending:
                    case OutItemStatus.Processing:
                        panelTask.Visible = true;
                        break;
                    default:
                        panelTask.Visible = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies RadioButton1's checked state into the chkRow box of every data row on the current
        /// grid page. When RadioButton1 is unchecked, every box is cleared.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
                    if (chkRow != null)
                        chkRow.Checked = RadioButton1.Checked;
                }
            }
        }

        /// <summary>
        /// The ID of the clicked button picks the command, which runs once for each checked row.
        /// The results are joined into one message, for example "ID:42 : Cancel Tx Request
        /// Generated, ". Each helper catches its own errors, so one failing row does not stop the
        /// rest.
        /// </summary>
        protected void SendSelected(object sender, EventArgs e)
        {
            var senderButton = sender as Button;
            var outEdrIds = new List<Int64>();
            string status = "";

            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chkRow = (row.Cells[0].FindControl("chkRow") as CheckBox);
                    if (chkRow != null && chkRow.Checked)
                    {
                        // hdEdrOutId2 holds the row's id. Convert.ToInt64 runs outside the
                        // helpers' try blocks, so a non-numeric value ends the whole handler with
                        // an exception.
                        var outEdrId = (HiddenField)row.Cells[0].FindControl("hdEdrOutId2");
                        string result;

                        if (senderButton.ID == btnGetStatus.ID)
                        {
                            GetTxReq(Convert.ToInt64(outEdrId.Value), out result);

                        }
                        else if (senderButton.ID == btnCancelAll.ID)
                        {
                            CancelReq(Convert.ToInt64(outEdrId.Value), out result);
                        }
                        else if (senderButton.ID == btnChangePriority.ID)
                        {
                            ChPriorityReq(Convert.ToInt64(outEdrId.Value), out result);
                        }
                        else
                        {
                            result = "Invalid Command";
                        }
                        status = status + "ID:" + outEdrId.Value + " : " + result + ", ";
                    }
                }
            }
            // Shown even when no row was checked; the message is then empty.
            ShowMessage(this.PanelError, this.labelError, true, status);
        }

        /// <summary>
        /// Loads the item, takes the next sequence number, builds the XML and writes it to a file.
        /// The name has the pattern
        /// RTGS_Get_Tx_Req_&lt;TransactionId&gt;_&lt;seq&gt;__D&lt;yyyyMMdd&gt;-T&lt;HHmmss&gt;.xml.
        /// The underscore after seq and the one opening the format string give the doubled
        /// underscore, and D and T are literal characters in the date format. Any exception becomes
        /// the message text and is not rethrown.
        /// </summary>
        protected void GetTxReq(long edroutid, out string message)
        {
            try
            {
                var item = outRepo.GetEdrBatchOutById(edroutid);
                var seq = outRepo.GetNextSeq();
                var txt = RtgsWeb.Builder.XmlBuilderCamt005.GenerateXml(seq, GetTxReqType.Transaction, item.TransactionId, item.SettlementDate, Application);
                File.WriteAllText(Path.Combine(PathOutward, "RTGS_Get_Tx_Req_"
                                                                            + item.TransactionId + "_"
                                                                            + seq + "_"
                                                                            + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml"), txt);
                message = "Get Tx Request Generated";
            }
            catch (Exception ex)
            {
                message =  "Get Tx Request generation Failed:" + ex.FullMessage();
            }
        }

        /// <summary>
        /// Same steps and file-name pattern as GetTxReq, using XmlBuilderCamt008 and the prefix
        /// RTGS_Cancel_Tx_Req_.
        /// </summary>
        protected void CancelReq(long edroutid, out string message)
        {
            try
            {
                var item = outRepo.GetEdrBatchOutById(edroutid);
                var seq = outRepo.GetNextSeq();
                var txt = XmlBuilderCamt008.GenerateXml(seq, item.TransactionId, item.SettlementDate, Application);

                File.WriteAllText(Path.Combine(PathOutward, "RTGS_Cancel_Tx_Req_"
                                                                            + item.TransactionId + "_"
                                                                            + seq + "_"
                                                                            + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml"), txt);
                message = "Cancel Tx Request Generated";
            }
            catch (Exception ex)
            {
                message = "Cancel Tx Request generation Failed:" + ex.FullMessage();
            }
        }

        protected void ChPriorityReq(long edroutid, out string message)
        {
            try
            {
                var item = outRepo.GetEdrBatchOutById(edroutid);
                var seq = outRepo.GetNextSeq();
                // The priority is read from ddPriority, so every selected row gets the same value.
                var txt = XmlBuilderCamt007.GenerateXml(seq, item.TransactionId, item.SettlementDate, ddPriority.SelectedValue, Application);

                File.WriteAllText(Path.Combine(PathOutward, "RTGS_Change_Pty_Tx_Req_"
                                                                            + item.TransactionId + "_"
                                                                            + seq + "_"
                                                                            + DateTime.Now.ToString("_DyyyyMMdd-THHmmss") + ".xml"), txt);
                message = "Change Priority Request Generated";
            }
            catch (Exception ex)
            {
                message = "Change Priority Request generation Failed:" + ex.FullMessage();
            }
        }

        /// <summary>
        /// Reverses one item, whose id is read from the hdEdrOutId field beside the clicked button.
        /// A missing item throws outside any try block, so no page message is shown for it. A
        /// transaction whose instrument is neither Cts nor Rtgssp matches no branch and produces no
        /// message.
        /// </summary>
        protected void ButtonReverseClick(object sender, EventArgs e)
        {
            var button = (LinkButton)sender;
            var holderControl = ((HiddenField)button.Parent.FindControl("hdEdrOutId"));
            var edrOutId = Convert.ToInt64(holderControl.Value);
            var item = outRepo.GetEdrOutById(edrOutId);
            if (item == null) throw new Exception("Item not found");

            // For Cts transactions, T24.DelRevAuth is called with "R" first, and the status
            // becomes Reversed, with settlement date now, only after that call succeeds.
            if (item.ItemType == (int)ItemType.Transaction && item.LocalInstrument == (int)LocalInstrument.Cts)
            {
                // reverse batch item if cts
                try
                {
                    // A missing BranchIdCbs stops the reversal before any external call; the catch
                    // below shows the message.
                    if (item.Branch.BranchIdCbs == null) throw new Exception("BranchIdCbs not found");

                    FtResponse retVal = T24.DelRevAuth("R", item.TransactionId, item.Branch.BranchIdCbs,
                                                       item.CbsTxIdParking);

                    if (!retVal.Success)
                    {
                        throw new Exception("Failed to Reverse T24 Tx::" + retVal.ErrorMessage);
                    }
                    else
                    {
                        // At this point the T24 reversal has already succeeded. A failed status
                        // update is therefore reported as FATAL, and the item keeps its old
                        // status.
                        outRepo.UpdateEdrOutStatusWithSettDateById(edrOutId, OutItemStatus.Reversed, DateTime.Now);
                        if (outRepo.IsError)
                        {
                            ShowMessage(this.PanelError, this.labelError, true, "FATAL: Status Update Failed ( after T24 Reverse)::ID:" + item.EdrOutId + "::" + outRepo.Message);
                            // The empty catch keeps a logging failure from replacing the message
                            // already set.
                            try
                            {
                                logRepo.AddLog(
                                    string.Format(
                                        "Item Status Update (after T24 Reverse): ID:{0}, Amount:{1} {2}",
                                        item.EdrOutId, item.Amount, item.Currency),
                                    ActionType.StatusUpdate,
                                    UserName);
                            }
                            catch { }
                        }
                        else
                        {
                            ShowMessage(this.PanelError, this.labelError, true, "Reversed ID - " + edrOutId + ": " + outRepo.Message);
                            try
                            {
                                if (!outRepo.IsError) logRepo.AddLog(string.Format("Reversed: ID:{0},", edrOutId), ActionType.Reverse, UserName);
                            }
                            catch (Exception) { }
                        }
                        // Counts are refreshed whether or not the status update succeeded. A
                        // failed T24 call jumps to the catch and skips this refresh.
                        var branchId = IsAdmin() ? 0 : BranchId;
                        PageStart(branchId);
                    }
                }
                catch (Exception ex)
                {
                    // Only ex.Message is shown here, unlike the request helpers, which use
                    // FullMessage.
                    ShowMessage(this.PanelError, this.labelError, true, "Item Reversal Failed (T24):: " + ex.Message);
                }

            }
            else if (item.ItemType == (int)ItemType.Transaction && item.LocalInstrument == (int)LocalInstrument.Rtgssp)
            {
                // Reverse Transaction
                outRepo.UpdateEdrOutStatusWithSettDateById(edrOutId, OutItemStatus.Reversed, DateTime.Now);
                // No external call is made for Rtgssp; the status update alone is the reversal,
                // and the counts are refreshed afterwards in either outcome.
                if (outRepo.IsError)
                {
                    ShowMessage(this.PanelError, this.labelError, true, "Status Update (Reverse) Failed ::ID:" + item.EdrOutId + "::" + outRepo.Message);

                }
                else
                {
                    ShowMessage(this.PanelError, this.labelError, true, "Reversed ID - " + edrOutId + ": " + outRepo.Message);
                    try
                    {
                        if (!outRepo.IsError) logRepo.AddLog(string.Format("Reversed: ID:{0},", edrOutId), ActionType.Reverse, UserName);
                    }
                    catch (Exception) { }
                }
                var branchId = IsAdmin() ? 0 : BranchId;
                PageStart(branchId);
            }

            else if (item.ItemType == (int)ItemType.Return)
            {
                // Reverse Inward Return
                try
                {
                    // The bank code is the first three characters of OtherBranch; for example
                    // "123456" looks up bank "123" and branch "123456". A shorter OtherBranch
                    // makes Substring throw, and the outer catch shows that error.
                    var otherBank = branchRepo.GetAllBanks().FirstOrDefault(a => a.BankCode == item.OtherBranch.Substring(0, 3));
                    if (otherBank == null) throw new Exception("Other Bank not found: " + item.OtherBranch.Substring(0, 3));
                    var otherBranch = branchRepo.GetOtherBranchByRt(item.OtherBranch);
                    if (otherBranch == null) throw new Exception("Other Branch not found: " + item.OtherBranch);
                    // Only a return in bridge error is listed with a Reverse button.
                    if (item.Status != (int)OutItemStatus.BridgeError) throw new Exception("Item status should be 'BridgeError'");
                    // Holds the last transfer response. After the try block below it holds the
                    // response of the second transfer.
                    FtResponse ftRes = new FtResponse { BridgeError = true, Success = false };

                    try
                    {
                        // All settings and lookups are checked before the first transfer is
                        // attempted.
                        if (string.IsNullOrWhiteSpace(Settings.T_BranchId))
                            throw new Exception("T24 Branch ID not found for " + item.Currency);
                        if (item.Branch.BranchIdCbs == null) throw new Exception("BranchIdCbs not found");
                        var hoParking = Settings.GetHoParkingAcc(item.Currency, item.Branch.BranchIdCbs);
                        if (hoParking == null) throw new Exception("HO Parking Account not found for " + item.Currency);

                        // Two FundTransfer calls with the same arguments except the second, "0"
                        // then "1". The second runs only after the first succeeds. The amount is
                        // formatted with two decimals, so 1500 becomes "1500.00".
                        ftRes = T24.FundTransfer(Settings.T_FtVersionZero, "0", hoParking, item.ReceiverAccount, item.TransactionId, item.Branch.BranchIdCbs, item.Currency, item.Amount.ToString("0.00"),
                                          "RTGS Reverse Tx", null, false, false, item.TransactionId, otherBank.ShortName, otherBranch.BranchName, item.SenderAccount, item.SenderName, false);
                        if (!ftRes.Success) { throw new Exception("Tx(0) Failed: " + ftRes.ErrorMessage); }

                        ftRes = T24.FundTransfer(Settings.T_FtVersionZero, "1", hoParking, item.ReceiverAccount, item.TransactionId, item.Branch.BranchIdCbs, item.Currency, item.Amount.ToString("0.00"),
                                          "RTGS Reverse Tx", null, false, false, item.TransactionId, otherBank.ShortName, otherBranch.BranchName, item.SenderAccount, item.SenderName, false);
                        if (!ftRes.Success) { throw new Exception("Tx(1) Failed: " + ftRes.ErrorMessage); }
                    }
                    catch (Exception)
                    {
                        // Any failure in the block sets the item to BridgeError, including the
                        // case where the first transfer succeeded and the second failed. The user
                        // then sees only the generic message, not the cause.
                        outRepo.UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.BridgeError);
                        if (outRepo.IsError)
                            throw new Exception("FATAL: Could not mark itam(IR) as OutItemStatus.BridgeError. Id:" + item.EdrOutId);
                        throw new Exception("Inware Return marked as OutItemStatus.BridgeError");
                    }

                    try
                    {
                        //update txId to rturn table
                        outRepo.UpdateEdrOutCbsTxIdParking(item.EdrOutId, ftRes.T24TxId);
                        // The saved T24TxId is the one from the second transfer. The parking id is
                        // saved before the status is set to Reversed.
                        if (outRepo.IsError) { throw new Exception(outRepo.Message); }
                        outRepo.UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Reversed);
                        if (outRepo.IsError) { throw new Exception(outRepo.Message); }
                        ShowMessage(this.PanelError, this.labelError, true, "Inward Return Reverse Tx with T24 Transaction:" + ftRes.T24TxId);
                    }
                    catch (Exception)
                    {
                        // Reached only after both transfers succeeded, so the message includes the
                        // T24TxId that was not recorded.
                        throw new Exception("FATAL: Could Not Save T24 FT ID or Reversed Status: " + ftRes.T24TxId + " for TxId:" + item.EdrOutId);
                    }
                    // Counts are refreshed only when the whole return reversal succeeded.
                    PageStart(IsAdmin() ? 0 : BranchId);
                }
                catch (Exception ex)
                {
                    // Collects every error from the return path, including the rethrown
                    // BridgeError and FATAL messages.
                    ShowMessage(this.PanelError, this.labelError, true, "In Ret Reversal Failed (T24):: " + ex.Message);

                }
            }
        }
    }

}
