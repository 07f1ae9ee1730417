/*
 * Lets a branch user make a new outward customer credit item, change an outward item in Remake
 * status, or start a new outward item from an inward reject. The item being edited is carried
 * across postbacks in the hfEdrOutId hidden field. An empty or non-numeric value reads as 0 and
 * means "create", and any other value means "update that item". Page_Load fills the form through
 * LoadItemDetails. btCreateItem_Click validates every field and either creates or updates. Before
 * update and delete, GetEditableItem reads the item again and checks that it may still be changed.
 * OnClickGetInfo fills the sender name, balance and signature image from an account lookup, and
 * the balance check on save relies on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using Core.DAL.EFTModel;
using Core.DAL.Entities.QuaneTec;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public partial class EditItem055 : SecuredPage
    {
        readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        readonly LogRepository logRepo;
        readonly BranchRepo branchRepository;
        protected EditItem055()
        {
            // Both repositories share outRepo's DB object, so one data context serves the whole
            // request.
            logRepo = new LogRepository() { DB = outRepo.DB };
            branchRepository = new BranchRepo() { DB = outRepo.DB };
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loadBanks();
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                showBatchMessage(false, "");
                ClearItemDetails();
                tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                var id = Request.QueryString.Get("id");
                // Without an id the page is in create mode. These length limits are set only here,
                // and the delete button is hidden because there is nothing to delete.
                if (string.IsNullOrWhiteSpace(id))
                {
                    tbSenderAcc.MaxLength = 34;
                    tbRcvAccountNum.MaxLength = 34;
                    tbSenderName.MaxLength = 70;
                    tbRcvName.MaxLength = 70;
                    txtPurpose.MaxLength = 200;
                    this.tbBalance.Text = "";
                    this.lbAccOpMode.Text = "";
                    hfEdrOutId.Value = "";
                    btnDeleteItem.Visible = false;
                    return;
                }

                try
                {
                    hfEdrOutId.Value = id;
                    // The query-string id goes through the hidden field first, so a non-numeric id
                    // reads as 0 and is reported as "Invalid Id".
                    long batchId = GetIdFromHiddenField();
                    if (batchId == 0)
                        throw new Exception("Invalid Id");

                    EdrBatchOut currentItem = outRepo.GetEdrBatchOutById(batchId);
                    if (currentItem == null)
                        throw new Exception("Item Not Found with Id:" + batchId);
                    LoadItemDetails(currentItem);
                }
                catch (Exception ex)
                {
                    // Any load failure, including a wrong type, status or branch, is shown in the
                    // error panel.
                    showBatchMessage(true, ex.Message);
                }
            }
        }

        #region Control Events
        /// <summary>
        /// The placeholder entry has value "0". The bank code is the value that loadBranches uses
        /// to fetch branches.
        /// </summary>
        void loadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            var allBanks = branchRepository.GetAllBanks();
            foreach (var bank in allBanks)
            {
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }

        void loadBranches()
        {
            IQueryable<BranchDetails> branchList = branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = branchList;
            DropDownListBranch.DataBind();
            DropDownListBranch.Focus();
        }

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// Any conversion failure, such as an empty hidden field, yields 0, which every caller
        /// treats as "no existing item".
        /// </summary>
        long GetIdFromHiddenField()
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
        /// Accepts only REMIT_OUT items in Remake status, or INWARD_REJECT items, and only items of
        /// the current branch. Anything else throws for the caller to display.
        /// </summary>
        void LoadItemDetails(EdrBatchOut item)
        {
            if (item.ItemType != (int)EdrType.REMIT_OUT 
                && item.ItemType != (int)EdrType.INWARD_REJECT)
                throw new Exception("Item type should be 'Outward'");

            if (item.ItemType == (int)EdrType.REMIT_OUT && item.Status != (int)OutItemStatus.Remake)
                throw new Exception("Item status should be 'Remake'");

            if (item.BranchId != this.BranchId)
                throw new Exception("Not an Item of this Branch");

            // For an inward reject the hidden ID is cleared, so saving creates a new outward item
            // instead of updating the inward one.
            if (item.ItemType == (int)EdrType.INWARD_REJECT)
                hfEdrOutId.Value = "";

            tbAmount.Text = item.Amount.ToString();
            tbBalance.Text = "";
            lbAccOpMode.Text = "";
            if (item.ItemType == (int)EdrType.REMIT_OUT) //Outward
            {
                tbRcvAccountNum.Text = item.ReceiverAccount;
                tbRcvName.Text = item.ReceiverName;

                tbSenderAcc.Text = item.SenderAccount;
                tbSenderName.Text = item.SenderName;
                btnDeleteItem.Visible = true;
            }
            else if (item.ItemType == (int)EdrType.INWARD_REJECT)
            {
                // The inward item's parties are swapped: its sender becomes the receiver of the
                // new outward item, and its receiver becomes the sender.
                tbRcvAccountNum.Text = item.SenderAccount;
                tbRcvName.Text = item.SenderName;

                tbSenderAcc.Text = item.ReceiverAccount;
                tbSenderName.Text = item.ReceiverName;
                btnDeleteItem.Visible = false;
            }

            tbsettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
            txtPurpose.Text = item.Purpose;

            panelRecvName.Visible = panelSenderName.Visible = true;

            // Receiving bank and branch are not filled here. Setting SelectedValue to a value that
            // is not in the list throws, and Page_Load then shows that error.
            ddlCurrency.SelectedValue = item.Currency;
            ddlPriority.SelectedValue = item.ServiceLevel;
        }

        /// <summary>
        /// This is stricter than LoadItemDetails: only REMIT_OUT items in Remake status pass. It
        /// reads the item again at save or delete time, so a status change since the page loaded is
        /// caught.
        /// </summary>
        EdrBatchOut GetEditableItem(long batchId)
        {
            EdrBatchOut item = outRepo.GetEdrBatchOutById(batchId);
            if (item == null)
                throw new Exception("Item Not Found with Id:" + batchId);
            if (item.ItemType != (int)EdrType.REMIT_OUT || item.Status != (int)OutItemStatus.Remake)
                throw new Exception("Item status should be 'Remake'");
            if (item.BranchId != this.BranchId)
                throw new Exception("Not an Item of this Branch");
            return item;
        }

        void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");

                // The date comparison ignores the time of day, so today is accepted and any
                // earlier date is rejected.
                DateTime settDate = CommonExtensions.getDateFromString(default(DateTime), tbsettDate.Text);
                if (DateTime.Now.Date > settDate.Date)
                    throw new Exception("Invalid Settlement Date");

                if (DropDownListBranch.SelectedValue == "0")
                    throw new Exception("Mandatory Field Missing: Receiving Branch");

                string branchText = DropDownListBranch.SelectedItem.Text;
                // The branch name is the list text before its last colon; for example, "Main
                // Branch:123" gives "Main Branch". Text with no colon makes Substring throw, and
                // the outer catch shows that error.
                string branchName = branchText.Substring(0, branchText.LastIndexOf(':'));
                string rt = DropDownListBranch.SelectedValue;
                if (string.IsNullOrWhiteSpace(rt) || string.IsNullOrWhiteSpace(branchName))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

                if (!(rt.VerifyCheckDigit()))
                    throw new Exception("Invalid Receiver Routing No: " + rt);

                // The routing number and the branch name must match together in the repository,
                // not only pass the check digit.
                if (!outRepo.CheckRecvBranch(rt, branchName))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

                Decimal amount;
                try
                {
                    // Math.Round uses banker's rounding, so 100.005 becomes 100.00, while 100.015
                    // becomes 100.02.
                    amount = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);  
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
                if (amount <= 0)
                    throw new Exception("Invalid Amount: must be > 0");

                // The amount must not go above the user's maker limit for the chosen currency.
                // With a limit of 500000, an amount of 600000 is rejected.
                decimal makerLimit = UserLimitValue(ddlCurrency.SelectedValue).MakerLimit;
                if (amount > makerLimit)
                    throw new Exception("Make Limit Exceeded! Limit: " + makerLimit + " " + ddlCurrency.SelectedValue);

                if (string.IsNullOrWhiteSpace(tbSenderAcc.Text))
                    throw new Exception("Required Field Missing: Sender Account No");

                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");

                // The name pattern comes from settings and is applied to both the sender and the
                // receiver name.
                var n_reg = new Regex(Settings.RegexForName);
                if (string.IsNullOrWhiteSpace(tbSenderName.Text) || !(n_reg.IsMatch(tbSenderName.Text)))
                    throw new Exception("Empty or Invalid: Sender Name");

                if (string.IsNullOrWhiteSpace(tbRcvName.Text) || !(n_reg.IsMatch(tbRcvName.Text)))
                    throw new Exception("Empty or Invalid: Receiver Name");

                if (string.IsNullOrWhiteSpace(txtPurpose.Text))
                    throw new Exception("Empty or Invalid: Purpose");

                if (Settings.OutwardBalanceCheck)
                {
                    Decimal balance = 0;
                    // tbBalance is filled only by OnClickGetInfo. If it is empty or unparseable,
                    // TryParse leaves 0, so any positive amount fails until the account has been
                    // looked up.
                    Decimal.TryParse(tbBalance.TrimmedText(), out balance);
                    if (amount > balance)
                    {
                        throw new Exception("Not enough balance");
                    }
                }






                // The own bank's routing prefix is the first three characters of its routing
                // number, taken from the application-wide bank dictionary. A missing bank code
                // throws, and that error is shown.
                var ownbankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()]
                                             .RoutingNo.Substring(0, 3);

                long batchId = this.GetIdFromHiddenField();
                // A zero ID means create; otherwise the hidden field holds an existing Remake item
                // to update.
                if (batchId == 0)
                {
                    EdrOut edr = new EdrOut
                    {
                        Amount = amount,
                        Currency = this.ddlCurrency.SelectedValue,
                        ItemType = (int)EdrType.REMIT_OUT,  //Outward Edr
                        Status = (int)OutItemStatus.Created,
                        CategoryPurpose = ((int)TransactionCodeRtgs.InstitutionalCreditTransfer).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = this.ddlPriority.SelectedValue,
                        LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                        CreationDate = DateTime.Now,
                        SettlementDate = settDate,
                        OtherBranch = rt,

                        ReceiverAccount = tbRcvAccountNum.Text,
                        ReceiverName = tbRcvName.Text,
                        OwnBranch = BranchId,
                        SenderName = tbSenderName.Text,
                        SenderAccount = tbSenderAcc.Text,
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = (string.IsNullOrWhiteSpace(txtPurpose.Text) ? "empty" : txtPurpose.Text)
                    };

                    // The new item takes the Created status. CategoryPurpose is the enum's integer
                    // padded to three digits, so a value of 1 would give "001".
                    EdrOut querieditem = outRepo.CreateEdrOutward(edr, ownbankRt);
                    if (querieditem == null)
                        throw new Exception("Item Creation Failed.");
                    try
                    {
                        // A failed log write is ignored, so a saved item is still reported as a
                        // success.
                        logRepo.AddLog(string.Format("New: ID:{0}, Amount:{1} {2}", querieditem.EdrOutId, amount, ddlCurrency.SelectedValue), ActionType.RTGSEDR, UserName);
                    }
                    catch 
                    {
                    }
                    showBatchMessage(true, "Item Creation Successful.");
                    ClearItemDetails();
                }
                else
                {
                    // The returned item is not used. The call only throws when the item is no
                    // longer editable, and that happens before UpdateEdrOut runs.
                    GetEditableItem(batchId);
                    outRepo.UpdateEdrOut(batchId, amount, ddlCurrency.SelectedValue,
                        (int)EdrType.REMIT_OUT, (int)OutItemStatus.Created,
                        ((int)TransactionCodeRtgs.InstitutionalCreditTransfer).ToString("D").PadLeft(3, '0'), 
                        ddlPriority.SelectedValue, (int)LocalInstrumentEnum.CUSTOMER, DateTime.Now, settDate, rt,
                        tbRcvAccountNum.Text, tbRcvName.Text, BranchId, tbSenderName.Text,
                        tbSenderAcc.Text, UserName, (string.IsNullOrWhiteSpace(txtPurpose.Text) ? "N/A" : txtPurpose.Text), null
                        );

                    // UpdateEdrOut reports failure through IsError and Message, which are turned
                    // into an exception for the shared catch.
                    if (outRepo.IsError)
                        throw new Exception(outRepo.Message);

                    try
                    {
                        logRepo.AddLog(string.Format("Update: ID:{0}, Amount:{1} {2}", batchId, amount, ddlCurrency.SelectedValue), ActionType.RTGSEDR, UserName);
                    }
                    catch 
                    {
                    }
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
        /// Clearing hfEdrOutId too means the next save creates a new item rather than changing the
        /// one just saved.
        /// </summary>
        void ClearItemDetails()
        {
            tbAmount.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvName.Text = tbSenderName.Text = tbSenderAcc.Text = txtPurpose.Text = "";
            tbBalance.Text = lbAccOpMode.Text = "";
            hfEdrOutId.Value = "";
        }
        #endregion

        protected void OnClickGetInfo(object sender, EventArgs e)
        {
            // The lookup uses the trimmed sender account. On success the sender name, balance and
            // account details are filled, and the balance check in btCreateItem_Click uses them.
            GetAccResponse res = QuaneTec.GetInfo(tbSenderAcc.TrimmedText());
            if (res.Success)
            {
                string imgName;
                if (res.Image != null)
                {
                    // The signature image is written under the site root in the temp image folder,
                    // named as the account number followed by a yyyyMMddHHmmss timestamp, and the
                    // page then links to that path.
                    imgName = res.AccNo + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                    
                    File.WriteAllBytes(Path.Combine(Server.MapPath("~"), Settings.TempImageFolder,imgName), res.Image);
                    imgSign.Src = "/" + Settings.TempImageFolder + "/" + imgName;
                }
                else
                {
                    imgSign.Src = "/media/images/sign2.png";
                }

                this.tbSenderName.Text = res.Name;
                this.tbBalance.Text = res.Balance;
                this.lbAccOpMode.Text = string.Format("{0} Status: {1} Mob: {2}", res.OpMode, res.Status, res.Mobile);
                showBatchMessage(false, "");
            }
            else
            {
                // A failed lookup clears the name, balance and details, so the balance check fails
                // until a lookup succeeds.
                showBatchMessage(true, res.ErrorMessage);
                this.tbSenderName.Text = this.tbBalance.Text = this.lbAccOpMode.Text = "";
                imgSign.Src = "/media/images/sign2.png";
            }
        }


        /// <summary>
        /// Deletion only sets the status to Deleted, after GetEditableItem confirms that the item
        /// is a Remake outward item of this branch. With no ID it returns without any message.
        /// </summary>
        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            long batchId = this.GetIdFromHiddenField();
            if (batchId == 0)
                return;
            try
            {
                GetEditableItem(batchId);
                outRepo.UpdateEdrOutStatusById(batchId, OutItemStatus.Deleted);
                if (outRepo.IsError)
                {
                    showBatchMessage(true, "Item Deletion Failed: ID:" + batchId + "::" + outRepo.Message);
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
        protected void tbSenderAcc_OnTextChanged(object sender, EventArgs e)
        {
            string phone = tbSenderAcc.Text.Trim();
            // A trimmed 13-character entry gets three leading zeros to reach 16 characters:
            // "1234567890123" becomes "0001234567890123".
            if (phone.Length == 13)
            {
                tbSenderAcc.Text = "000" + phone;
            }
        }
    }
}
