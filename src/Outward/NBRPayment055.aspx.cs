/*
 * A Web Forms page on which a branch user makes, remakes or deletes an outward item of the NBR
 * payment category, stored as an EdrBatchOut/EdrOut record through OutwardTransRepo. The hidden
 * field hfEdrOutId carries the item id across postbacks. An empty or unparsable value means
 * "create", and a positive id means "update or delete". Each update or delete re-checks the stored
 * item with EnsureEditableItem. Before anything is saved, btCreateItem validates the form and
 * joins five customs fields with single spaces into RemittanceInfo. LoadItemDetails splits that
 * string back into the fields when an item is opened for remake.
 */
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using Core.DAL.Entities.QuaneTec;
using System.DirectoryServices.Protocols;
using Newtonsoft.Json;

namespace RtgsWeb.Outward
{
    public partial class NBRPayment055 : SecuredPage
    {
        private readonly Core.DAL.Repo.OutwardTransRepo outRepo = new Core.DAL.Repo.OutwardTransRepo();
        private readonly Core.DAL.Repo.LogRepository logRepo;
        private readonly Core.DAL.Repo.BranchRepo branchRepository;
        
        protected NBRPayment055()
        {
            // Field initializers run before this body, so outRepo.DB already exists here. Sharing
            // it means the log and branch repositories work on the same DB object as the outward
            // repository.
            logRepo = new Core.DAL.Repo.LogRepository { DB = outRepo.DB };
            branchRepository = new Core.DAL.Repo.BranchRepo { DB = outRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request. Later postbacks keep what the controls
            // restore, so this block must not re-run and overwrite user input.
            if (!IsPostBack)
            {
                loadBanks();
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                
                showBatchMessage(false, "");
                ClearItemDetails();
                // Today is the default, which is also the earliest date btCreateItem accepts. The
                // dd/MM/yyyy format matches the one LoadItemDetails writes.
                tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");

                string id = Request.QueryString.Get("id");
                if (!string.IsNullOrWhiteSpace(id))
                { 
                    try
                    {
                        // The id is stored before parsing so GetIdFromHiddenField does the
                        // conversion. A non-numeric id such as "abc" becomes 0 and is reported as
                        // "Invalid Id".
                        hfEdrOutId.Value = id;
                        long edrOutId = GetIdFromHiddenField();
                        if (edrOutId == 0) { throw new Exception("Invalid Id"); }
                        var item = outRepo.GetEdrBatchOutById(edrOutId);
                        if (item == null) { throw new Exception("Item Not Found with Id:" + edrOutId); }

                        // The category code is the enum's integer value as decimal text,
                        // left-padded with zeros to at least three characters; for example, 7
                        // would become "007". The same expression is used wherever the category is
                        // written or checked, so stored and compared values match.
                        if (item.CategoryPurpose != ((int)TransactionCodeRtgs.NbrPayment055).ToString("D").PadLeft(3, '0'))
                        {
                            throw new Exception("Not NBR Payment:" + edrOutId);
                        }

                        LoadItemDetails(item);
                    }
                    catch (Exception ex)
                    {
                        // A failure here only shows the message. Controls filled before the
                        // failure keep their values.
                        showBatchMessage(true, ex.Message);
                    }
                }
                else
                {
                    tbSenderAcc.MaxLength = 34;
                    tbRcvAccountNum.MaxLength = 34;
                    tbSenderName.MaxLength = 70;
                    tbRcvName.MaxLength = 70;
                    txtPurpose.MaxLength = 200;
                    tbBalance.Text = "";
                    lbAccOpMode.Text = "";
                    hfEdrOutId.Value = "";

                    btnDeleteItem.Visible = false;
                }
            }
        }

        /// <summary>
        /// "0" is the placeholder value. Each bank item shows "name - code" and carries the bank
        /// code, which loadBranches passes to the branch lookup.
        /// </summary>
        private void loadBanks() {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            var banks = branchRepository.GetAllBanks();
            foreach (Bank bank in banks)
            {
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }
        /// <summary>
        /// btCreateItem later takes the receiving branch name as the text before the last ':' of
        /// the selected branch item, and the routing number as its value.
        /// </summary>
        private void loadBranches() {
            var branches = branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = branches;
            DropDownListBranch.DataBind();
            DropDownListBranch.Focus();
        }
        
        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// Any conversion failure, including the empty string that ClearItemDetails leaves, yields
        /// 0. All callers treat 0 as "no stored item".
        /// </summary>
        private long GetIdFromHiddenField()
        {
            try {
                return Convert.ToInt64(hfEdrOutId.Value);
            }
            catch {
                return 0;
            }
        }

        /// <summary>
        /// The item is re-read from the repository rather than trusted from the form. It must be
        /// this category, an Outward item in Remake status, and belong to the user's BranchId.
        /// Otherwise an exception is thrown, and each caller's catch shows its message.
        /// </summary>
        private void EnsureEditableItem(long edrOutId)
        {
            var item = outRepo.GetEdrBatchOutById(edrOutId);
            if (item == null) { throw new Exception("Item Not Found with Id:" + edrOutId); }
            if (item.CategoryPurpose != ((int)TransactionCodeRtgs.NbrPayment055).ToString("D").PadLeft(3, '0'))
            { throw new Exception("Not NBR Payment:" + edrOutId); }
            if (item.ItemType != (int)ItemType.Outward || item.Status != (int)OutItemStatus.Remake)
            { throw new Exception("Item status should be 'Remake'"); }
            if (item.BranchId != BranchId)
            { throw new Exception("Not an Item of this Branch"); }
        }

        /// <summary>
        /// Two cases are accepted: Outward items in Remake status, and InwardReturn items in any
        /// status. For an InwardReturn item the id is cleared, so submitting creates a new outward
        /// item instead of updating it. Sender and receiver are also swapped, so the original
        /// sender becomes the new receiver.
        /// </summary>
        private void LoadItemDetails(EdrBatchOut item)
        {
            if (item.ItemType == (int)ItemType.Outward || item.ItemType == (int)ItemType.InwardReturn) { }
            else { throw new Exception("Item type should be 'Outward'"); }

            if (item.ItemType == (int)ItemType.Outward && item.Status != (int)OutItemStatus.Remake)
            { throw new Exception("Item status should be 'Remake'"); }

            if (item.BranchId != BranchId)
            { throw new Exception("Not an Item of this Branch"); }

            if (item.ItemType == (int)ItemType.InwardReturn) { hfEdrOutId.Value = ""; }            

            tbAmount.Text = Convert.ToString(item.Amount);
            tbBalance.Text = "";
            lbAccOpMode.Text = "";
            if (item.ItemType == (int)ItemType.Outward)
            {
                tbRcvAccountNum.Text = item.ReceiverAccount;
                tbRcvName.Text = item.ReceiverName;
                tbSenderAcc.Text = item.SenderAccount;
                tbSenderName.Text = item.SenderName;
                btnDeleteItem.Visible = true;
            }
            else if (item.ItemType == (int)ItemType.InwardReturn)
            {
                tbRcvAccountNum.Text = item.SenderAccount;
                tbRcvName.Text = item.SenderName;
                tbSenderAcc.Text = item.ReceiverAccount;
                tbSenderName.Text = item.ReceiverName;

                btnDeleteItem.Visible = false;
            }

            tbsettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
            txtPurpose.Text = item.Purpose;
            panelRecvName.Visible = panelSenderName.Visible = true;
            
            // A stored value missing from the list items makes the assignment throw. Page_Load's
            // catch then shows that message.
            ddlCurrency.SelectedValue = item.Currency;
            ddlPriority.SelectedValue = item.ServiceLevel;

            try
            {
                if (item.RemittanceInfo != null)
                {
                    // This expects the five space-separated parts btCreateItem writes. A string
                    // with only four parts fails at remInfo[4] after the first four boxes are
                    // filled, and surfaces as the generic parse message. Parts beyond five are
                    // ignored.
                    string[] remInfo = item.RemittanceInfo.Split(' ');
                    this.tb_CustomsOfficeCode.Text = remInfo[0];
                    this.tb_RegYear.Text = remInfo[1];
                    this.tb_RegNumber.Text = remInfo[2];
                    this.tb_DeclarantCode.Text = remInfo[3];
                    this.tb_CustomerMobileNumber.Text = remInfo[4];
                }
            }
            catch (Exception ex)
            {                
                throw new Exception("Could not parse NBR Payment Info");
            }
            
        }

        /// <summary>
        /// One panel serves both error and success messages; passing false hides it and clears the
        /// text.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure stops the save. Most failures throw
        /// to the catch at the end. The customs-field checks instead show their message and return,
        /// with the same visible effect.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");

                DateTime settlementDate = default(DateTime).getDateFromString(tbsettDate.Text);
                // Only dates are compared, so today passes and any earlier day fails.
                if (DateTime.Now.Date > settlementDate.Date) { throw new Exception("Invalid Settlement Date"); }

                if (DropDownListBranch.SelectedValue == "0") { throw new Exception("Mandatory Field Missing: Receiving Branch"); }

                string branchText = DropDownListBranch.SelectedItem.Text;
                // For example, item text "Main:X" gives the name "Main". Text without ':' makes
                // LastIndexOf return -1, and Substring throws into the catch.
                string receiverBranchName = branchText.Substring(0, branchText.LastIndexOf(':'));
                string receiverRoutingNo = DropDownListBranch.SelectedValue;
                if (string.IsNullOrWhiteSpace(receiverRoutingNo) || string.IsNullOrWhiteSpace(receiverBranchName)) { throw new Exception("Invalid Receiver Branch Name and/or Routing No: "); }

                if (!Core.Utilities.DALUtilities.VerifyCheckDigit(receiverRoutingNo)) { throw new Exception("Invalid Receiver Routing No: " + receiverRoutingNo); }

                // Routing number and branch name must pass both the check-digit test and this
                // repository match before the item can be saved.
                if (!outRepo.CheckRecvBranch(receiverRoutingNo, receiverBranchName))
                {
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
                }
                decimal amount = 0;
                // Only an amount that does not parse gets the format message; a non-positive one is
                // rejected after the try with its own message.
                try
                {
                    // With the default midpoint rounding, 12.345 becomes 12.34 and 10.005 becomes
                    // 10.00. The rounded value is the one checked and stored.
                    amount = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
        }
                catch { throw new Exception("Amount Field was not in a correct format."); }
                if (amount <= 0) { throw new Exception("Invalid Amount: must be > 0"); }

                // The limit is per currency, and an amount equal to it passes.
                decimal maxAllowedLimit = UserLimitValue(ddlCurrency.SelectedValue).MakerLimit;
                if (amount > maxAllowedLimit)
                {
                    throw new Exception("Make Limit Exceeded! Limit: " + maxAllowedLimit + " " + ddlCurrency.SelectedValue);
                }
                
                // Both names must be non-blank and match the configured pattern.
                var regexForName = new Regex(Settings.RegexForName);
                if (string.IsNullOrWhiteSpace(tbSenderName.Text) || !regexForName.IsMatch(tbSenderName.Text))
                { throw new Exception("Empty or Invalid: Sender Name"); } 
                if (string.IsNullOrWhiteSpace(tbRcvName.Text) || !regexForName.IsMatch(tbRcvName.Text))
                { throw new Exception("Empty or Invalid: Receiver Name"); } 

                if (string.IsNullOrWhiteSpace(tbSenderName.Text)) { throw new Exception("Required Field Missing: Sender Name"); }
                if (string.IsNullOrWhiteSpace(tbRcvName.Text)) { throw new Exception("Required Field Missing: Receiver Name"); }
                if (string.IsNullOrWhiteSpace(txtPurpose.Text)) { throw new Exception("Empty or Invalid: Purpose"); }

                if (Settings.OutwardBalanceCheck == true)
                {
                    // tbBalance is filled only by OnClickGetInfo. If no lookup was done, TryParse
                    // leaves 0, so any positive amount fails while the check is enabled.
                    decimal balance = 0; decimal.TryParse(tbBalance.TrimmedText(), out balance);
                    if (amount > balance)
                    {
                        throw new Exception("Not enough balance");
                    }
                }

                StringBuilder strRemInfo = new StringBuilder(0);
                // The first three characters of the own bank's routing number are passed to
                // CreateEdrOutward. A missing own-bank entry in the application dictionary throws
                // into the catch.
                string ownBankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);
                // This check enforces only a trimmed length of exactly 3 and the absence of
                // whitespace.
                if(this.tb_CustomsOfficeCode.TrimmedText().Length != 3 || Regex.Matches(this.tb_CustomsOfficeCode.TrimmedText(), @"[\s]").Count > 0) {
                    this.showBatchMessage(true, "Customs Office Code length must be 3 digits without space and character.");
                    return;
                }
                // Four characters that are all digits: each character must match [0-9], so "20a4"
                // fails.
                if(this.tb_RegYear.TrimmedText().Length != 4 || Regex.Matches(this.tb_RegYear.TrimmedText(), @"[0-9]").Count != 4 || Regex.Matches(this.tb_RegYear.TrimmedText(), @"[\s]").Count > 0) {
                    this.showBatchMessage(true, "Registration year length must be 4 digits without space and character.");
                    return;
                }
                // The registration number must be 1 to 12 characters with no whitespace; the
                // declarant code below follows the same rule with a limit of 18.
                if(this.tb_RegNumber.TrimmedText().Length > 12 || this.tb_RegNumber.TrimmedText().Length < 1 || Regex.Matches(this.tb_RegNumber.TrimmedText(), @"[\s]").Count > 0) {
                    this.showBatchMessage(true, "Registration Number is required and length must be within 12 digits without space.");
                    return;
                }
                if(this.tb_DeclarantCode.TrimmedText().Length > 18 || this.tb_DeclarantCode.TrimmedText().Length < 1 || Regex.Matches(this.tb_DeclarantCode.TrimmedText(), @"[\s]").Count > 0) {
                    this.showBatchMessage(true, "Declarant Code is required and length must be within 18 digits without space.");
                    return;
                }
                // The mobile number must be exactly 11 characters, all digits.
                if(this.tb_CustomerMobileNumber.TrimmedText().Length != 11 || Regex.Matches(this.tb_CustomerMobileNumber.TrimmedText(), @"[0-9]").Count != 11 || Regex.Matches(this.tb_CustomerMobileNumber.TrimmedText(), @"[\s]").Count > 0) {
                    this.showBatchMessage(true, "Cutomer Mobile Number length must be 11 digits without space and character.");
                    return;
                }
                // Each part was checked to hold no whitespace, so joining with single spaces lets
                // LoadItemDetails' Split(' ') recover exactly five parts in this order.
                strRemInfo.Append(this.tb_CustomsOfficeCode.TrimmedText()
                    + " " + this.tb_RegYear.TrimmedText()
                    + " " + this.tb_RegNumber.TrimmedText()
                    + " " + this.tb_DeclarantCode.TrimmedText()
                    + " " + this.tb_CustomerMobileNumber.TrimmedText());

                // 0 means a new item. A positive id is the item loaded through the query string
                // for remake.
                long edrOutId = this.GetIdFromHiddenField();
                if(edrOutId == 0) {
                    // A new item goes straight to MakeToCheck status, with the current user as
                    // maker and the current branch as OwnBranch.
                    EdrOut edrOut = new EdrOut {
                        Amount = amount,
                        Currency = this.ddlCurrency.SelectedValue,
                        ItemType = (int) ItemType.Outward,
                        Status = (int) OutItemStatus.MakeToCheck,
                        CategoryPurpose = ((int) TransactionCodeRtgs.NbrPayment055).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = this.ddlPriority.SelectedValue,
                        LocalInstrument = (int) LocalInstrumentEnum.CUSTOMER,
                        CreationDate = DateTime.Now,
                        SettlementDate = settlementDate,
                        OtherBranch = receiverRoutingNo,
                        ReceiverAccount = tbRcvAccountNum.Text,
                        ReceiverName = tbRcvName.Text,
                        OwnBranch = BranchId,
                        SenderName = tbSenderName.Text,
                        SenderAccount = tbSenderAcc.Text,
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = string.IsNullOrWhiteSpace(this.txtPurpose.Text) ? "empty" : this.txtPurpose.Text,
                        RemittanceInfo = strRemInfo.ToString()
                    };

                    // A null result is the repository's failure signal here.
                    var edrRes = outRepo.CreateEdrOutward(edrOut, ownBankRt);

                if (edrRes == null)
                {
                    throw new Exception("Item Creation Failed.");
                }
                try
                {
                    // A logging failure is swallowed so that a saved item is not reported as
                    // failed.
                    logRepo.AddLog(string.Format("New: ID:{0}, Amount:{1} {2}", edrRes.EdrOutId, amount, ddlCurrency.SelectedValue), ActionType.ItemOperationMaker, UserName);
                }
                catch { }
                showBatchMessage(true, "Item Creation Successful.");
                // Clearing also empties the hidden id, so the next submit creates a new item.
                ClearItemDetails();
            }
                    else {
                        // Re-checked because the hidden id comes back from the client and the
                        // item's status may have changed since it was loaded.
                        EnsureEditableItem(edrOutId);
                        outRepo.UpdateEdrOut(
                                edrOutId, amount, ddlCurrency.SelectedValue, (int) ItemType.Outward, (int) OutItemStatus.MakeToCheck, TransactionCodeRtgs.NbrPayment055.ToString("D").PadLeft(3, '0'), ddlPriority.SelectedValue, (int) LocalInstrumentEnum.CUSTOMER,
                                DateTime.Now, settlementDate, receiverRoutingNo, tbRcvAccountNum.Text, tbRcvName.Text,
                                BranchId, tbSenderName.Text, tbSenderAcc.Text, UserName, string.IsNullOrWhiteSpace(this.txtPurpose.Text) ? "N/A" : this.txtPurpose.Text, strRemInfo.ToString());


                        // UpdateEdrOut reports failure through IsError and Message, so it is
                        // turned into an exception for the shared catch.
                        if (outRepo.IsError) { throw new Exception(outRepo.Message); }
                        try
                        {
                            logRepo.AddLog(string.Format("Update: ID:{0}, Amount:{1} {2}", edrOutId, amount, ddlCurrency.SelectedValue), ActionType.ItemOperationMaker, UserName);
                        }
                        catch { }

                    showBatchMessage(true, "Item Updated Successfully and Sent to Checker.");
                    ClearItemDetails();
                }
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Only these fields and the hidden id are reset; the date, dropdowns and customs fields
        /// keep their values. With the id empty, a later delete click returns without doing
        /// anything.
        /// </summary>
        private void ClearItemDetails()
        {
            tbAmount.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvName.Text = "";
            tbSenderName.Text = tbSenderAcc.Text = txtPurpose.Text = "";
            tbBalance.Text = lbAccOpMode.Text = "";
            hfEdrOutId.Value = "";
        }

        /// <summary>
        /// A successful lookup writes the returned signature bytes into the temp image folder. The
        /// file name is the account number plus a timestamp to the second, and imgSign points at
        /// that file. The lookup also fills the sender name and the balance that btCreateItem
        /// compares against. On failure these fields are cleared and the default image is shown.
        /// </summary>
        protected void OnClickGetInfo(object sender, EventArgs e)
        {
            var response = RtgsWeb.Utilities.QuaneTec.GetInfo(tbSenderAcc.TrimmedText());

            if (response.Success)
            {
                if (response.Image != null)
                {
                    string imgName = response.AccNo + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                    File.WriteAllBytes(Path.Combine(Server.MapPath("~"), Settings.TempImageFolder, imgName), response.Image);
                    imgSign.Src = "/" + Settings.TempImageFolder + "/" + imgName;
                }
                else
                {
                    imgSign.Src = "/media/images/sign2.png";
                }
                tbSenderName.Text = response.Name;
                tbBalance.Text = response.Balance;
                lbAccOpMode.Text = string.Format("{0} Status: {1} Mob: {2}", response.OpMode, response.Status, response.Mobile);
                showBatchMessage(false, "");
            }
            else
            {
                showBatchMessage(true, response.ErrorMessage);
                tbSenderName.Text = tbBalance.Text = lbAccOpMode.Text = "";
                imgSign.Src = "/media/images/sign2.png";
            }
        }

        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            long edrOutId = GetIdFromHiddenField();
            // With no stored item there is nothing to delete, and no message is shown.
            if (edrOutId == 0) { return; }
            try
            {
                EnsureEditableItem(edrOutId);
                // Deletion only sets the status to Deleted; the record stays in place.
                outRepo.UpdateEdrOutStatusById(edrOutId, OutItemStatus.Deleted);
                if (outRepo.IsError)
                {
                    showBatchMessage(true, "Item Deletion Failed: ID:" + edrOutId + "::" + outRepo.Message);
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
