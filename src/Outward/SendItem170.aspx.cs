/*
 * Shows the outward RTGS items that are ready to send today, lets the user send them or reverse
 * them, and displays settlement-account balances. On the first request, Page_Load fills the
 * balance labels and the per-priority counts. Clicking a priority link stores that priority in
 * hfSelectedPriority and binds the grid. Each send or reverse action writes an XML message file or
 * calls T24, updates the item status through _outRepo, logs the action, and then rebuilds the
 * counts and the grid from the stored priority. This means a priority link must have been clicked
 * before any row action, or parsing the hidden field fails. One database context, taken from
 * _outRepo, is shared by all three repositories, and _outRepo.IsError is read after each update to
 * find out whether it failed.
 */
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL.Entities;
using Core.DAL.Entities.T24Entities;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RtgsWeb.Outward
{
    public class SendItem170 : SecuredPage
    {
        /// <summary>
        /// Owns the database context that the log and branch repositories also use. Its IsError and
        /// Message properties report the result of the most recent update.
        /// </summary>
        private readonly OutwardTransRepo _outRepo = new OutwardTransRepo();
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepo;

        protected Panel PanelError;
        protected Label labelError;
        protected HiddenField hfSelectedPriority;
        protected HtmlGenericControl fsLinks;
        protected Label LabelBank;
        protected LinkButton linkHigh;
        protected LinkButton linkNormal;
        protected LinkButton linkLow;
        protected Label LabelBdt;
        protected Label LabelUsd;
        protected Label LabelEur;
        protected Label LabelJpy;
        protected Label LabelGbp;
        protected HtmlGenericControl itemList;
        protected Label Label1;
        protected GridView gridviewItems;
        protected RadioButton RadioButton2;
        protected RadioButton RadioButton1;
        protected Button btnSendAll;
        protected Button btnSendMultiple;

        /// <summary>
        /// The folder that outgoing message files are written to. It is read from Settings once for
        /// each page instance.
        /// </summary>
        readonly string _pathOutward = Settings.OutwardPath;

        /// <summary>
        /// Points logRepo and branchRepo at _outRepo's context, so all three repositories read and
        /// write through a single DB instance instead of each opening their own.
        /// </summary>
        protected SendItem170()
        {
            logRepo = new LogRepository();
            logRepo.DB = _outRepo.DB;

            branchRepo = new BranchRepo();
            branchRepo.DB = _outRepo.DB;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request. On postbacks the labels keep their values from view
            // state, and the handlers refresh the counts and grid themselves.
            if (!IsPostBack)
            {
                ShowMessage(false, string.Empty);

                PageStart();

                LoadBalance();
            }
        }
        /// <summary>
        /// For each of the five currencies, takes the first account whose AcType is NotApplicable
        /// and formats its balance with "N" (group separators, two decimals). If no account
        /// matches, the null-conditional yields null, and null concatenated with the suffix leaves
        /// only the suffix, for example " USD".
        /// </summary>
        private void LoadBalance()
        {
            var accList = _outRepo.DB.BankAccounts.ToList();

            LabelBdt.Text = accList.FirstOrDefault(a => a.Currency == Currency.BDT.ToString() && a.AcType == SettAccType.NotApplicable.ToString())?.Balance.ToString("N") + " BDT";
            LabelUsd.Text = accList.FirstOrDefault(a => a.Currency == Currency.USD.ToString() && a.AcType == SettAccType.NotApplicable.ToString())?.Balance.ToString("N") + " USD";
            LabelEur.Text = accList.FirstOrDefault(a => a.Currency == Currency.EUR.ToString() && a.AcType == SettAccType.NotApplicable.ToString())?.Balance.ToString("N") + " EUR";
            LabelJpy.Text = accList.FirstOrDefault(a => a.Currency == Currency.JPY.ToString() && a.AcType == SettAccType.NotApplicable.ToString())?.Balance.ToString("N") + " JPY";
            LabelGbp.Text = accList.FirstOrDefault(a => a.Currency == Currency.GBP.ToString() && a.AcType == SettAccType.NotApplicable.ToString())?.Balance.ToString("N") + " GBP";
        }
        private void PageStart()
        {
            LoadSummary();
        }
        private void LoadSummary()
        {
            // Resets all three links to zero first, so a priority missing from today's summary
            // still shows a count of 0 rather than the previous value.
            linkHigh.Text = "High (0)";
            linkNormal.Text = "Normal (0)";
            linkLow.Text = "Low (0)";

            // Expects each summary entry to have keyStr holding the numeric priority and count
            // holding the number of ReadyToSend items for the current date.
            var  prioritySummary   = _outRepo.GetOutwardPrioritySummary(DateTime.Now, (int)OutItemStatus.ReadyToSend);

            foreach (var item in prioritySummary)
            {
                LinkButton linkButton = null;
                OutItemPriority priority  = (OutItemPriority)Convert.ToInt32(item.keyStr);
                // Keys that match none of the three priorities leave linkButton null and are
                // skipped.
                switch (priority)
                {
                    case OutItemPriority.High_11:
                        linkButton = linkHigh;
                        break;
                    case OutItemPriority.Normal_30:
                        linkButton = linkNormal;
                        break;
                    case OutItemPriority.Low_98:
                        linkButton = linkLow;
                        break;
                }

                if (linkButton != null)
                {
                    // Uses the enum member's name, so the text reads like "High_11 (4)" rather
                    // than the "High (0)" set above.
                    linkButton.Text  =   priority + " ("+item.count+")";
                }
            }
        }
        protected void LinkButtonClicked(object sender, EventArgs e)
        {
            var linkButton = sender as LinkButton;

            // If the sender's ID matches none of the three links, Low_98 is used.
            OutItemPriority priority = OutItemPriority.Low_98;

            if (linkButton != null)
            {
                if (linkButton.ID == linkHigh.ID)
                {
                    priority = OutItemPriority.High_11;
                }
                else if (linkButton.ID == linkNormal.ID)
                {
                    priority = OutItemPriority.Normal_30;
                }
                else if (linkButton.ID == linkLow.ID)
                {
                    priority = OutItemPriority.Low_98;
                }

                // Saved as the integer value so that later handlers can reload the same priority
                // with Convert.ToInt32 after a postback.
                hfSelectedPriority.Value = ((int)priority).ToString();
                
                LoadItems(priority, true);
            }
        }

        /// <summary>
        /// Reverses one item, found through the hdEdrOutId hidden field next to the clicked button.
        /// Any exception, including "Item not found", becomes an "Item Reversal Failed" message.
        /// Items that are neither Customer Transfer nor Customer Fcy fall through both branches
        /// with no message and no reload.
        /// </summary>
        protected void ButtonDeleteItemYesClick(object sender, EventArgs e)
        {
            try
            {
                var linkButton = (LinkButton) sender;
                var hdEdrOutId = (HiddenField) linkButton.Parent.FindControl("hdEdrOutId");
                var edrOutId = Convert.ToInt64(hdEdrOutId.Value);

                EdrOut editem = _outRepo.GetEdrOutById(edrOutId);

                if (editem == null)
                {
                    throw new Exception("Item not found");
                }

                // For Customer Transfer items, the T24 transaction is reversed first and the local
                // status is changed to Reversed54 only after T24 reports success. A T24 failure
                // throws before any status change.
                if (editem.ItemType == (int)TransactionTypeRtgs.Customer
                    &&
                    editem.LocalInstrument == (int)LocalInstrument.Transfer)
                {
                    if (editem.Branch.BranchIdCbs == null)
                    {
                        throw new Exception("BranchIdCbs not found");
                    }
                    FtResponse del = T24.DelRevAuth("R", editem.TransactionId, editem.Branch.BranchIdCbs, editem.CbsTxIdParking);
                    if (!del.Success) { throw new Exception("Failed to Reverse T24 Tx::" + del.ErrorMessage); }
                    _outRepo.UpdateEdrOutStatusWithSettDateById(edrOutId, OutItemStatus.Reversed54, DateTime.Now);
                    // At this point T24 has already reversed the transaction. A failed status
                    // update therefore leaves the two systems out of step, which is why the
                    // message is marked FATAL and an Error99 log entry is written.
                    if (_outRepo.IsError)
                    {
                        ShowMessage(true, string.Format("FATAL: Status Update Failed ( after T24 Reverse)::ID:{0}::{1}", editem.EdrOutId, _outRepo.Message));
                        // Logging failures are swallowed so that they cannot replace the message
                        // already shown.
                        try
                        {
                            logRepo.AddLog(string.Format("Item Status Update (after T24 Reverse): ID:{0}, Amount:{1} {2}", editem.EdrOutId, editem.Amount, editem.Currency), ActionType.Error99, UserName);
                        }
                        catch { }
                    }
                    else
                    {
                        ShowMessage(true, string.Format("Reversed ID - {0}: {1}", edrOutId, _outRepo.Message));
                        //Log
                        try
                        {
                            if (!_outRepo.IsError)
                            {
                                logRepo.AddLog(string.Format("Reversed: ID:{0},", edrOutId), ActionType.Inserted8, UserName);
                            }
                        }
                        catch (Exception) { }
                    }
                    LoadSummary();
                    LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);

                }
                else if (editem.ItemType == (int)TransactionTypeRtgs.Customer
                    &&
                    editem.LocalInstrument == (int)LocalInstrument.Fcy)
                {
                    // Fcy customer items have no T24 step, so only the local status is set to
                    // Reversed54.
                    _outRepo.UpdateEdrOutStatusWithSettDateById(edrOutId, OutItemStatus.Reversed54, DateTime.Now);
                    if (_outRepo.IsError)
                    {
                        ShowMessage(true, string.Format("Status Update Failed (Reverse)::ID:{0}::{1}", editem.EdrOutId, _outRepo.Message));
                    }
                    else
                    {
                        ShowMessage(true, string.Format("Reversed ID - {0}: {1}", edrOutId, _outRepo.Message));
                        //Log
                        try
                        {
                            if (!_outRepo.IsError)
                            {
                                logRepo.AddLog(string.Format("Reversed: ID:{0},", edrOutId), ActionType.Inserted8, UserName);
                            }
                        }
                        catch (Exception) { }
                    }

                    LoadSummary();
                    LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
                }
                
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Item Reversal Failed:: " + ex.Message);
            }

        }

        /// <summary>
        /// Binds ReadyToSend items for today to the grid, keeping only those whose ServiceLevel
        /// equals the priority's integer value padded to four digits. For example, a value of 30
        /// gives "0030".
        /// </summary>
        protected void GetItems(OutItemPriority priority, bool reset = false)
        {
            string priorStr = ((int) priority).ToString().PadLeft(4, '0');

            // A reset returns the grid to its first page, so the page index cannot point past the
            // end of a list that may now be shorter.
            if (reset)
            {
                gridviewItems.PageIndex = 0;
            }
            var result = _outRepo.GetOutItemsByBrStatusLimit(DateTime.Now.Date, 0, (int)OutItemStatus.ReadyToSend, 10)
                                .Where(a => a.ServiceLevel == priorStr);

            gridviewItems.DataBindShortcut(result);
        }
        private void LoadItems(OutItemPriority priority, bool reset)
        {
            GetItems(priority, reset);
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible   =   isVisible;
            labelError.Text      =   message;
        }

        /// <summary>
        /// Sends the single row whose button was clicked, using that row's hdEdrOutId and the
        /// priority chosen in its ddPriority dropdown.
        /// </summary>
        protected void SendOutwardItem(object sender, EventArgs e)
        {
            var linkButton = (LinkButton)sender;
            var hdEdrOutId = (HiddenField)linkButton.Parent.FindControl("hdEdrOutId");
            var ddPriority = (DropDownList)linkButton.Parent.FindControl("ddPriority");
            
            long edrOutId = Convert.ToInt64(hdEdrOutId.Value);

            string outresult;
            SendOutItem(edrOutId, ddPriority.SelectedValue, out outresult);
            ShowMessage(true, string.Format("ID:{0} {1}", edrOutId, outresult));

            LoadSummary();
            LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
        }

        /// <summary>
        /// Builds the XML with XMLBuilder008 for Transfer items or XMLBuilder009 for Fcy items,
        /// writes it to the outward folder, and then marks the item Release2 with the chosen
        /// priority. The method returns true once the file is written, even if the status update
        /// fails; in that case only the message says so. Any exception thrown inside the try
        /// becomes a false return, with the full exception text as the message.
        /// </summary>
        protected bool SendOutItem(long edroutid, string priority, out string message)
        {
            EdrBatchOut edr = _outRepo.GetEdrBatchOutById(edroutid);

            try
            {
                string xmlOut;
                if (edr.LocalInstrument == (int) LocalInstrument.Transfer)
                {
                    xmlOut = XMLBuilder008.GenerateXml(edr, priority, Application);
                }
                else if (edr.LocalInstrument == (int) LocalInstrument.Fcy)
                {
                    xmlOut = XMLBuilder009.GenerateXml(edr, priority, Application);
                }
                else
                {
                    throw new Exception("Invalid Transaction Type");
                }

                DateTime dtNow    = DateTime.Now;
                // The file name combines the transaction ID with the current time to the second,
                // using the pattern "_DyyyyMMdd-THHmmss".
                string  filename = "RTGS_Out_" + edr.TransactionId + dtNow.ToString("_DyyyyMMdd-THHmmss") + ".xml";
                File.WriteAllText(Path.Combine(_pathOutward, filename), xmlOut);

                //Update item Priority
                _outRepo.UpdateEdrOutStatusNPriorityById(edroutid, OutItemStatus.Release2, priority);

                message = _outRepo.IsError ? 
                            "Message Sent but Could not update Status to 'Sent'" : "Message Sent";

                try
                {
                    logRepo.AddLog(string.Format("Sent: ID:{0}, {1}", edroutid, message), ActionType.Sent3, UserName);
                }catch{}

                return true;
            }
            catch (Exception ex)
            {
                message = ex.FullMessage();

                return false;
            }
        }

        /// <summary>
        /// Puts all of the given items into one XML built by XMLBuilder008.GenerateXmlCsct and
        /// writes it as a single file, then marks every item Release2. priorityList must line up
        /// with edroutids by position. The file is named after the first item's TransactionId. An
        /// empty list makes First() throw, which is caught and returned as false.
        /// </summary>
        protected bool SendOutItemMultiple(List<long> edroutids, List<string> priorityList, out string message)
        {
            var edrs = _outRepo.GetEdrBatchOutByIds(edroutids);

            try
            {
                string xmlOut = XMLBuilder008.GenerateXmlCsct(edrs, priorityList, Application);

                DateTime dtNow    = DateTime.Now;
                var strItemId = edrs.First().TransactionId;
                var filename = "RTGS_Out_" + strItemId + dtNow.ToString("_DyyyyMMdd-THHmmss") + ".xml";
                File.WriteAllText(Path.Combine(_pathOutward, filename), xmlOut);

                //Update item Priority
                _outRepo.UpdateEdrOutStatusNPriorityByIds(edroutids, OutItemStatus.Release2, priorityList);

                message   =   _outRepo.IsError ?
                                "Message Sent but Could not update Status to 'Sent'" : "Message Sent";

                //Log
                try
                {
                    logRepo.AddLog(string.Format("Sent: ID:{0} Items, {1}", edroutids.Count, message), ActionType.Sent3, UserName);
                }
                catch { }

                return true;
            }
            catch (Exception ex)
            {
                message = ex.FullMessage();

                return false;
            }
        }

        /// <summary>
        /// Sets the checkbox in every data row to RadioButton1's state. Only rows on the grid's
        /// current page are affected.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow gvRow in gridviewItems.Rows)
            {
                if (gvRow.RowType == DataControlRowType.DataRow)
                {
                    var cb = (gvRow.Cells[0].FindControl("chkRow")) as CheckBox;
                    if (cb != null) cb.Checked = RadioButton1.Checked;
                }
            }
        }

        /// <summary>
        /// Sends each checked row as a separate message through SendOutItem, so each row gets its
        /// own file. One row failing does not stop the others. Each row's result is added to one
        /// message, each entry followed by ", ".
        /// </summary>
        protected void SendSelected(object sender, EventArgs e)
        {
            string     allmessage = "";

            foreach (GridViewRow gvRow in gridviewItems.Rows)
            {

                if (gvRow.RowType == DataControlRowType.DataRow)
                {
                    var cb = (gvRow.Cells[0].FindControl("chkRow")) as CheckBox;

                    if (cb != null && cb.Checked)
                    {
                        var hdEdrOutId = (HiddenField)gvRow.Cells[0].FindControl("hdEdrOutId");
                        var ddPriority = (DropDownList)gvRow.Cells[0].FindControl("ddPriority");
                        
                        string outMessage;
                        SendOutItem(Convert.ToInt64(hdEdrOutId.Value), ddPriority.SelectedValue, out outMessage);
                        allmessage = allmessage + "ID:" + hdEdrOutId.Value + " :" + outMessage + ", ";
                    }
                }
            }
            ShowMessage(true, allmessage);

            LoadSummary();
            LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
        }

        
        /// <summary>
        /// Collects the checked rows into one combined message. Every checked row is validated
        /// before anything is sent, and the first row that fails a check shows a message and
        /// returns, so nothing is sent.
        /// </summary>
        protected void SendMultiple(object sender, EventArgs e)
        {
            List<Int64> edroutids    = new List<Int64>();
            List<string> priorityList = new List<string>();

            string multimessage  = "";
            string brId   = string.Empty;

            foreach (GridViewRow gvRow in gridviewItems.Rows)
            {

                if (gvRow.RowType == DataControlRowType.DataRow)
                {
                    var cb = (gvRow.Cells[0].FindControl("chkRow")) as CheckBox;

                    if (cb != null && cb.Checked)
                    {
                        // Cell 5 must show the text "Customer". This check depends on the grid's
                        // column order and on the enum name appearing in that column.
                        if (!TransactionTypeRtgs.Customer.ToString().Equals(gvRow.Cells[5].Text))
                        {
                            ShowMessage(true, "Should be Customer (pacs.008) Type");
                            return;
                        }

                        // The first checked row sets the value in cell 11, and every other checked
                        // row must show the same value, so that one file carries items for a
                        // single receiving bank.
                        if (brId.Equals(string.Empty))
                        {
                            brId = gvRow.Cells[11].Text;
                        }
                        else if (brId != gvRow.Cells[11].Text)
                        {
                            ShowMessage(true, "Same Receiving Bank Required");
                            return;
                        }

                        var hdEdrOutId = (HiddenField)gvRow.Cells[0].FindControl("hdEdrOutId");
                        var ddPriority = (DropDownList)gvRow.Cells[0].FindControl("ddPriority");

                        edroutids.Add(Convert.ToInt64(hdEdrOutId.Value));
                        priorityList.Add(ddPriority.SelectedValue);
                    }
                }
            }
            // A single checked item is refused here. It can be sent through SendSelected or the
            // row's own send button instead.
            if (edroutids.Count < 2)
            {
                ShowMessage(true, "More Than One Items Required");
                return;
            }

            string outMessage;
            SendOutItemMultiple(edroutids, priorityList,out outMessage);
            multimessage = multimessage + "Item Count:" + edroutids.Count() + " :" + outMessage + ", ";
            
            ShowMessage(true, multimessage);

            LoadSummary();
            LoadItems((OutItemPriority)Convert.ToInt32(hfSelectedPriority.Value), true);
        }
    }
}
