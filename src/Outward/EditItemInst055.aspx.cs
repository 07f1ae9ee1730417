/*
 * Lets a branch maker enter a new outward RTGS item, or reopen an existing one, and submit it with
 * status EditPending. Page_Load fills the drop-downs. When the query string has an id, it loads
 * that item into the form and keeps its id in the hidden field. The value in that field decides
 * whether the save button creates a new item (0) or updates an existing one. Changing the bank,
 * the currency or the Misc box refills the receiver account and routing number through GetSettAcc.
 * Updates and deletes re-check the item's type, status and branch before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public partial class EditItemInst055 : SecuredPage
    {
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly BranchRepo branchRepository;
        private readonly LogRepository logRepo;
        private readonly AccountRepository accRepo;

        protected EditItemInst055()
        {
            // Each repository is given outRepo's context, so all reads and writes in one request
            // go through a single context instance.
            branchRepository = new BranchRepo { DB = outRepo.DB };
            logRepo = new LogRepository { DB = outRepo.DB };
            accRepo = new AccountRepository { DB = outRepo.DB };
        }

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request; on postbacks the controls keep their values from
            // view state, and running this again would reset what the user typed.
            if (IsPostBack) return;
            ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
            showBatchMessage(false, "");
            ClearItemDetails();
            LoadBanks();
            // Defaults the settlement date to today; the save handler accepts today or any later
            // day.
            tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
            var editIdString = Request.QueryString.Get("id");
            // No id means new-item mode: the hidden field is empty, so GetIdFromHiddenField
            // returns 0, and the delete button is hidden.
            if (string.IsNullOrWhiteSpace(editIdString))
            {
                tbRcvAccountNum.MaxLength = 34;
                tbPurpose.MaxLength = 200;
                hfEdrOutId.Value = "";
                btnDeleteItem.Visible = false;
            }
            else
            {
                try
                {
                    hfEdrOutId.Value = editIdString;
                    // The id is parsed through the hidden field, so a non-numeric query value
                    // becomes 0 and is reported as "Invalid Id".
                    var idGiven = GetIdFromHiddenField();
                    if (idGiven == 0) throw new Exception("Invalid Id");
                    var item = outRepo.GetEdrBatchOutById(idGiven);
                    if (item == null) throw new Exception("Item Not Found with Id:" + idGiven);
                    LoadItemDetails(item);
                }
                catch (Exception ex)
                {
                    // Load failures are only displayed, and the hidden field may still hold the
                    // id. A later save then takes the update path, where CheckEditableItem repeats
                    // the checks.
                    showBatchMessage(true, ex.Message);
                }
            }
        }

        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            // The placeholder has value "0", which btCreateItem_Click and GetSettAcc treat as no
            // bank chosen.
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            var bankCode = Settings.GetOwnBankCode();
            foreach (var bank in branchRepository.GetAllBanks())
            {
                if (bank.BankCode == bankCode) continue; //do not show own bank
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }

        /// <summary>
        /// Returns 0 for any value Convert.ToInt64 rejects, such as "" or "abc"; callers read 0 as
        /// a new item, so an item with id 0 can never be edited.
        /// </summary>
        private long GetIdFromHiddenField()
        {
            try
            {
                return Convert.ToInt64(hfEdrOutId.Value);
            }
            catch
            {
                return 0;
            }
        }

        private void LoadItemDetails(EdrBatchOut item)
        {
            // Accepts Rtgs items only in Reject status, or Batch items in any status; anything
            // else throws to Page_Load's catch before any field is filled.
            if (item.ItemType != (int) OutItemType.Rtgs && item.ItemType != (int) OutItemType.Batch)
                throw new Exception("Item type should be 'Outward'");
            if (item.ItemType == (int) OutItemType.Rtgs && item.Status != (int) OutItemStatus.Reject)
                throw new Exception("Item status should be 'Remake'");
            if (item.BranchId != BranchId) throw new Exception("Not an Item of this Branch");
            // A Batch item only serves as a template. Clearing the hidden field makes the next
            // save create a new Rtgs item instead of updating the batch item, and the delete
            // button stays hidden.
            if (item.ItemType == (int) OutItemType.Batch)
            {
                hfEdrOutId.Value = "";
                btnDeleteItem.Visible = false;
            }
            else btnDeleteItem.Visible = true;
            ddlCurrency.SelectedValue = item.Currency;
            tbAmount.Text = "" + item.Amount;
            tbRcvAccountNum.Text = item.ReceiverAccount;
            tbsettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
            tbPurpose.Text = item.Purpose;
            ddlPriority.SelectedValue = item.ServiceLevel;
            // The bank list is keyed by bank code, taken as the first three characters of the
            // other routing number, e.g. "123456789" selects "123"; a code not in the list makes
            // this assignment throw, and Page_Load shows the message.
            DropDownListBank.SelectedValue = item.OtherRoutingNo.Substring(0, 3);
            // GetSettAcc refills the receiver account and routing number from the chosen bank and
            // currency, replacing the ReceiverAccount value set above.
            GetSettAcc();
        }

        /// <summary>
        /// Repeats the load-time rules at save and delete time but more strictly: only Rtgs items
        /// in Reject status pass, so a Batch item can never be updated or deleted here.
        /// </summary>
        private void CheckEditableItem(long id)
        {
            var item = outRepo.GetEdrBatchOutById(id);
            if (item == null) throw new Exception("Item Not Found with Id:" + id);
            if (item.ItemType != (int) OutItemType.Rtgs || item.Status != (int) OutItemStatus.Reject)
                throw new Exception("Item status should be 'Remake'");
            if (item.BranchId != BranchId) throw new Exception("Not an Item of this Branch");
        }

        #endregion

        #region Private Methods

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        #endregion

        #region Outward Item

        #region Control Events

        /// <summary>
        /// Validates the inputs in a fixed order and stops at the first failure. Most failures
        /// throw to the final catch, which shows the message. A missing settlement account or
        /// routing number shows a message and returns.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");
                if (DropDownListBank.SelectedValue == "0")
                    throw new Exception("Please Select Receiving Bank");
                // Comparing only the date parts lets a settlement date of today pass and any
                // earlier day fail.
                var settDate = default(DateTime).getDateFromString(tbsettDate.Text);
                if (DateTime.Now.Date > settDate.Date)
                    throw new Exception("Invalid Settlement Date");
                decimal amtItem;
                try
                {
                    // Math.Round to two places uses banker's rounding by default, so 10.125
                    // becomes 10.12 and 10.135 becomes 10.14; a parse failure is re-thrown with a
                    // readable message.
                    amtItem = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
                if (amtItem <= 0) throw new Exception("Invalid Amount: must be > 0");
                var userLimitValue = UserLimitValue(ddlCurrency.SelectedValue);
                var userLimit = userLimitValue.MakerLimit;
                // The maker limit comes from the user's limit record for the selected currency; an
                // amount equal to the limit passes.
                if (amtItem > userLimit)
                    throw new Exception("Make Limit Exceeded! Limit: " + userLimit + " " + ddlCurrency.SelectedValue);
                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");
                if (string.IsNullOrWhiteSpace(tbPurpose.Text))
                    throw new Exception("Required Field Missing: Purpose");
                // Only the first three characters of the own bank's routing number go to
                // CreateEdrOutward; if the own bank code is not in the application dictionary, the
                // lookup throws and the outer catch shows it.
                var ownRtCode =
                    ((Dictionary<string, BankDetail>) Application["bank_details"])[Settings.GetOwnBankCode()]
                        .RoutingNo.Substring(0, 3);
                var acList = outRepo.DB.BankAccounts.ToList();
                // The sender is the bank's own settlement account in the chosen currency, the
                // first match when several exist.
                var ownAc = acList.FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue && a.AcType == Constants.Settlement);
                
                if (ownAc == null)
                {
                    showBatchMessage(true, "Own Settlement A/C not found");
                    return;
                }
                if (string.IsNullOrWhiteSpace(tbOtherRt.TrimmedText()))
                {
                    showBatchMessage(true, "Receiver Routing Number not found");
                    return;
                }

                // 0 means a new item; any other id updates an existing rejected item.
                var idItem = GetIdFromHiddenField();
                if (idItem == 0)
                {
                    // CategoryPurpose pads the enum's number to three digits, so a value of 1
                    // would become "001"; sender and receiver names are fixed as "N/A".
                    var newItem = new EdrOut
                    {
                        Amount = amtItem,
                        Currency = ddlCurrency.SelectedValue,
                        ItemType = (int) OutItemType.Rtgs,
                        Status = (int) OutItemStatus.EditPending,
                        CategoryPurpose = ((int) TransactionCodeRtgs.IssuerInitiated).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = ddlPriority.SelectedValue,
                        LocalInstrument = (int) LocalInstrumentEnum.F055_InterBank_FundTransfer,
                        CreationDate = DateTime.Now,
                        SettlementDate = settDate,
                        OtherBranch = tbOtherRt.TrimmedText(),
                        ReceiverAccount = tbRcvAccountNum.Text,
                        ReceiverName = "N/A",
                        OwnBranch = BranchId,
                        SenderName = "N/A",
                        SenderAccount = ownAc.Number,
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = string.IsNullOrWhiteSpace(tbPurpose.Text) ? "N/A" : tbPurpose.Text
                    };

                    var newItemR = outRepo.CreateEdrOutward(newItem, ownRtCode);
                    // A null result means the repository did not create the item; it becomes the
                    // error message shown to the user.
                    if (newItemR == null) throw new Exception("Item Creation Failed.");
                    // Logging runs after the save, and its errors are swallowed, so a log failure
                    // neither undoes the save nor hides the success message.
                    try
                    {
                        logRepo.AddLog(string.Format("New: ID:{0}, Amount:{1} {2}", newItemR.EdrOutId, amtItem,
                            ddlCurrency.SelectedValue), ActionType.Edit, UserName);
                    }
                    catch { } //do nothing
                    showBatchMessage(true, "Item Creation Successful.");
                    // Clearing also empties the hidden field, so the next save creates a new item
                    // rather than updating this one again.
                    ClearItemDetails();
                }
                else
                {
                    // Re-reads the item from the database so the type, status and branch rules
                    // hold at save time, not only when the page was loaded.
                    CheckEditableItem(idItem);
                    // Passes the same values the create path builds, so an updated item ends up
                    // like a new one: Rtgs, EditPending, with the current maker and time.
                    outRepo.UpdateEdrOut(idItem, amtItem, ddlCurrency.SelectedValue,
                        (int) OutItemType.Rtgs, (int) OutItemStatus.EditPending,
                        ((int) TransactionCodeRtgs.IssuerInitiated).ToString("D").PadLeft(3, '0'),
                        ddlPriority.SelectedValue, (int) LocalInstrumentEnum.F055_InterBank_FundTransfer, DateTime.Now, settDate,
                        tbOtherRt.TrimmedText(), tbRcvAccountNum.Text, "N/A", BranchId, "N/A",
                        ownAc.Number, //own settlement account as Sender
                        UserName, string.IsNullOrWhiteSpace(tbPurpose.Text) ? "N/A" : tbPurpose.Text);
                    // UpdateEdrOut reports failure through IsError and Message instead of
                    // throwing, so the error is raised here.
                    if (outRepo.IsError) throw new Exception(outRepo.Message);
                    try
                    {
                        logRepo.AddLog(string.Format("Update: ID:{0}, Amount:{1} {2}", idItem, amtItem,
                            ddlCurrency.SelectedValue), ActionType.Edit, UserName);
                    }
                    catch { } //do nothing
                    showBatchMessage(true, "Item Updated Successfully and Sent to Checker.");
                    ClearItemDetails();
                }
            }
            catch (Exception exc)
            {
                showBatchMessage(true, exc.Message);
            }
        }

        #endregion

        #region Private Methods

        private void ClearItemDetails()
        {
            tbAmount.Text = "";
            // Bank, currency, date, priority and routing fields keep their values; only amount,
            // account, purpose and the id are reset.
            tbRcvAccountNum.Text = tbPurpose.Text = "";
            hfEdrOutId.Value = "";
        }

        #endregion

        #endregion

        /// <summary>
        /// Every selection change of bank, currency or Misc runs GetSettAcc to refill the account
        /// and routing number for the new combination.
        /// </summary>
        protected void DropDownListBank_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }

        /// <summary>
        /// Derives the receiver account and the other routing number from the selected bank,
        /// currency and Misc box; the bank value's first three characters are the bank code.
        /// </summary>
        private void GetSettAcc()
        {
            if (DropDownListBank.SelectedValue != "0")
            {
                // Takes the first account of that bank in the selected currency, or blanks the
                // field when none matches.
                var acc = accRepo.GetAccByBank(DropDownListBank.SelectedValue.Substring(0, 3))
                    .FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue);
                tbRcvAccountNum.Text = acc == null ? "" : acc.Number;
                // Misc when the box is checked; otherwise English for BDT and Foreign for any
                // other currency, e.g. USD unchecked gives Foreign.
                var brType = cbMisc.Checked ? BranchType.Misc :
                    ddlCurrency.SelectedValue == Currency.BDT.ToString()
                        ? BranchType.English
                        : BranchType.Foreign;
                var otherBr = branchRepository.GetBranchesByBankAndType(
                    DropDownListBank.SelectedValue.Substring(0, 3), brType);
                // With no branch of that type, both fields are cleared, so a save stops at the
                // required receiver account check.
                if (otherBr == null)
                {
                    tbOtherRt.Text = "";
                    tbRcvAccountNum.Text = "";
                    showBatchMessage(true, "Routing Number Not Found for: " + brType);
                    return;
                }
                tbOtherRt.Text = otherBr.RoutingNo;
            }
            else
            {
                // The "0" placeholder blanks both derived fields.
                tbRcvAccountNum.Text = "";
                tbOtherRt.Text = "";
            }
        }

        protected void ddlCurrency_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }

        protected void cbMisc_OnCheckedChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }

        /// <summary>
        /// Deletes by setting status Deleted rather than removing the row; with no item id the
        /// click does nothing.
        /// </summary>
        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            var itemId = GetIdFromHiddenField();
            if (itemId == 0) return;
            try
            {
                // Same rule as updates: only rejected Rtgs items of this branch can be deleted.
                CheckEditableItem(itemId);
                outRepo.UpdateEdrOutStatusById(itemId, OutItemStatus.Deleted);
                if (outRepo.IsError)
                {
                    showBatchMessage(true, "Item Deletion Failed: ID:" + itemId + "::" + outRepo.Message);
                    return;
                }
                showBatchMessage(true, "Item Deletion Successful");                
                ClearItemDetails();
            }
            catch (Exception ex)
            {
                showBatchMessage(true, "Item Deletion Failed:: " + ex.Message);
            }
        }
    }
}
