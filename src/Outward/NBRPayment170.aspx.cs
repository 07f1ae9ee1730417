using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Entities.T24Entities;
using Core.DAL.Repo;
using Core.Utilities;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ActionType = Core.Utilities.ActionType;
using DALUtilities = Core.Utilities.DALUtilities;

namespace RtgsWeb.Outward
{
    using static RtgsWeb.Utilities.CommonExtensions;
    public partial class NBRPayment170 : SecuredPage
    {
        /// <summary>
        /// Created by its initializer, which runs before the constructor body, so its DB already
        /// exists when the constructor hands it to the other repositories.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;
        private readonly SettingsRepository settingsRepo;
        /// <summary>
        /// Each repository is pointed at outRepo's DB, so logs, branches, accounts, settings and
        /// outward items are all read and written through that single object.
        /// </summary>
        protected NBRPayment170()
        {
            logRepo = new LogRepository {DB = outRepo.DB};
            branchRepository = new BranchRepo { DB = outRepo.DB };
            accRepo = new AccountRepository { DB = outRepo.DB };
            settingsRepo = new SettingsRepository { DB = outRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks keep the controls' values and leave
            // the work to the button and list handlers.
            if (IsPostBack) return;
            // Any casing of "yes" in the StopOutward setting sends the user to the unauthorized
            // page before the form is built.
            var stopOutward = settingsRepo.GetSettingsValue(DALSettings.StopOutward);
            if (stopOutward.Equals("yES", StringComparison.OrdinalIgnoreCase))
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.StopOutward);
                return;
            }
            // Banks and currencies are bound first because ClearItemDetails selects the bank
            // placeholder by index and LoadItemDetails sets SelectedValue on these lists, which
            // needs their items in place.
            loadBanks();            
            ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();

            showBatchMessage(false, "");
            ClearItemDetails();
            // The default settlement date is today, in the same dd/MM/yyyy text form that
            // LoadItemDetails writes.
            tbsettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");

            // No id means a brand-new item; an id means an existing item to remake.
            var idParam = Request.QueryString.Get("id");
            if (string.IsNullOrWhiteSpace(idParam))
            {
                // These length limits are set only when the form is opened for a new item.
                tbSenderAcc.MaxLength = 34;
                tbRcvAccountNum.MaxLength = 34;
                tbSenderName.MaxLength = 70;
                tbRcvName.MaxLength = 70;
                txtPurpose.MaxLength = 200;
                // An empty hidden field makes GetIdFromHiddenField return 0 on submit, which
                // selects the create path and makes the delete handler return at once.
                hfEdrOutId.Value = "";
                btnDeleteItem.Visible = false;
                return;
            }
            try
            {
                // The id goes into the hidden field before it is checked, so it stays there even
                // if loading fails below; a later submit then takes the remake path, which repeats
                // its own checks on that id.
                hfEdrOutId.Value = idParam;
                // A non-numeric id also gives 0 and is rejected here.
                var itemId = GetIdFromHiddenField();
                if (itemId == 0) throw new Exception("Invalid Id");

                var item = outRepo.GetEdrBatchOutById(itemId);
                if (item == null)
                    throw new Exception("Item Not Found with Id:" + itemId);
                // The enum's numeric value is written as digits and left-padded to three
                // characters, e.g. a value of 5 gives "005", matching how the create and remake
                // paths store CategoryPurpose.
                if (item.CategoryPurpose != TransactionCodeRtgs.NBRPay170.ToString("D").PadLeft(3, '0'))
                    throw new Exception("Not NBR Payment:" + itemId);
                LoadItemDetails(item);
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message); // show the error message to user and return
            }
        }

        /// <summary>
        /// The "0" placeholder at index 0 is what ClearItemDetails returns to; each bank item shows
        /// "name - code" and carries the bank code as its value, which loadBranches then uses to
        /// fetch branches.
        /// </summary>
        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            foreach (Bank bank in branchRepository.GetAllBanks())
            {
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();
        }
        /// <summary>
        /// Rebinds the branch list for the currently selected bank; a given routing number is
        /// preselected when an item is loaded, and otherwise focus moves to the list so the user
        /// can choose.
        /// </summary>
        private void loadBranches(string selectedBranchRt = "")
        {
            var branches = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = branches;
            DropDownListBranch.DataBind();
            if (!string.IsNullOrEmpty(selectedBranchRt))
                DropDownListBranch.SelectedValue = selectedBranchRt;
            else DropDownListBranch.Focus();
        }
        /// <summary>
        /// Changing the bank always reloads the branches, dropping any earlier branch choice.
        /// </summary>
        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// Turns the hidden field into an id, with 0 standing for no item: an empty, non-numeric or
        /// out-of-range value makes Convert.ToInt64 throw, and the catch maps that to 0.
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

        // loads EDR Item and Batch Details by given Item Id
        private void LoadItemDetails(EdrBatchOut item)
        {
            // Only outward items in Remake status whose BranchId matches the page's BranchId may
            // be loaded; each failed check throws to Page_Load, which shows the message.
            if (item.ItemType != (int)ItemType.Outward)
                throw new Exception("Item type should be 'Outward'");
            if (item.ItemType == (int)ItemType.Outward && item.Status != (int)OutItemStatus.Remake)
                throw new Exception("Item status should be 'Remake'");
            if (item.BranchId != BranchId)
                throw new Exception("Not an Item of this Branch");

            // Loading an item is what makes the delete button available.
            btnDeleteItem.Visible = true;
            tbAmount.Text = item.Amount + "";
            var ext = outRepo.GetEdrOutExtraItemById(item.EdrOutId); // load extra data such as emails

            if (item.ItemType == (int)ItemType.Outward)
            {
                tbRcvAccountNum.Text = item.ReceiverAccount;
                tbRcvName.Text = item.ReceiverName;
                tbSenderAcc.Text = item.SenderAccount;
                tbSenderName.Text = item.SenderName;
                // ext is null when no extra data was stored, so both email fields fall back to
                // empty.
                tbSenderEmail.Text = ext?.SenderEmail ?? "";
                tbReceiverEmail.Text = ext?.ReceiverEmail ?? "";
            }

            tbsettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
            txtPurpose.Text = item.Purpose;
            panelRecvName.Visible = panelSenderName.Visible = true;

            // These two selections are not wrapped, so any exception from them reaches Page_Load
            // with its own message.
            ddlCurrency.SelectedValue = item.Currency;
            ddlPriority.SelectedValue = item.ServiceLevel;
            try
            {
                // The bank must be selected before loadBranches runs, because it queries branches
                // by the selected bank; a failure in either step is replaced by one generic
                // message.
                DropDownListBank.SelectedValue = item.OtherBankCode;
                loadBranches(item.OtherRoutingNo);
            }
            catch (Exception)
            {
                throw new Exception("Could not Load Receiver Bank Info");
            }
            try
            {
                // A null RemittanceInfo leaves the five customs fields as Page_Load cleared them.
                if (item.RemittanceInfo != null)
                {
                    // Splits on single spaces in the order the submit code joins them: office
                    // code, year, number, declarant code, mobile. E.g. "A B C D E" fills all five,
                    // while "A B C" throws IndexOutOfRangeException on data[3], reported as a
                    // parse failure; parts beyond the fifth are ignored.
                    var data = item.RemittanceInfo.Split(' ');
                    tb_CustomsOfficeCode.Text = data[0];
                    tb_RegYear.Text = data[1];
                    tb_RegNumber.Text = data[2];
                    tb_DeclarantCode.Text = data[3];
                    tb_CustomerMobileNumber.Text = data[4];
                }

            }
            catch (Exception)
            {
                throw new Exception("Could not parse NBR Payment Info");
            }
        }

        /// <summary>
        /// The same panel carries both errors and success notices; passing false with "" hides it.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Validation failures throw into the outer catch at the bottom, while the customs field
        /// checks show their message and return; no T24 call is made until every check has passed.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, ""); // hide any previous message
                #region Validate all inputs
                // Past dates are rejected by comparing date parts only, so today's date is
                // accepted.
                var dateSett = default(DateTime).getDateFromString(tbsettDate.Text);
                if (DateTime.Now.Date > dateSett.Date)
                    throw new Exception("Invalid Settlement Date");

                // A selected value of "0" counts as no branch chosen.
                if (DropDownListBranch.SelectedValue == "0")
                    throw new Exception("Mandatory Field Missing: Receiving Branch");
                string brName = DropDownListBranch.SelectedItem.Text;
                string brRtNew = DropDownListBranch.SelectedValue;
                if (string.IsNullOrWhiteSpace(brRtNew) || string.IsNullOrWhiteSpace(brName))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
                // The routing number must pass DALUtilities.VerifyCheckDigit and then match the
                // branch name through CheckRecvBranch.
                if (!DALUtilities.VerifyCheckDigit(brRtNew))
                    throw new Exception("Invalid Receiver Routing No: " + brRtNew);
                if (!outRepo.CheckRecvBranch(brRtNew, brName))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

                decimal amount;
                try
                {
                    // Rounds to two decimals, e.g. "100.456" becomes 100.46. The catch replaces
                    // every exception in this block, including the non-positive amount one, so any
                    // rejection shows the format message.
                    amount = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
                    if (amount <= 0) throw new Exception("Invalid Amount: must be > 0");
                }
                catch { throw new Exception("Amount Field was not in a correct format."); }


                // The maker limit for the selected currency caps a single item; an amount exactly
                // equal to the limit passes.
                var singleLimit = UserLimitValue(ddlCurrency.SelectedValue).MakerLimit;
                if (amount > singleLimit)
                    throw new Exception("Make Limit Exceeded! Limit: " + singleLimit + " " + ddlCurrency.SelectedValue);                
                if (string.IsNullOrWhiteSpace(tbSenderAcc.Text))
                    throw new Exception("Required Field Missing: Sender Account No");
                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");

                // Sender and receiver names must be non-blank and match the configured name
                // pattern; emails are optional but must pass IsValidEmail when given.
                var regExForName = new Regex(RtgsWeb.Utilities.Settings.RegexForName);
                if (string.IsNullOrWhiteSpace(tbSenderName.Text) || !regExForName.IsMatch(tbSenderName.Text))                
                    throw new Exception("Empty or Invalid: Sender Name");
                if (!string.IsNullOrEmpty(tbSenderEmail.Text) && !tbSenderEmail.Text.IsValidEmail())
                    throw new Exception("Invalid Sender Email Address.");
                if (string.IsNullOrWhiteSpace(tbRcvName.Text) || !regExForName.IsMatch(tbRcvName.Text))                
                    throw new Exception("Empty or Invalid: Receiver Name");
                if (!string.IsNullOrEmpty(tbReceiverEmail.Text) && !tbReceiverEmail.Text.IsValidEmail())
                    throw new Exception("Invalid Receiver Email Address.");

                // Purpose must be non-blank and match the configured purpose pattern.
                var regExForPurpose = new Regex(RtgsWeb.Utilities.Settings.RegexForPurpose);
                if (string.IsNullOrWhiteSpace(txtPurpose.Text) || !regExForPurpose.IsMatch(txtPurpose.Text))                
                    throw new Exception("Empty or Invalid: Purpose");

                // channel account fetch
                var myBranch = branchRepository.GetBranchById(BranchId);
                // The branch's BranchIdCbs is needed both to find the parking account and for
                // every T24 call below.
                if (myBranch == null || myBranch.BranchIdCbs == null)
                    throw new Exception("BranchIdCbs or GLAccount not found");
                // The parking account depends on both currency and branch; a null result stops the
                // submit before any transfer.
                var hoParkingAcc = RtgsWeb.Utilities.Settings.GetHoParkingAcc(ddlCurrency.SelectedValue, myBranch.BranchIdCbs);
                if (hoParkingAcc == null)
                    throw new Exception("HO Parking Account not found for " + ddlCurrency.SelectedValue);
                // end channel/session account fetch

                var ownBankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[RtgsWeb.Utilities.Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);                
                // ownBankRt, read just above from the application-wide bank_details dictionary, is
                // the first three characters of the own bank's routing number and is handed to
                // CreateEdrOutward; a missing key throws into the outer catch. Whether charges
                // apply is decided once from the sender account and passed to every transfer
                // below.
                var chargeApplicable = accRepo.IsChargeApplicable(tbSenderAcc.TrimmedText());

                #endregion Validate all inputs

                // 0 selects the create path, any other id the remake path.
                var itemId = GetIdFromHiddenField();

                string remittance_info = "";
                // Customs office code: 1 to 3 characters after TrimmedText, with no whitespace
                // inside.
                if (tb_CustomsOfficeCode.TrimmedText().Length > 3 || tb_CustomsOfficeCode.TrimmedText().Length < 1 || Regex.Matches(tb_CustomsOfficeCode.TrimmedText(), @"[\s]").Count > 0)
                {
                    showBatchMessage(true, "Customs Office Code length must be within 3 digits without space and character.");
                    return;
                }
                    
                // Registration year: exactly 4 characters, all of them 0-9, so "20a4" or "202"
                // fail; this guarantees that the Convert.ToInt32 below succeeds.
                if (tb_RegYear.TrimmedText().Length != 4 || Regex.Matches(tb_RegYear.TrimmedText(), @"[0-9]").Count != 4 || Regex.Matches(tb_RegYear.TrimmedText(), @"[\s]").Count > 0)
                {
                    showBatchMessage(true, "Registration year length must be 4 digits without space and character.");
                    return;
                }
                    
                // A year after the current one is rejected; earlier years are allowed.
                if (Convert.ToInt32(tb_RegYear.TrimmedText()) > DateTime.Now.Year)
                    throw new Exception("Registration year can not be greater than current year.");
                // Registration number 1 to 12 characters and declarant code 1 to 18 characters,
                // both without whitespace; neither is limited to digits.
                if (tb_RegNumber.TrimmedText().Length > 12 || tb_RegNumber.TrimmedText().Length < 1 || Regex.Matches(tb_RegNumber.TrimmedText(), @"[\s]").Count > 0)
                {
                    showBatchMessage(true, "Registration Number length must be within 12 digits without space.");
                    return;
                }
                if (tb_DeclarantCode.TrimmedText().Length > 18 || tb_DeclarantCode.TrimmedText().Length < 1 || Regex.Matches(tb_DeclarantCode.TrimmedText(), @"[\s]").Count > 0)
                {
                    showBatchMessage(true, "Declarant Code length must be within 18 digits without space.");
                    return;
                }
                // Mobile number: 1 to 11 characters, each one a digit, because the count of 0-9
                // matches must equal the length; e.g. "01234 567" or a 12-digit number fails.
                if (tb_CustomerMobileNumber.TrimmedText().Length > 11 || tb_CustomerMobileNumber.TrimmedText().Length < 1 || Regex.Matches(tb_CustomerMobileNumber.TrimmedText(), @"[0-9]").Count != tb_CustomerMobileNumber.TrimmedText().Length || Regex.Matches(tb_CustomerMobileNumber.TrimmedText(), @"[\s]").Count > 0)
                {
                    showBatchMessage(true, "Cutomer Mobile Number length must be within 11 digits without space and character.");
                    return;
                }
                // Joined with single spaces in the order LoadItemDetails splits them; this only
                // round-trips because each part was checked to hold no whitespace.
                remittance_info = tb_CustomsOfficeCode.TrimmedText() + " "+ tb_RegYear.TrimmedText() + " "+ tb_RegNumber.TrimmedText() + " "+ tb_DeclarantCode.TrimmedText() + " "+ tb_CustomerMobileNumber.TrimmedText() + "";

                if (itemId == 0)
                {
                    #region Validation of Parameters done. Call T24, Make Edr Entry and Update Everything.
                    // 1. Acc to HO Parking with STMT
                    try
                    {
                        // Step 0 runs before any EDR row exists, so a failure here leaves no item
                        // to undo. Its reference is the current time as yyyyMMddHHmmss followed by
                        // four random digits, since the digits are appended to the format string
                        // and DateTime formatting copies digits literally; the trace number is
                        // "temp".
                        var ft0 = RtgsWeb.Utilities.T24.FundTransfer(
                            RtgsWeb.Utilities.Settings.T_FtVersionAuth,
                            "0",
                            tbSenderAcc.TrimmedText(),
                            hoParkingAcc,
                            DateTime.Now.ToString("yyyyMMddHHmmss" + new Random().Next(1000, 9999)),
                            myBranch.BranchIdCbs,
                            ddlCurrency.SelectedValue,
                            amount.ToString("0.00"),
                            string.IsNullOrWhiteSpace(txtPurpose.Text) ? "RTGS" : txtPurpose.Text.subStringOurs(16),
                            t24TxId: null,
                            includeChargeParams: true,
                            chargeApplicable,
                            traceNo: "temp",
                            DropDownListBank.SelectedItem.Text, brName, tbRcvAccountNum.TrimmedText(),
                            tbRcvName.TrimmedText(),
                            isInward: false);
                        // A failed result ends in the outer catch with the T24 error message.
                        if (!ft0.Success) throw new Exception("Acc to Ho Parking-0 Failed::" + ft0.ErrorMessage);
                    }
                    catch (Exception ex)
                    {
                        // Rethrows with the message only, so the outer catch shows the same text.
                        throw new Exception(ex.Message);
                    }
                    // end Step.1

                    // Step.2 Make EDR Entry
                    var item = new EdrOut
                    {
                        Amount = amount,
                        Currency = ddlCurrency.SelectedValue,
                        ItemType = (int)ItemType.Outward,
                        Status = (int)OutItemStatus.Unauthorized,
                        CategoryPurpose = TransactionCodeRtgs.NBRPay170.ToString("D").PadLeft(3, '0'),
                        ServiceLevel = ddlPriority.SelectedValue,
                        LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                        CreationDate = DateTime.Now,
                        SettlementDate = dateSett,
                        OtherBranch = brRtNew,
                        ReceiverAccount = tbRcvAccountNum.TrimmedText(),
                        ReceiverName = tbRcvName.Text,
                        OwnBranch = BranchId,
                        SenderName = tbSenderName.Text,
                        SenderAccount = tbSenderAcc.TrimmedText(),
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = string.IsNullOrWhiteSpace(txtPurpose.Text) ? "RTGS" : txtPurpose.Text.subStringOurs(16),
                        RemittanceInfo = remittance_info
                    };
                    // The created entry supplies the EdrOutId and TransactionId used by every
                    // later step, and the item starts Unauthorized; null ends the submit before
                    // the step-1 transfer.
                    var edrOut = outRepo.CreateEdrOutward(item, ownBankRt);
                    if (edrOut == null)
                        throw new Exception("Item Creation Failed.");
                    #endregion

                    // From here on the EDR entry exists, so any failure lands in the catch below,
                    // which deletes it.
                    try
                    {
                        outRepo.AddOrUpdateEdrOutExtraData(edrOut.EdrOutId, tbSenderEmail.Text.Trim(), tbReceiverEmail.Text.Trim()); // Add Extra Data (emails)
                        // Step 1 uses the EDR TransactionId as both reference and trace number,
                        // tying the T24 transaction to the item.
                        var ft1 = RtgsWeb.Utilities.T24.FundTransfer(
                           RtgsWeb.Utilities.Settings.T_FtVersionAuth,
                           "1",
                           tbSenderAcc.TrimmedText(),
                           hoParkingAcc,
                           edrOut.TransactionId,
                           myBranch.BranchIdCbs,
                           ddlCurrency.SelectedValue,
                           amount.ToString("0.00"),
                           edrOut.Purpose,
                           t24TxId: null,
                           includeChargeParams: true,
                           chargeApplicable,
                           traceNo: edrOut.TransactionId,
                            DropDownListBank.SelectedItem.Text, brName, tbRcvAccountNum.TrimmedText(),
                            tbRcvName.TrimmedText(),
                            isInward: false);
                        if (!ft1.Success) throw new Exception("Acc to Ho Parking-1 Failed::" + ft1.ErrorMessage);
                        // The returned T24 id is stored as CbsTxIdParking, which the remake and
                        // delete paths later pass to DelRevAuth.
                        outRepo.UpdateEdrOutCbsTxIdParking(edrOut.EdrOutId, ft1.T24TxId);
                        if (outRepo.IsError)
                        {
                            // The EDR Entry is deleted below, so the transfer it would have held is deleted back in T24.
                            var delBack = RtgsWeb.Utilities.T24.DelRevAuth("D", edrOut.TransactionId, myBranch.BranchIdCbs, ft1.T24TxId);
                            // The message says whether the delete-back also failed, so a T24
                            // transaction left in place is reported.
                            throw new Exception("Update T24TxId Failed:" + outRepo.Message + (delBack.Success ? "" : " Failed to Delete back T24 Tx:: " + delBack.ErrorMessage));
                        }
                        // Registers the sender account with the mobile number filled by
                        // OnClickGetInfo; failure here keeps the item and the transfer and only
                        // changes the notice.
                        accRepo.InsertAccount(tbSenderAcc.TrimmedText(), tbMobileNo.Text);
                        if (accRepo.IsError)
                            showBatchMessage(true, "Item Creation Successful with T24 but SMS failed. " + ft1.T24TxId);
                        else showBatchMessage(true, "Item Creation Successful with T24 Tx and SMS. " + ft1.T24TxId);
                        // Clears the fields so the next submit starts blank; the hidden id is
                        // already empty on this path.
                        ClearItemDetails();
                        // Logging failures are swallowed inside this try so they never reach the
                        // catch below, which would delete a completed item.
                        try
                        {
                            logRepo.AddLog($"New: ID:{edrOut.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}", ActionType.Maker, UserName);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    catch (Exception ex)
                    {
                        // delete the EDR Entry, which may give Exception as well.
                        outRepo.DeleteEdrOutItem(edrOut.EdrOutId);
                        // If deleting the EDR entry fails too, the entry stays in place and a
                        // FATAL notice with its id is shown and logged as MakerReject; otherwise
                        // the creation failure is shown.
                        if (outRepo.IsError) // bad case of FATAL error, don't change.
                        {
                            showBatchMessage(true, "FATAL: Item Deletion (T24 Failure)::ID:" + edrOut.EdrOutId + "::" +
                                                   outRepo.Message);
                            try
                            {
                                logRepo.AddLog(
                                    $"Item Deletion (T24 Failure): ID:{edrOut.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}",
                                    ActionType.MakerReject, UserName);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        else showBatchMessage(true, "Item Creation Failed (T24):: " + ex.Message);
                    }
                }
                else // ALREADY EXISTING ITEM
                {
                    #region Validation of Parameters done. Call T24, Make Edr Entry and Update Everything.
                    // The item is read again and rechecked at submit time, since the id comes back
                    // from the posted hidden field and the item's status may have changed since
                    // the page loaded.
                    var item = outRepo.GetEdrOutById(itemId);
                    if (item == null)
                        throw new Exception("Item Not Found with Id:" + itemId);
                    if (item.ItemType != (int)ItemType.Outward)
                        throw new Exception("Item type should be 'Outward'");
                    if (item.Status != (int)OutItemStatus.Remake)
                        throw new Exception("Item status should be 'Remake'");
                    if (item.OwnBranch != BranchId)
                        throw new Exception("Not an Item of this Branch");


                    #endregion Validation of Parameters done. Call T24, Make Edr Entry and Update Everything.

                    // (Step.1) Acc to HO Parking with STMT
                    try
                    {
                        // Remake step 0 traces with the existing TransactionId and passes the
                        // purpose as typed, without subStringOurs.
                        var ft0 = RtgsWeb.Utilities.T24.FundTransfer(
                            RtgsWeb.Utilities.Settings.T_FtVersionAuth,
                            "0",
                            tbSenderAcc.TrimmedText(),
                            hoParkingAcc,
                            DateTime.Now.ToString("yyyyMMddHHmmss" + new Random().Next(1000, 9999)),
                            myBranch.BranchIdCbs,
                            ddlCurrency.SelectedValue,
                            amount.ToString("0.00"),
                            string.IsNullOrWhiteSpace(txtPurpose.Text) ? "Empty" : txtPurpose.Text,
                            t24TxId: null,
                            includeChargeParams: true,
                            chargeApplicable,
                            traceNo: item.TransactionId,
                            DropDownListBank.SelectedItem.Text, brName, tbRcvAccountNum.TrimmedText(),
                            tbRcvName.TrimmedText(),
                            isInward: false);
                        if (!ft0.Success) throw new Exception("Acc to Ho Parking-0 Failed::" + ft0.ErrorMessage);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                    // end Step.1

                    // (Step.2) Delete old T24 Tx
                    var deleteTx = RtgsWeb.Utilities.T24.DelRevAuth(
                        "D",
                        item.TransactionId,
                        myBranch.BranchIdCbs, item.CbsTxIdParking);
                    if (!deleteTx.Success) throw new Exception("Failed to Delete T24 Tx::" + deleteTx.ErrorMessage);

                    // (Step.3) update RTGS Item
                    outRepo.UpdateEdrOut(itemId, amount, ddlCurrency.SelectedValue,
                        itemType: (int)ItemType.Outward, status: (int)OutItemStatus.Unauthorized, TransactionCodeRtgs.NBRPay170.ToString("D").PadLeft(3, '0'), ddlPriority.SelectedValue,
                        localInstrument: 0, DateTime.Now, dateSett, brRtNew, tbRcvAccountNum.Text, tbRcvName.Text,
                        BranchId, tbSenderName.Text, tbSenderAcc.Text,
                        UserName,
                        string.IsNullOrWhiteSpace(txtPurpose.Text) ? "N/A" : txtPurpose.Text,remittance_info);
                    // UpdateEdrOut above rewrites the item with the new form values, sets its
                    // status back to Unauthorized, and passes the current time and the new
                    // remittance info; its failure is reported through IsError and stops the
                    // submit before step 4.
                    if (outRepo.IsError) throw new Exception(outRepo.Message);

                    // (Step.4) new Acc to parking
                    try
                    {
                        // The reference is the old TransactionId with four random digits from 1000
                        // to 9998 appended, because Random.Next excludes its upper bound, while
                        // the trace number stays the old TransactionId; e.g. "ABC" becomes
                        // something like "ABC4821".
                        var ft1 = RtgsWeb.Utilities.T24.FundTransfer(
                           RtgsWeb.Utilities.Settings.T_FtVersionAuth,
                           "1",
                           tbSenderAcc.TrimmedText(),
                           hoParkingAcc,
                           item.TransactionId + new Random().Next(1000, 9999),
                           myBranch.BranchIdCbs,
                           ddlCurrency.SelectedValue,
                           amount.ToString("0.00"),
                           item.Purpose,
                           t24TxId: null,
                           includeChargeParams: true,
                           chargeApplicable,
                           traceNo: item.TransactionId,
                            DropDownListBank.SelectedItem.Text, brName, tbRcvAccountNum.TrimmedText(),
                            tbRcvName.TrimmedText(),
                            isInward: false);
                        if (!ft1.Success) throw new Exception("Acc to Ho Parking-1 Failed::" + ft1.ErrorMessage);

                        // Overwrites CbsTxIdParking with the new T24 id, so a later remake or
                        // delete targets this transfer instead of the one deleted in step 2.
                        outRepo.UpdateEdrOutCbsTxIdParking(item.EdrOutId, ft1.T24TxId);
                        if (outRepo.IsError)
                        {
                            // The item is marked deleted below, so the new transfer is deleted back in T24.
                            var delBack = RtgsWeb.Utilities.T24.DelRevAuth("D", item.TransactionId, myBranch.BranchIdCbs, ft1.T24TxId);
                            throw new Exception("Update T24TxId Failed:" + outRepo.Message + (delBack.Success ? "" : " Failed to Delete back T24 Tx:: " + delBack.ErrorMessage));
                        }
                        // The status is now Unauthorized, so the item waits for a checker.
                        showBatchMessage(true, "Item Updated Successfully and Sent to Checker with T24 Tx:" + ft1.T24TxId);
                        ClearItemDetails();
                        // As on the create path, a logging failure is swallowed here so it cannot
                        // reach the catch below and mark a completed remake Deleted.
                        try
                        {
                            logRepo.AddLog($"Update: ID:{itemId}, Amount:{amount} {ddlCurrency.SelectedValue}", ActionType.Maker, UserName);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    catch (Exception ex)
                    {
                        // mark the EDR Entry deleted (its old T24 Tx is already deleted), which may give Exception as well.
                        outRepo.UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted);
                        // If marking the item Deleted fails too, a FATAL notice with its id is
                        // shown and logged as MakerReject; otherwise the remake failure message is
                        // shown.
                        if (outRepo.IsError) // bad case of FATAL error, don't change.
                        {
                            showBatchMessage(true, "FATAL: Item Deletion (T24 Failure)::ID:" + item.EdrOutId + "::" +
                                                   outRepo.Message);
                            try
                            {
                                logRepo.AddLog(
                                    $"Item Deletion (T24 Failure): ID:{item.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}",
                                    ActionType.MakerReject, UserName);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        else showBatchMessage(true, "Item Remake Failed (T24):: " + ex.Message);
                    }

                }
            }
            catch (Exception ex)
            {
                // Every validation or step error thrown above ends here and is shown unchanged in
                // the error panel.
                showBatchMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Resets the sender, receiver, amount, email and customs fields and returns the bank list
        /// to its placeholder; currency, priority, settlement date and the hidden id keep their
        /// values.
        /// </summary>
        private void ClearItemDetails()
        {
            tbAmount.Text = "";
            tbRcvAccountNum.Text = tbRcvName.Text = tbSenderName.Text = tbSenderAcc.Text = txtPurpose.Text = "";
            labelBalance.Text = "";
            tbMobileNo.Text = "";
            tbSenderEmail.Text = tbReceiverEmail.Text = "";
            DropDownListBank.SelectedIndex = 0;
            // Branches are cleared rather than reloaded, because no bank is selected after the
            // reset.
            DropDownListBranch.Items.Clear();
            tb_CustomerMobileNumber.Text = tb_CustomsOfficeCode.Text = tb_DeclarantCode.Text = tb_RegYear.Text = tb_RegNumber.Text = "";
        }

        /// <summary>
        /// Looks up the sender account in T24 and fills the name, balance, email and both mobile
        /// fields; on failure the name and balance are blanked and the T24 error is shown.
        /// </summary>
        protected void OnClickGetInfo(object sender, EventArgs e)
        {
            var acInfo = RtgsWeb.Utilities.T24.GetAccount(tbSenderAcc.TrimmedText());
            if (!acInfo.Success)
            {
                showBatchMessage(true, acInfo.ErrorMessage);
                tbSenderName.Text = labelBalance.Text = "";
            }
            else
            {
                showBatchMessage(false, ""); //hide message, in case already visible
                tbSenderName.Text = acInfo.Name;
                labelBalance.Text = acInfo.Balance + " " + acInfo.Currency;
                tbSenderEmail.Text = acInfo.Email;
                tbMobileNo.Text = acInfo.MobileNo;
                var mob = acInfo.MobileNo.Trim();
                // Keeps at most the last 11 characters so the number fits the customs mobile
                // field, e.g. a 13-character number drops its first two characters.
                tb_CustomerMobileNumber.Text = mob.Length <= 11 ? mob : mob.Substring(mob.Length - 11);
            }
        }

        /// <summary>
        /// Needs a loaded item: an id of 0 from the hidden field returns without any message.
        /// </summary>
        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            var itemId = GetIdFromHiddenField();
            if (itemId == 0) return;

            // validation of Parameters checking done.
            try
            {
                var myBranch = branchRepository.GetBranchById(BranchId);
                if (myBranch == null || myBranch.BranchIdCbs == null)
                    throw new Exception("BranchIdCbs not found");
                // The same checks as the remake path are repeated here, because the id comes from
                // the posted form.
                var item = outRepo.GetEdrOutById(itemId);
                if (item == null)
                    throw new Exception("Item Not Found with Id:" + itemId);
                if (item.ItemType != (int)ItemType.Outward)
                    throw new Exception("Item type should be 'Outward'");
                if (item.Status != (int)OutItemStatus.Remake)
                    throw new Exception("Item status should be 'Remake'");
                if (item.OwnBranch != BranchId)
                    throw new Exception("Not an Item of this Branch");
                // now call T24
                var deleteTx = RtgsWeb.Utilities.T24.DelRevAuth(
                    "D",
                    item.TransactionId,
                    myBranch.BranchIdCbs, item.CbsTxIdParking);
                // The T24 transfer is deleted before the status change, so a T24 failure leaves
                // the item in Remake.
                if (!deleteTx.Success) throw new Exception("Failed to Delete T24 Tx::" + deleteTx.ErrorMessage);

                // finally Update Edr
                outRepo.UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted);
                if (outRepo.IsError) // bad case of FATAL error, don't change.
                {
                    showBatchMessage(true, "FATAL: Status Update Failed ( after T24 Delete)::ID:" + item.EdrOutId + "::" +
                                            outRepo.Message);
                    try
                    {
                        logRepo.AddLog(
                            $"Item Status Update (after T24 Delete): ID:{item.EdrOutId}, Amount:{item.Amount} {item.Currency}",
                            ActionType.MakerReject, UserName);
                    }
                    catch
                    {
                        // ignored
                    }
                    return;
                }
                // The FATAL branch above returns, so its message is not overwritten with the
                // success text.
                showBatchMessage(true, "Item Deletion Successful including T24 Tx:" + item.CbsTxIdParking);
                // Clears the form, but the hidden id still holds the deleted item's id; a repeated
                // delete then fails the Remake status check.
                ClearItemDetails();
                // A logging failure is swallowed so it does not replace the success notice with
                // the failure message from the catch below.
                try
                {
                    logRepo.AddLog($"Delete: ID:{item.EdrOutId}, Amount:{item.Amount} {item.Currency}", ActionType.MakerReject, UserName);
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                // Every failure in this handler, including the branch lookup and the item checks,
                // is shown with this prefix.
                showBatchMessage(true, "Item Deletion Failed (T24):: " + ex.Message);
            }

        }
    }
}
