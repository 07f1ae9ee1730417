/*
 * Serves a checker screen for pending outward customer items of the current branch, where each row
 * can be sent to remake, deleted, or passed as checked. Rows are shown only when their currency is
 * BDT, USD, EUR, JPY or GBP and their amount is within the user's checker limit for that currency.
 * The same filter runs again through GetPendingIds before any action, so IDs posted back from the
 * grid are acted on only if they still qualify. Single-item checking and the bulk "check all"
 * button both call T24.DelRevAuth and set status, but in opposite orders. Every action ends by
 * showing a message in the error panel and rebinding the grid from page zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using Core.DAL.Entities;

namespace RtgsWeb.Outward
{
    /// <summary>
    /// Page code-behind that inherits BranchId, UserName and UserLimitValue from SecuredPage; the
    /// three repositories are created per page instance and share one database context.
    /// </summary>
    public class CheckItem170 : SecuredPage
    {
        /// <summary>
        /// Owns the database context; branchRepo and logRepo are built on batchRepo.DB in the
        /// constructor, so all three work against the same context.
        /// </summary>
        readonly OutwardTransRepo batchRepo = new OutwardTransRepo();
        readonly BranchRepo branchRepo;
        private readonly LogRepository logRepo;

        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label Label1;
        protected GridView gridviewItems;
        protected RadioButton RadioButton2;
        protected RadioButton RadioButton1;
        protected Button btnCheckAll;
        protected Button btnRemakeAll;

        /// <summary>
        /// Must run after the batchRepo field initializer, which it relies on to supply
        /// batchRepo.DB to the other two repositories.
        /// </summary>
        protected CheckItem170()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            logRepo = new LogRepository { DB = batchRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks the grid keeps its rows from view state, so the error panel is cleared
            // and the grid is bound only on the first request.
            if (IsPostBack) return;

            ShowMessage(false,"");
                PageStart();

            
        }

        private void PageStart()
        {
            LoadItems(true);

           
        }

        /// <summary>
        /// Row command handler for the per-row link buttons; the ID of the clicked button picks the
        /// action, and any exception not caught inside a branch ends up in the error panel.
        /// </summary>
        protected void UpdateItem(object sender, EventArgs e)
        {
            try
            {
                var button = (LinkButton)sender;
                // The hidden field sits in the same row container as the clicked button, which is
                // how the item ID travels with the command.
                var hiddenField = (HiddenField)button.Parent.FindControl("hdEdrOutId");
                var id = Convert.ToInt64(hiddenField.Value);
                
                // Re-runs the pending filter for this one ID, so an item whose status, branch or
                // amount no longer passes is reported as not found instead of updated.
                if (!IsPendingItem(id))
                {
                    this.ShowMessage(true, "Item ID - " + id + ": Item not found.");
                }
                else if (button.ID == "LinkButtonRm")
                {
                    // The repository reports success or failure through IsError and Message rather
                    // than by throwing, so both are read right after the call.
                    this.batchRepo.UpdateEdrOutStatusById(id, OutItemStatus.Remake);
                    this.ShowMessage(true, "Item ID - " + id + ": " + (this.batchRepo.IsError ? " Failed:" + this.batchRepo.Message : this.batchRepo.Message) );

                    try
                    {
                        if (!this.batchRepo.IsError)
                        {
                            // A failure while logging is swallowed so that a status change that
                            // succeeded is never reported as failed.
                            this.logRepo.AddLog(String.Format("Sent to Remake: ID:{0},", id)
                                , ActionType.Modify, this.UserName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (button.ID == "LinkButtonCehcked")
                {
                    try
                    {
                        // The branch's BranchIdCbs is required by the T24 call; a missing branch
                        // or an empty value aborts before anything is sent.
                        var br = this.branchRepo.GetBranchById(this.BranchId);
                        if (br==null || String.IsNullOrEmpty(br.BranchIdCbs))
                        {
                            throw new Exception("BranchIdCbs not found");
                        }
                        var trx = batchRepo.GetEdrOutById(id);

                        // In this single-item path T24 runs first and the local status changes
                        // only after a successful response, so a T24 failure leaves the item in
                        // ForChecker.
                        var t24response=T24.DelRevAuth("A",trx.TransactionId,br.BranchIdCbs,trx.CbsTxIdParking);
                        if (!t24response.Success)
                        {
                            throw new Exception("Failed to Authorize T24 Tx::"+t24response.ErrorMessage);
                        }


                        // Records the current time as the settlement date together with the
                        // Checked status.
                        this.batchRepo.UpdateEdrOutStatusWithSettDateById(id, OutItemStatus.Checked,DateTime.Now);
                        
                        if (this.batchRepo.IsError)
                        {
                            // At this point T24 has already succeeded but the local status did not
                            // change, so the message is flagged FATAL and an Operational_Error log
                            // entry is written.
                            this.ShowMessage(true, "FATAL: Status Update Failed ( after T24 Authorize)::ID:" + trx.EdrOutId + "::" + this.batchRepo.Message);

                            try
                            {
                                this.logRepo.AddLog(
                                        String.Format(
                                            "Item Status Update (after T24 Authorize): ID:{0}, Amount:{1} {2}",
                                            trx.EdrOutId, trx.Amount, trx.Currency)
                                        , ActionType.Operational_Error, this.UserName);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        else
                        {
                            this.ShowMessage(true, "Item ID - " + id + ": " + this.batchRepo.Message);
                        }
                        
                        try
                        {
                            if (!this.batchRepo.IsError)
                            {
                                this.logRepo.AddLog(String.Format("Checked: ID:{0},", id), ActionType.Modify, this.UserName);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches the missing-branch and T24 failures thrown above, as well as any
                        // other error in this branch, and shows them under a T24 prefix.
                        this.ShowMessage(true, "Item Authorization Failed (T24):: " + ex.Message);
                    }


                }
                else  
                {
                    this.ShowMessage(true, "Item ID - " + id + ": Unknown Action.");
                }

                // Reloading the grid is kept separate so that a binding error cannot replace the
                // message already shown.
                try
                {
                    LoadItems(true);
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Deletes only an item that still passes the pending filter, then reloads the grid through
        /// PageStart.
        /// </summary>
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                var button = (LinkButton)sender;
                var hiddenField = (HiddenField)button.Parent.FindControl("hdEdrOutId");

                var id = Convert.ToInt64(hiddenField.Value);
                if (IsPendingItem(id))
                {
                    this.batchRepo.DeleteEdrOutItem(id);
                }
                else
                {
                    ShowMessage(true, "Item ID - " + id + ": Item not found.");
                }

                PageStart();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Binds the grid with ForChecker outward items for the user's branch; reset sends the grid
        /// back to its first page before binding.
        /// </summary>
        protected void GetItems(bool reset=false)
        {
            if (reset)
            {
                this.gridviewItems.PageIndex = 0;
            }

            var bdt = Currency.BDT.ToString();
            var usd = Currency.USD.ToString();
            var eur = Currency.EUR.ToString();
            var jpy = Currency.JPY.ToString();
            var gbp = Currency.GBP.ToString();

            // One checker limit is read per supported currency; an item in any other currency
            // matches none of the clauses below and is never listed.
            var bdtLimit = this.UserLimitValue(Currency.BDT.ToString()).CheckerLimit;
            var usdLimit = this.UserLimitValue(Currency.USD.ToString()).CheckerLimit;
            var eurLimit = this.UserLimitValue(Currency.EUR.ToString()).CheckerLimit;
            var jpyLimit = this.UserLimitValue(Currency.JPY.ToString()).CheckerLimit;
            var gbpLimit = this.UserLimitValue(Currency.GBP.ToString()).CheckerLimit;



            // Example: with a BDT limit of 100000, a BDT item of 50000 is listed, a BDT item of
            // 150000 is left out, and a CHF item is left out whatever its amount; the item must
            // also be a CUSTOMER instrument.
            var items = this.batchRepo.GetOutwardBatchItemsByStatusAndDate(ItemType.Outward, (int)OutItemStatus.ForChecker,
                DateTime.Now, DateTime.MaxValue, BranchId)
                .Where(a => 
                        ((a.Currency == bdt && a.Amount <= bdtLimit) || 
                        (a.Currency == usd && a.Amount <= usdLimit) || 
                        (a.Currency == eur && a.Amount <= eurLimit) || 
                        (a.Currency == jpy && a.Amount <= jpyLimit) ||
                        (a.Currency == gbp && a.Amount <= gbpLimit))
                        &&(a.LocalInstrument == (int)LocalInstrumentEnum.CUSTOMER)

                        );

            gridviewItems.DataBindShortcut(items);
        }

        /// <summary>
        /// Returns those requested IDs that are in the same pending set GetItems shows, so actions
        /// are checked against the rows the user is allowed to see.
        /// </summary>
        private List<long> GetPendingIds(IEnumerable<long> ids)
        {
            var requested = ids.ToList();
            // An empty request returns at once without querying the repository.
            if (requested.Count == 0)
            {
                return requested;
            }

            var bdt = Currency.BDT.ToString();
            var usd = Currency.USD.ToString();
            var eur = Currency.EUR.ToString();
            var jpy = Currency.JPY.ToString();
            var gbp = Currency.GBP.ToString();

            var bdtLimit = this.UserLimitValue(bdt).CheckerLimit;
            var usdLimit = this.UserLimitValue(usd).CheckerLimit;
            var eurLimit = this.UserLimitValue(eur).CheckerLimit;
            var jpyLimit = this.UserLimitValue(jpy).CheckerLimit;
            var gbpLimit = this.UserLimitValue(gbp).CheckerLimit;

            var pending = new HashSet<long>(this.batchRepo.GetOutwardBatchItemsByStatusAndDate(ItemType.Outward, (int)OutItemStatus.ForChecker,
                DateTime.Now, DateTime.MaxValue, BranchId)
                .Where(a =>
                        ((a.Currency == bdt && a.Amount <= bdtLimit) ||
                        (a.Currency == usd && a.Amount <= usdLimit) ||
                        (a.Currency == eur && a.Amount <= eurLimit) ||
                        (a.Currency == jpy && a.Amount <= jpyLimit) ||
                        (a.Currency == gbp && a.Amount <= gbpLimit))
                        && (a.LocalInstrument == (int)LocalInstrumentEnum.CUSTOMER))
                .Select(a => a.EdrOutId));

            // Keeps the order of the request and any duplicates; for example, requesting 5, 9 and
            // 5 when only 5 is pending yields 5 and 5.
            return requested.Where(pending.Contains).ToList();
        }

        /// <summary>
        /// True only when the single ID passes the full pending filter.
        /// </summary>
        private bool IsPendingItem(long id)
        {
            return GetPendingIds(new[] { id }).Count > 0;
        }

        private void LoadItems(bool reset)
        {
            GetItems(reset);           
        }

        /// <summary>
        /// The panel doubles as the place for both success and error messages; passing false hides
        /// it.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }


        /// <summary>
        /// Sets the new page before rebinding, and does not reset, so the chosen page is kept.
        /// </summary>
        protected void gridviewItems_PageIndexChanging(Object sender,
            GridViewPageEventArgs e)
        {
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems(false);
        }

        /// <summary>
        /// Bulk check of the ticked rows; it changes the status through the list call and does not
        /// call T24 or set a settlement date.
        /// </summary>
        protected void CheckSelected(object sender, EventArgs e)
        {
            var selectedIds = GetSelectedIds();

            batchRepo.UpdateEdrOutStatusOfList(selectedIds, OutItemStatus.Checked);

            // One message covers the whole batch, because the list update reports a single IsError
            // and Message.
            ShowMessage(true, "Item Count - " + selectedIds.Count + ": " + (this.batchRepo.IsError ? " Failed:" + this.batchRepo.Message : this.batchRepo.Message));

            try
            {
                if (!this.batchRepo.IsError)
                {
                    // One Modify log entry is written per ID, and only when the batch update
                    // reported no error.
                    foreach (var id in selectedIds)
                    {
                        this.logRepo.AddLog(String.Format("Checked: ID:{0},", id), ActionType.Modify, this.UserName);
                    }
                }
            }
            catch (Exception)
            {
            }

            LoadItems(true);
        }

        /// <summary>
        /// Same flow as CheckSelected, but it sets Remake and stops early with a message when
        /// nothing valid is selected.
        /// </summary>
        protected void RemakeSelected(object sender, EventArgs e)
        {
            var selectedIds = GetSelectedIds();
            if (selectedIds == null || selectedIds.Count == 0)
            {
                ShowMessage(true, "No item selected!");
                return;
            }

            batchRepo.UpdateEdrOutStatusOfList(selectedIds, OutItemStatus.Remake);

            ShowMessage(true, "Item Count - " + selectedIds.Count + ": " + (this.batchRepo.IsError ? " Failed:" + this.batchRepo.Message : this.batchRepo.Message));
            
            try
            {
                if (!this.batchRepo.IsError)
                {
                    foreach (var id in selectedIds)
                    {
                        this.logRepo.AddLog(String.Format("Sent to Remake: ID:{0},", id)
                            , ActionType.Modify, this.UserName);
                    }
                }
            }
            catch (Exception)
            {
            }

            LoadItems(true);
        }

        /// <summary>
        /// Gathers the ticked data rows by reading the ID in each row's hidden field, then narrows
        /// them to items that are still pending.
        /// </summary>
        private List<long> GetSelectedIds()
        {
            var selectedIds = new List<long>();
            foreach (GridViewRow gvrow in this.gridviewItems.Rows)
            {
                if (gvrow.RowType == DataControlRowType.DataRow)
                {
                    var chkrow = gvrow.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkrow != null && (chkrow.Checked))
                    {
                        var hdEdrOutId = (HiddenField)gvrow.Cells[0].FindControl("hdEdrOutId");
                        selectedIds.Add(Convert.ToInt64(hdEdrOutId.Value));
                    }
                }
            }
            return GetPendingIds(selectedIds);
        }

        /// <summary>
        /// Shared handler for both radio buttons: ticks every row on the current page when
        /// RadioButton1 is checked, and clears every row otherwise.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow gvrow in this.gridviewItems.Rows)
            {
                if (gvrow.RowType != DataControlRowType.DataRow) continue;
                var chkrow = gvrow.Cells[0].FindControl("chkRow") as CheckBox;
                if (chkrow != null)
                {
                    chkrow.Checked = RadioButton1.Checked;
                }
            }
        }
        
        /// <summary>
        /// Builds an entry per ticked row from the text of cells 5 and 7, with Type fixed to "01",
        /// so it depends on the grid's column order.
        /// </summary>
        private List<CbsEntityQuaneTec> GetCbsList()
        {
            var cbsList = new List<CbsEntityQuaneTec>();
            foreach (GridViewRow gvrow in this.gridviewItems.Rows)
            {
                if (gvrow.RowType == DataControlRowType.DataRow)
                {
                    var chkrow = gvrow.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkrow != null && (chkrow.Checked))
                    {
                        var amount = gvrow.Cells[5].Text;
                        var acc = gvrow.Cells[7].Text;
                        cbsList.Add(new CbsEntityQuaneTec() {Acc = acc,Type = "01",Amount = amount});
                    }
                }
            }
            return cbsList;
        }

        /// <summary>
        /// Checks each selected item in turn; a failure on one item is counted and the loop moves
        /// on to the next.
        /// </summary>
        protected void btnCheckAll_OnClick(object sender, EventArgs e)
        {
            var selectedIds = GetSelectedIds();
            if (selectedIds == null || selectedIds.Count == 0)
            {
                ShowMessage(true, "No item selected!");
                return;
            }
            // Every selected ID adds to at most one of these counters; an ID that adds to none is
            // counted as a success.
            int statusUpErrCount = 0, cbsUpErrCount = 0, generalErrCount = 0;

            foreach (var id in selectedIds)
            {
                try
                {
                    // The branch is looked up again for every item, and a missing BranchIdCbs
                    // raises an error that is counted under generalErrCount.
                    var br = this.branchRepo.GetBranchById(this.BranchId);
                    if (br == null || String.IsNullOrEmpty(br.BranchIdCbs))
                    {
                        throw new Exception("BranchIdCbs not found");
                    }

                    var item = batchRepo.GetEdrOutById(id);
                    // The previous status is kept so the item can be put back if the T24 call
                    // fails.
                    var oldstatus = item.Status;

                    // Unlike UpdateItem, this path sets Checked first and calls T24 afterwards.
                    batchRepo.UpdateEdrOutStatusWithSettDateById(id, OutItemStatus.Checked, DateTime.Now);
                    
                    if (batchRepo.IsError)
                    {
                        statusUpErrCount++;
                        try
                        {
                            this.logRepo.AddLog(
                                    String.Format(
                                        "Item Status Update (after T24 Authorize): ID:{0}, Amount:{1} {2}",
                                        item.EdrOutId, item.Amount, item.Currency)
                                    , ActionType.Operational_Error, this.UserName);
                        }
                        catch
                        {
                            // ignored
                        }
                        // A failed status update skips T24 for this item entirely.
                        continue;
                    }
                    else
                    {
                        try
                        {
                            if (!this.batchRepo.IsError)
                            {
                                this.logRepo.AddLog(String.Format("Checked: ID:{0},", id), ActionType.Modify, this.UserName);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // A successful response falls through to the end of the loop body, and the
                    // item counts as succeeded.
                    var t24response =  T24.DelRevAuth("A", item.TransactionId, br.BranchIdCbs, item.CbsTxIdParking);
                    if (!t24response.Success)
                    {
                        try
                        {
                            // Restores the previous status; the log entry below reflects whether
                            // that restore worked.
                            batchRepo.UpdateEdrOutStatusWithSettDateById(id, (OutItemStatus)oldstatus, DateTime.Now);

                            this.logRepo.AddLog(batchRepo.IsError
                                    ? String.Format("Item Status Update (after T24 Authorize Failure): ID:{0}, Amount:{1} {2}", item.EdrOutId, item.Amount, item.Currency)
                                    : String.Format("Undo Outward Check: ID:{0},", id),
                                batchRepo.IsError ? ActionType.Operational_Error : ActionType.Reject, this.UserName);
                        }
                        catch (Exception)
                        {

                        }

                        // An item whose rollback failed stays Checked without the T24 authorize, so
                        // it is counted as a status failure; otherwise as a CBS failure.
                        if (batchRepo.IsError) statusUpErrCount++;
                        else cbsUpErrCount++;
                        // This skips the rest of the loop body for this item; the item has already
                        // been counted once.
                        continue;
                    }
                }
                catch (Exception)
                {
                    // An exception from the branch lookup, the item fetch or the T24 call lands
                    // here, counted once per item.
                    generalErrCount++;
                }
            }





            // Example: 10 selected, 2 T24 failures, 1 status failure and 0 others gives "Succeed
            // Count: 7".
            ShowMessage(true,"Succeed Count: "+ (selectedIds.Count-cbsUpErrCount- statusUpErrCount - generalErrCount)
                +";  CBS Failed Count: "+cbsUpErrCount
                +";  Status Updating Falied Count: "+ statusUpErrCount
                +";  Other Failed Count: "+generalErrCount);

            // Rebinds from the first page, so items that were checked drop out of the list.
            LoadItems(true);
        }
    }
}
