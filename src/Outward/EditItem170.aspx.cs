/*
 * Lets a branch user create a new outward RTGS item, or remake or delete an existing one, with
 * each change mirrored by calls to the T24 core system. On first load the page checks the
 * stop-outward setting and fills the bank and currency lists. When an "id" query value is given,
 * it loads that item, which must be outward, in Remake status and owned by the user's branch. The
 * id is kept in hfEdrOutId, and on submit an empty or unparsable id means create while any other
 * value means remake. Create and remake both validate all input, call T24.FundTransfer with "0",
 * write the item, then call it with "1" and store the returned T24 id. If a later step fails, the
 * new row is deleted or the remade item is marked deleted. All four repositories share outRepo's
 * DB, set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities.T24Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using System.Text.RegularExpressions;

namespace RtgsWeb.Outward
{
    public partial class EditItem170 : SecuredPage
    {
        /// <summary>
        /// Carries the item id across postbacks. GetIdFromHiddenField reads it as a long and
        /// returns 0 for empty or bad text, and every handler treats 0 as "no existing item".
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hfEdrOutId;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;
        protected global::System.Web.UI.WebControls.Panel panelSenderName;
        protected global::System.Web.UI.WebControls.TextBox tbSenderName;
        protected global::System.Web.UI.WebControls.Label labelBalance;
        protected global::System.Web.UI.WebControls.Label lbMobileNo;
        protected global::System.Web.UI.WebControls.TextBox tbSenderEmail;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.DropDownList ddlPriority;
        protected global::System.Web.UI.WebControls.TextBox txtPurpose;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranch;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.Panel panelRecvName;
        protected global::System.Web.UI.WebControls.TextBox tbRcvName;
        protected global::System.Web.UI.WebControls.TextBox tbReceiverEmail;
        protected global::System.Web.UI.WebControls.Button btnDeleteItem;
        /// <summary>
        /// This is the only repository that is constructed on its own; the constructor hands its DB
        /// to the other three.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;
        private readonly SettingsRepository settingsRepo;
        /// <summary>
        /// Pointing every repository at outRepo.DB means the log, branch, account and settings
        /// calls all go through the same context object as the outward item calls.
        /// </summary>
        protected EditItem170()
        {
            logRepo = new LogRepository() { DB = outRepo.DB };
            branchRepository = new BranchRepo() { DB = outRepo.DB };
            accRepo = new AccountRepository() { DB = outRepo.DB };
            settingsRepo = new SettingsRepository() { DB = outRepo.DB };
        }
        /// <summary>
        /// All setup runs only on the first GET; postbacks keep the control state and are handled
        /// by the button and list events.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string stopOutward = settingsRepo.GetSettingsValue(DALSettings.StopOutward);

                // The comparison ignores case, so "yes", "YES" or "Yes" in the StopOutward setting
                // all send the user away before any list is loaded.
                if (stopOutward.Equals("yES", StringComparison.OrdinalIgnoreCase))
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.StopOutward);
                    return;
                }

                loadBanks();
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                showBatchMessage(false, "");
                // loadBanks must run first, because ClearItemDetails sets the bank list to index
                // 0, which is then the "Select a Bank" entry.
                ClearItemDetails();

                // Today's date is the default. It uses the same dd/MM/yyyy format that
                // LoadItemDetails writes and the submit handler reads back.
                tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                var id = Request.QueryString.Get("id");
                // No id means a new item: only this path sets the field length caps, empties the
                // hidden field so submit takes the create branch, and hides the delete button.
                if (string.IsNullOrWhiteSpace(id))
                {
                    tbSenderAcc.MaxLength = 34;
                    tbRcvAccountNum.MaxLength = 34;
                    tbSenderName.MaxLength = 70;
                    tbRcvName.MaxLength = 70;
                    txtPurpose.MaxLength = 200;
                    hfEdrOutId.Value = "";
                    btnDeleteItem.Visible = false;
                    return;
                }
                
                try
                {
                    // The raw query value is stored before parsing so GetIdFromHiddenField can
                    // read it. For example, "abc" parses to 0 and is reported as "Invalid Id".
                    hfEdrOutId.Value = id;
                    var itemId = GetIdFromHiddenField();
                    if (itemId == 0) throw new Exception("Invalid Id");

                    var item = outRepo.GetEdrBatchOutById(itemId);
                    if (item == null) throw new Exception($"Item Not Found with Id:{itemId}");

                    // Any exception from the lookup or from LoadItemDetails's checks lands in the
                    // catch below, and its message is shown in the error panel.
                    LoadItemDetails(item);
                }
                catch (Exception ex)
                {
                    showBatchMessage(true, ex.Message);
                }
            }
        }

        /// <summary>
        /// The first entry is a placeholder with value "0", and each bank is listed as "Name -
        /// Code" with the bank code as its value. That value is what LoadItemDetails selects by
        /// OtherBankCode and what loadBranches filters on.
        /// </summary>
        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            foreach (var bank in branchRepository.GetAllBanks())
            {
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }

        /// <summary>
        /// Rebinds the branch list for whichever bank is selected. The submit handler reads the
        /// selected value as the receiver routing number and the item text as the branch name.
        /// </summary>
        private void loadBranches(string selectedBranchRt = "")
        {
            var branches = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);

            DropDownListBranch.DataSource = branches;
            DropDownListBranch.DataBind();

            // When a routing number is given it is preselected, which happens when an existing
            // item is loaded. If the number is not in the bound list, the assignment can throw,
            // and LoadItemDetails turns that into its bank-info error.
            if (!String.IsNullOrEmpty(selectedBranchRt)) DropDownListBranch.SelectedValue = selectedBranchRt;
            else
            {
                DropDownListBranch.Focus();
            }

        }

        /// <summary>
        /// A new bank choice rebinds branches with nothing preselected, so focus moves to the
        /// branch list.
        /// </summary>
        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// Convert.ToInt64 returns 0 for a null string and throws on empty, non-numeric or
        /// out-of-range text. The catch maps those cases to 0 too, so "", "12x" and a 25-digit
        /// value all mean "no item".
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

        /// <summary>
        /// Guards the item first and throws with a user-facing message if it is not outward, not in
        /// Remake status or not from the user's branch. Only after that does it fill the form and
        /// show the delete button.
        /// </summary>
        private void LoadItemDetails(EdrBatchOut item)
        {
            if (item.ItemType != (int)BatchType.OUTWARD)
                throw new Exception("Item type should be 'Outward'");

            if (item.ItemType == (int)BatchType.OUTWARD && item.Status != (int)OutItemStatus.REMAKE)
                throw new Exception("Item status should be 'Remake'");

            // BranchId is the value inherited from SecuredPage for the signed-in user; an item
            // from another branch is never shown.
            if (item.BranchId != BranchId)
                throw new Exception("Not an Item of this Branch");

            btnDeleteItem.Visible = true;

            // The amount is turned into text with the current culture's decimal format.
            tbAmount.Text = item.Amount + "";

            // The extra row holding the emails may be missing, in which case both email boxes are
            // left blank.
            var extraData = outRepo.GetEdrOutExtraItemById(item.EdrOutId);
            if (item.ItemType == (int)BatchType.OUTWARD)
            {
                tbRcvAccountNum.Text = item.ReceiverAccount;
                tbRcvName.Text = item.ReceiverName;
                tbSenderAcc.Text = item.SenderAccount;
                tbSenderName.Text = item.SenderName;
                tbSenderEmail.Text = extraData?.SenderEmail ?? "";
                tbReceiverEmail.Text = extraData?.ReceiverEmail ?? "";
            }

            tbsettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
                
            txtPurpose.Text = item.Purpose;

            // Both name panels are opened so the stored names show without running the account
            // lookup again.
            panelRecvName.Visible = panelSenderName.Visible = true;

            // These assignments sit outside the try below. A stored currency or priority that is
            // not in its list therefore surfaces as its own exception message in Page_Load.
            ddlCurrency.SelectedValue = item.Currency;
            ddlPriority.SelectedValue = item.ServiceLevel;

            // The bank has to be selected first, because loadBranches filters on
            // DropDownListBank.SelectedValue before it preselects the stored routing number.
            try
            {
                DropDownListBank.SelectedValue = item.OtherBankCode;
                loadBranches(item.OtherRoutingNo);
            }
            catch (Exception)
            {
                // Whatever went wrong, whether the bank code or the routing number was not found,
                // the user sees only this generic message.
                throw new Exception($"Could not Load Receiver Bank Info");
            }

        }

        /// <summary>
        /// One panel serves both errors and success notices; passing false hides it and clears the
        /// text.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        /// <summary>
        /// Handles both create and remake. Every input check comes before the first T24 call, and
        /// any message thrown here ends in the outer catch, which displays it.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");
                DateTime settleDate = default(DateTime).getDateFromString(tbsettDate.Text);
                // Only a date earlier than today is refused; today itself is accepted. If today is
                // the 10th, an entered 09/.. date is rejected and 10/.. passes.
                if (DateTime.Now.Date > settleDate.Date) throw new Exception("Invalid Settlement Date");

                if (DropDownListBranch.SelectedValue == "0")
                    throw new Exception("Mandatory Field Missing: Receiving Branch");

                // The branch name and routing number are checked as a pair by CheckRecvBranch
                // below, after the routing number's check digit passes.
                string otherBranch = DropDownListBranch.SelectedItem.Text;
                string otherBranchRoutingNo = DropDownListBranch.SelectedValue;

                if (string.IsNullOrWhiteSpace(otherBranchRoutingNo) || string.IsNullOrWhiteSpace(otherBranch))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

                if (!DALUtilities.VerifyCheckDigit(otherBranchRoutingNo))
                {
                    throw new Exception("Invalid Receiver Routing No: " + otherBranchRoutingNo);
                }
           
                bool rcvBranchValid = outRepo.CheckRecvBranch(otherBranchRoutingNo, otherBranch);
                if (!rcvBranchValid) throw new Exception($"Invalid Receiver Branch Name and/or Routing No: ");

                decimal amount;
                try
                {
                    // Round avoid input Of USD 1,000,000,000.483218 ===> it will return 1,000,000,000.48 and will not continue to SQL
                    amount = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
                }
                catch
                {
                    // Convert will fail if input "1e26"
                    throw new Exception("Amount Field was not in a correct format.");
                }
                // Rounding comes first, so an input of 0.004 becomes 0.00 and is refused here.
                if (amount <= 0) throw new Exception("Invalid Amount: must be > 0");

                if (amount < Utilities.Settings.GetCurrencyLimit(ddlCurrency.SelectedValue))
                    throw new Exception("Amount is lower than minimum limit: " + Utilities.Settings.GetCurrencyLimit(ddlCurrency.SelectedValue));
                // The maker limit is looked up per currency for this user. An amount equal to the
                // limit is allowed; one cent above it is refused.
                var makerLimitValue = UserLimitValue(ddlCurrency.SelectedValue).MakerLimit;
                if (amount > makerLimitValue) throw new Exception($"Make Limit Exceeded! Limit: {makerLimitValue} {ddlCurrency.SelectedValue}");

                if (string.IsNullOrWhiteSpace(tbSenderAcc.Text))
                    throw new Exception("Required Field Missing: Sender Account No");

                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");

                // Both names must be non-blank and match the configured name pattern.
                Regex regexName = new Regex(Utilities.Settings.RegexForName);

                if (string.IsNullOrWhiteSpace(tbSenderName.Text) || !regexName.IsMatch(tbSenderName.Text))
                    throw new Exception("Empty or Invalid: Sender Name");

                // A blank email is allowed. Any other text, including spaces only, must pass
                // IsValidEmail.
                if (!string.IsNullOrEmpty(tbSenderEmail.Text) && !tbSenderEmail.Text.IsValidEmail())
                    throw new Exception("Invalid Sender Email Address.");

                if (string.IsNullOrWhiteSpace(tbRcvName.Text) || !regexName.IsMatch(tbRcvName.Text))
                    throw new Exception("Empty or Invalid: Receiver Name");

                if (!string.IsNullOrEmpty(tbReceiverEmail.Text) && !tbReceiverEmail.Text.IsValidEmail())
                    throw new Exception("Invalid Receiver Email Address.");

                Regex regexPurpose = new Regex(Utilities.Settings.RegexForPurpose);
                if (string.IsNullOrWhiteSpace(txtPurpose.Text) || !regexPurpose.IsMatch(txtPurpose.Text))
                    throw new Exception("Empty or Invalid: Purpose");

                // The branch's CBS id is needed for the parking-account lookup and for every T24
                // call below.
                var branch = branchRepository.GetBranchById(BranchId);
                if (branch == null || branch.BranchIdCbs == null)
                    throw new Exception("BranchIdCbs or GLAccount not found");

                // The parking account depends on both the currency and the CBS branch; with no
                // match, nothing is sent.
                string hoAccount = Utilities.Settings.GetHoParkingAcc(ddlCurrency.SelectedValue, branch.BranchIdCbs);
                if (hoAccount == null)
                    throw new Exception("HO Parking Account not found for " + ddlCurrency.SelectedValue);

                // The application-wide bank detail map is keyed by bank code. A missing own-bank
                // entry throws KeyNotFoundException, which is shown by the outer catch. Only the
                // first three characters of its routing number are passed to CreateEdrOutward.
                var bankDets = (Dictionary<string, Core.DAL.Entities.BankDetail>)Application["bank_details"];
                string ownBankRt = bankDets[Utilities.Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);

                // The charge flag comes from the sender account and is passed unchanged to every
                // FundTransfer call.
                bool chargeable = accRepo.IsChargeApplicable(tbSenderAcc.TrimmedText());

                // 0 from the hidden field selects the create path; any other id selects the remake
                // path after the return below.
                long id = GetIdFromHiddenField();
                if (id == 0)
                {


                    try
                    {
                        // Runs before any row exists, so a failure here stops with nothing written
                        // to the database. The reference is 14 timestamp digits plus a 4-digit
                        // random number, 18 characters in all. "temp" fills the slot where the
                        // second call passes the TransactionId.
                        var resFirst = T24.FundTransfer(Utilities.Settings.T_FtVersionAuth, "0",
                            tbSenderAcc.TrimmedText(), // Cr Account 
                            hoAccount, // Dr Account
                            DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999)),
                            branch.BranchIdCbs, ddlCurrency.SelectedValue, amount.ToString("0.00"), // Branch Id; Currency
                            String.IsNullOrWhiteSpace(txtPurpose.Text) ? "RTGS" : txtPurpose.Text.subStringOurs(16),
                            null, true, chargeable, // password; fundReq; charge
                            "temp", DropDownListBank.SelectedItem.Text, otherBranch, // Inter-bank details
                            tbRcvAccountNum.TrimmedText(), tbRcvName.TrimmedText(), false); // Receiver Info

                        // Payment from  Outward A/C to Ho Parking
                        if (!resFirst.Success)
                            throw new Exception($"Acc to Ho Parking-0 Failed::{resFirst.ErrorMessage}");
                    }
                    catch (Exception ex)
                    {
                        // Only the message is kept, and it reaches the user through the outer
                        // catch.
                        throw new Exception(ex.Message);
                    }

                    // The new row starts in CREATED status. CategoryPurpose is the Rtgs code
                    // left-padded to three digits, so a code of 7 would become "007". Purpose uses
                    // the same expression that was sent to T24.
                    var item = new EdrOut
                    {
                        Amount = amount, Currency = ddlCurrency.SelectedValue, ItemType = (int)BatchType.OUTWARD,
                        Status = (int)OutItemStatus.CREATED,
                        CategoryPurpose = ((int) TransactionCode.Rtgs).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = ddlPriority.SelectedValue, LocalInstrument = (int) InOut.Outward,
                        CreationDate = DateTime.Now, SettlementDate = settleDate, OtherBranch = otherBranchRoutingNo,
                        ReceiverAccount = tbRcvAccountNum.TrimmedText(), ReceiverName = tbRcvName.Text,
                        OwnBranch = BranchId, SenderName = tbSenderName.Text,
                        SenderAccount = tbSenderAcc.TrimmedText(),
                        AdviceNo = 1, MakerName = UserName,
                        Purpose = string.IsNullOrWhiteSpace(txtPurpose.Text) ? "RTGS" : txtPurpose.Text.subStringOurs(16)
                    };

                    // The created item supplies the EdrOutId and TransactionId used by every step
                    // below.
                    var createdItem = outRepo.CreateEdrOutward(item, ownBankRt);
                    if (createdItem == null)
                        throw new Exception("Item Creation Failed.");

                    // From here on any exception deletes the new row in the catch below.
                    try
                    {
                        outRepo.AddOrUpdateEdrOutExtraData(createdItem.EdrOutId, 
                            tbSenderEmail.Text.Trim(), tbReceiverEmail.Text.Trim());

                        // The stored TransactionId is used as the reference and also fills the
                        // slot that held "temp" before. The T24TxId returned here is saved as
                        // CbsTxIdParking, which the remake and delete paths later pass to
                        // DelRevAuth.
                        var resLast = T24.FundTransfer(Utilities.Settings.T_FtVersionAuth, "1",
                            tbSenderAcc.TrimmedText(), // Cr Account
                            hoAccount, // Dr Account
                            createdItem.TransactionId,
                            branch.BranchIdCbs, ddlCurrency.SelectedValue, amount.ToString("0.00"), // Branch Id; Currency
                            createdItem.Purpose,
                            null, true, chargeable,
                            createdItem.TransactionId,
                            DropDownListBank.SelectedItem.Text, otherBranch, // Inter-bank details
                            tbRcvAccountNum.TrimmedText(), tbRcvName.TrimmedText(), false); // Receiver Info

                        // Payment from  Outward A/C to Ho Parking
                        if (!resLast.Success)
                            throw new Exception($"Acc to Ho Parking-1 Failed::{resLast.ErrorMessage}");

                        // Repository failures are read from IsError and Message after each call
                        // rather than caught as exceptions.
                        outRepo.UpdateEdrOutCbsTxIdParking(createdItem.EdrOutId, resLast.T24TxId);

                        if (outRepo.IsError)
                        {
                            // The row is removed below, so the transfer it would have held is deleted back in T24.
                            var delBack = T24.DelRevAuth("D", createdItem.TransactionId, branch.BranchIdCbs, resLast.T24TxId);
                            throw new Exception("Update T24TxId Failed:" + outRepo.Message + (delBack.Success ? "" : " Failed to Delete back T24 Tx:: " + delBack.ErrorMessage));
                        }

                        // Records the sender account with the mobile number from the account
                        // lookup. A failure here only changes the success text; the item and its
                        // T24 transaction stay.
                        accRepo.InsertAccount(tbSenderAcc.TrimmedText(), lbMobileNo.Text);
                        if (accRepo.IsError)
                        {
                            showBatchMessage(true, "Item Creation Successful with T24 but SMS failed. " + resLast.T24TxId);
                        }
                        else
                        {
                            showBatchMessage(true, "Item Creation Successful with T24 Tx and SMS. " + resLast.T24TxId);
                        }

                        // Clearing leaves the hidden field empty, so the next submit creates
                        // another new item.
                        ClearItemDetails();
                        // Make an Entry for Log
                        try
                        {
                            logRepo.AddLog($"New: ID:{createdItem.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}", ActionType.BATCH, UserName);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                    }
                    catch (Exception ex)
                    {
                        // If the row cannot be removed, the message is marked FATAL and an error
                        // log entry is attempted with its id and amount.
                        outRepo.DeleteEdrOutItem(createdItem.EdrOutId);
                        if (outRepo.IsError)
                        {
                            showBatchMessage(true,
                                $"FATAL: Item Deletion (T24 Failure)::ID:{createdItem.EdrOutId}::{outRepo.Message}");
                            // Make an Entry for Log
                            try
                            {
                                logRepo.AddLog($"Item Deletion (T24 Failure): ID:{createdItem.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}", ActionType.ERROR, UserName);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                        else
                        {
                            showBatchMessage(true, "Item Creation Failed (T24):: " + ex.FullMessage());
                        } 
                    }

                    // The return keeps the create path from falling through into the remake code
                    // below.
                    return;
                }

                // Editing an Item

                // Everything is all right with the input before editing 

                EdrOut edrItem = outRepo.GetEdrOutById(id);
                // These checks repeat LoadItemDetails on the postback, so the item's type, status
                // and branch are read fresh before anything is sent.
                if (edrItem.ItemType != (int)BatchType.OUTWARD)
                    throw new Exception("Item type should be 'Outward'");

                if (edrItem.Status != (int)OutItemStatus.REMAKE)
                    throw new Exception("Item status should be 'Remake'");

                if (edrItem.OwnBranch != BranchId)
                    throw new Exception("Not an Item of this Branch");

                try
                {
                    // Uses a fresh timestamp reference and passes the existing TransactionId.
                    // Unlike create, the full purpose text is sent, or "Empty" when it is blank.
                    var resFirst = T24.FundTransfer(Utilities.Settings.T_FtVersionAuth, "0",
                        tbSenderAcc.TrimmedText(), // Cr Account
                        hoAccount, // Dr Account
                        DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999)),
                        branch.BranchIdCbs, ddlCurrency.SelectedValue, amount.ToString("0.00"), // Branch Id; Currency
                        string.IsNullOrWhiteSpace(txtPurpose.Text) ? "Empty" : txtPurpose.Text, null, true, chargeable,
                        edrItem.TransactionId,
                        DropDownListBank.SelectedItem.Text, otherBranch, // Inter-bank details
                        tbRcvAccountNum.TrimmedText(), tbRcvName.TrimmedText(), false); // Receiver Info
                    // Payment from  Outward A/C to Ho Parking
                    if (!resFirst.Success)
                        throw new Exception($"Acc to Ho Parking-0 Failed::{resFirst.ErrorMessage}");
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
                // Delete from T24
                var delT24Res = T24.DelRevAuth("D", edrItem.TransactionId, branch.BranchIdCbs, edrItem.CbsTxIdParking);
                if (!delT24Res.Success)
                    throw new Exception($"Failed to Delete T24 Tx::{delT24Res.ErrorMessage}"); 

                // Rewrites the item with the new values and CREATED status. Purpose becomes "N/A"
                // when blank, and the account and name fields are passed untrimmed.
                outRepo.UpdateEdrOut(id, amount, ddlCurrency.SelectedValue, (int)BatchType.OUTWARD,
                    (int)OutItemStatus.CREATED, ((int)TransactionCode.Rtgs).ToString("D").PadLeft(3, '0'), ddlPriority.SelectedValue,
                    (int)InOut.Outward, DateTime.Now, settleDate, otherBranchRoutingNo, tbRcvAccountNum.Text, tbRcvName.Text, BranchId, tbSenderName.Text,
                    tbSenderAcc.Text,
                    UserName, string.IsNullOrWhiteSpace(txtPurpose.Text) ? "N/A" : txtPurpose.Text, null);

                // A failed update stops before the "1" transfer, and the outer catch shows the
                // repository message.
                if (outRepo.IsError) throw new Exception(outRepo.Message);

                try
                {
                    // The reference is the item's TransactionId followed by a random 4-digit
                    // number, drawn again for each remake.
                    var resLast = T24.FundTransfer(Utilities.Settings.T_FtVersionAuth, "1",
                        tbSenderAcc.TrimmedText(), // Cr Account
                        hoAccount, // Dr Account
                        edrItem.TransactionId + (new Random().Next(1000, 9999)),
                        branch.BranchIdCbs, ddlCurrency.SelectedValue, amount.ToString("0.00"), // Branch Id; Currency
                        edrItem.Purpose,
                        null, true, chargeable,
                        edrItem.TransactionId,
                        DropDownListBank.SelectedItem.Text, otherBranch, // Inter-bank details
                        tbRcvAccountNum.TrimmedText(), tbRcvName.TrimmedText(), false); // Receiver Info
                    // Payment from  Outward A/C to Ho Parking
                    if (!resLast.Success)
                        throw new Exception($"Acc to Ho Parking-1 Failed::{resLast.ErrorMessage}");

                    // The new T24 id replaces the parking id that was deleted above.
                    outRepo.UpdateEdrOutCbsTxIdParking(edrItem.EdrOutId, resLast.T24TxId);

                    if (outRepo.IsError)
                    {
                        // The item is marked deleted below, so the new transfer is deleted back in T24.
                        var delBack = T24.DelRevAuth("D", edrItem.TransactionId, branch.BranchIdCbs, resLast.T24TxId);
                        throw new Exception("Update T24TxId Failed:" + outRepo.Message + (delBack.Success ? "" : " Failed to Delete back T24 Tx:: " + delBack.ErrorMessage));
                    }

                    // Clearing the form does not reset the hidden field, so a further submit from
                    // this page takes the remake path for the same id again.
                    showBatchMessage(true,
                        "Item Updated Successfully and Sent to Checker with T24 Tx:" + resLast.T24TxId);

                    ClearItemDetails();
                    // Make an Entry for Log
                    try
                    {
                        logRepo.AddLog($"Update: ID:{id}, Amount:{amount} {ddlCurrency.SelectedValue}", ActionType.BATCH, UserName);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
                catch (Exception ex)
                {
                    // On failure the item is marked deleted, as its old parking transaction has
                    // already been removed.
                    outRepo.UpdateEdrOutStatusById(edrItem.EdrOutId, OutItemStatus.COMPLETED_DELETED);
                    // If even the status change fails, the message is marked FATAL and an error
                    // log entry is attempted.
                    if (outRepo.IsError)
                    {
                        showBatchMessage(true,
                            $"FATAL: Item Deletion (T24 Failure)::ID:{edrItem.EdrOutId}::{outRepo.Message}");
                        // Make an Entry for Log
                        try
                        {
                            logRepo.AddLog($"Item Deletion (T24 Failure): ID:{edrItem.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}",
                                ActionType.ERROR, UserName);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                    else
                    {
                        showBatchMessage(true, "Item Remake Failed (T24):: " + ex.Message);
                    }  
                }
            }
            catch (Exception exception)
            {
                // Collects every validation, lookup and rethrown T24 error from the steps above
                // and shows its message.
                showBatchMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Resets the entry fields, the balance and mobile labels, and the bank choice to the
        /// placeholder, and empties the branch list. Currency, priority, settlement date and the
        /// hidden id are left as they were.
        /// </summary>
        private void ClearItemDetails()
        {
            tbAmount.Text = "";
            tbRcvAccountNum.Text = tbRcvName.Text = tbSenderName.Text = tbSenderAcc.Text = txtPurpose.Text = "";
            labelBalance.Text = "";
            lbMobileNo.Text = "";
            tbSenderEmail.Text = tbReceiverEmail.Text = "";
            DropDownListBank.SelectedIndex = 0;
            DropDownListBranch.Items.Clear();
        }

        /// <summary>
        /// Looks up the sender account in T24 and fills the name, balance, mobile number and email.
        /// The mobile number later goes to InsertAccount when an item is created. On failure only
        /// the name and balance are cleared.
        /// </summary>
        protected void OnClickGetInfo(object sender, EventArgs e)
        {
            GetAccResponse info = T24.GetAccount(tbSenderAcc.TrimmedText());
            if (!info.Success)
            {
                showBatchMessage(true, info.ErrorMessage);
                tbSenderName.Text = labelBalance.Text = "";
                return;
            }

            showBatchMessage(false, "");
            tbSenderName.Text = info.Name;
            labelBalance.Text = info.Balance + " " + info.Currency;
            lbMobileNo.Text = info.MobileNo;
            tbSenderEmail.Text = info.Email;
        }

        /// <summary>
        /// Does nothing without an item id. Otherwise it requires the user's branch, ownership and
        /// Remake status before touching T24.
        /// </summary>
        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            long id = GetIdFromHiddenField();
            if (id == 0) return;

            try
            {
                var branch = branchRepository.GetBranchById(BranchId);
                if (branch == null || branch.BranchIdCbs == null)
                    throw new Exception("BranchIdCbs not found");

                EdrOut edrItem = outRepo.GetEdrOutById(id);
                if (edrItem == null || edrItem.OwnBranch != BranchId)
                    throw new Exception("Not an Item of this Branch");

                if (edrItem.Status != (int)OutItemStatus.REMAKE)
                    throw new Exception("Item status should be 'Remake'");

                // Delete from T24
                var delT24Res = T24.DelRevAuth("D", edrItem.TransactionId, branch.BranchIdCbs, edrItem.CbsTxIdParking);
                if (!delT24Res.Success)
                    throw new Exception($"Failed to Delete T24 Tx::{delT24Res.ErrorMessage}"); 

                outRepo.UpdateEdrOutStatusById(edrItem.EdrOutId, OutItemStatus.COMPLETED_DELETED);

                // The core-system deletion has already happened here, so a failed status update is
                // flagged FATAL and logged for manual follow-up, and the success message below is
                // skipped.
                if (outRepo.IsError)
                {
                    showBatchMessage(true,
                        $"FATAL: Status Update Failed ( after T24 Delete)::ID:{edrItem.EdrOutId}::{outRepo.Message}");
                    // Make an Entry for Log
                    try
                    {
                        logRepo.AddLog($"Item Status Update (after T24 Delete): ID:{edrItem.EdrOutId}, Amount:{edrItem.Amount} {edrItem.Currency}",
                            ActionType.ERROR, UserName);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    return;
                }

                // The reported id is the parking transaction that was just deleted in T24.
                showBatchMessage(true, "Item Deletion Successful including T24 Tx:" + edrItem.CbsTxIdParking);
                ClearItemDetails();
                // Make an Entry for Log
                try
                {
                    logRepo.AddLog($"Delete: ID:{edrItem.EdrOutId}, Amount:{edrItem.Amount} {edrItem.Currency}", ActionType.BATCH, UserName);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            catch (Exception exception)
            {
                // Every failure on this path, including the branch, ownership and status checks,
                // is prefixed with the same T24 wording.
                showBatchMessage(true, "Item Deletion Failed (T24):: " + exception.Message);
            }
        }
    }
}
