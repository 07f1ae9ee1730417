/*
 * Web Forms page for making, editing and deleting one outward item with transaction code
 * Purpose170. On first load it fills the currency and bank lists. When an "id" query string is
 * given, it loads that batch item into the form after checking its type, status and branch. The id
 * is kept in a hidden field across postbacks. Changing the bank, the currency or the misc checkbox
 * calls GetSettAcc, which refills the receiver account and routing number. Saving validates the
 * form and inserts a new EdrOut when the hidden id parses to 0, otherwise it updates that row;
 * delete marks the row Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public class EditItemInst170 : SecuredPage
    {
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly BranchRepo branchRepository;
        private readonly LogRepository logRepo;
        private readonly AccountRepository accRepo;

        protected System.Web.UI.ScriptManager ScriptManager1;
        protected HiddenField hfEdrOutId;
        protected Label Label1;
        protected Panel PanelError;
        protected Label labelError;
        protected TextBox tbsettDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected Image Image1;
        protected DropDownList ddlCurrency;
        protected CheckBox cbMisc;
        protected DropDownList DropDownListBank;
        protected TextBox tbRcvAccountNum;
        protected TextBox tbOtherRt;
        protected TextBox tbAmount;
        protected Label labelAmountWord;
        protected DropDownList ddlPriority;
        protected Label label3;
        protected TextBox tbPurpose;
        protected Button btCreateItem;
        protected Button btnDeleteItem;

        protected EditItemInst170()
        {
            // The other repositories reuse outRepo's DB context, so every query and save on this
            // page goes through one context. The field initializer for outRepo runs before this
            // constructor body, so outRepo.DB already exists here.
            branchRepository = new BranchRepo { DB = outRepo.DB };
            logRepo = new LogRepository { DB = outRepo.DB };
            accRepo = new AccountRepository { DB = outRepo.DB };
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first GET. On a postback the controls come back from view
            // state, and running this again would overwrite the user's input.
            if (IsPostBack) return;
            ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
            showBatchMessage(false, "");
            ClearItemDetails();
            LoadBanks();
            tbsettDate.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            // With no id the page is in create mode: the hidden field stays empty, so
            // GetIdFromHiddenField returns 0 and btCreateItem inserts a new row.
            string edrOutwardIdStr = Request.QueryString.Get("id");
            if (string.IsNullOrWhiteSpace(edrOutwardIdStr))
            {
                tbRcvAccountNum.MaxLength = 34;
                tbPurpose.MaxLength = 200;
                btnDeleteItem.Visible = false;
                hfEdrOutId.Value = "";
                return;
            }
            try
            {
                // The id is stored before parsing because GetIdFromHiddenField reads the hidden
                // field. A non-numeric id such as "abc" parses to 0 and is reported as "Invalid
                // Id".
                hfEdrOutId.Value = edrOutwardIdStr;
                long edrOutwardId = GetIdFromHiddenField();
                if (edrOutwardId == 0) throw new Exception("Invalid Id");
                EdrBatchOut item = outRepo.GetEdrBatchOutById(edrOutwardId);
                if (item == null) throw new Exception("Item Not Found with Id:" + edrOutwardId);
                LoadItemDetails(item);
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the bank list with a "0" placeholder that btCreateItem and GetSettAcc treat as
        /// no selection. Each item shows "name - code" and has the bank code as its value. The
        /// page's own bank is left out.
        /// </summary>
        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            string ownBankCode = Settings.GetOwnBankCode();

            foreach (Bank bank in branchRepository.GetAllBanks())
            {
                if (bank.BankCode != ownBankCode)
                {
                    DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
                }
            }

            DropDownListBank.DataBind();
        }

        /// <summary>
        /// Any conversion failure, including an empty string, gives 0, and the rest of the page
        /// reads 0 as "no existing item".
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
        /// Throws for items this page must not open, and Page_Load shows the message. Only Outward
        /// and Temp types pass, and the item must belong to the current branch.
        /// </summary>
        private void LoadItemDetails(EdrBatchOut item)
        {
            if (item.ItemType != (int)BatchType.Outward && item.ItemType != (int)BatchType.Temp)
                throw new Exception("Item type should be 'Outward'");

            // Outward items may be reopened only after they have been sent back (Remake); Temp
            // items skip this status check.
            if (item.ItemType == (int)BatchType.Outward && item.Status != (int)OutItemStatus.Remake) throw new Exception("Item status should be 'Remake'");
            if(item.BranchId != BranchId) throw new Exception("Not an Item of this Branch");

            // For a Temp item the hidden id is cleared, so saving inserts a new Outward row
            // instead of updating it. Delete is hidden because IsEditableItem rejects Temp items.
            if (item.ItemType == (int)BatchType.Temp)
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
            // The bank is chosen from the first three characters of the stored routing number. If
            // that prefix is not in the list, or the number is shorter than three characters, the
            // call throws and Page_Load shows the error.
            DropDownListBank.SelectedValue = item.OtherRoutingNo.Substring(0, 3);
            tbOtherRt.Text = item.OtherRoutingNo;
        }


        /// <summary>
        /// One panel shows both errors and success messages; passing false hides it and clears the
        /// text.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure's message is shown. Most failures
        /// throw to the outer catch; the settlement account and routing checks show their message
        /// and return directly.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");

                if (DropDownListBank.SelectedValue == "0") throw new Exception("Please Select Receiving Bank");

                DateTime settlementDate = default(DateTime).getDateFromString(tbsettDate.Text);
                // Only the date part is compared, so today passes and yesterday fails.
                if (DateTime.Now.Date > settlementDate.Date) throw new Exception("Invalid Settlement Date");

                decimal amount;

                try
                {

                    // Rounds to two places, so "100.456" becomes 100.46. The catch below also
                    // catches the "must be > 0" exception, so a zero or negative amount is
                    // reported as a format error.
                    amount = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
                    if (amount <= 0m) throw new Exception("Invalid Amount: must be > 0");
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }

                // The minimum is read per selected currency and compared with the rounded amount.
                if (amount < Settings.GetCurrencyLimit(ddlCurrency.SelectedValue))
                    throw new Exception("Amount is lower than minimum limit: " +
                                        Settings.GetCurrencyLimit(ddlCurrency.SelectedValue));

                // The maker limit depends on the current user and the selected currency; equal to
                // the limit is allowed.
                decimal makeLimit = UserLimitValue(ddlCurrency.SelectedValue).MakerLimit;
                if (amount > makeLimit)
                    throw new Exception("Make Limit Exceeded! Limit: " + makeLimit + " " + ddlCurrency.SelectedValue);



                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");



                Branch branch = branchRepository.GetBranchById(BranchId);
                if (branch == null || branch.BranchIdCbs == null)
                    throw new Exception("BranchIdCbs not found");
                // The own bank's routing prefix comes from the application-level bank_details
                // dictionary keyed by own bank code. A missing key throws and is shown by the
                // outer catch.
                string ownBankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);

                // The first account with the selected currency and the Settlement type becomes the
                // sender account for the item.
                List<BankAccount> acc = outRepo.DB.BankAccounts.ToList();
                BankAccount settAcc =
                    acc.FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue && a.AcType == Constants.Settlement);
                if (settAcc == null)
                {
                    showBatchMessage(true, "Own Settlement A/C not found");
                    return;
                }
                if (string.IsNullOrWhiteSpace(tbOtherRt.TrimmedText()))
                {
                    showBatchMessage(true, "Receiver Routing Number not found");
                    return;
                }
                // The purpose must be non-empty and match the configured pattern before anything
                // is saved.
                var rgx = new Regex(Settings.RegexForPurpose);
                if (string.IsNullOrWhiteSpace(tbPurpose.Text) || !rgx.IsMatch(tbPurpose.Text)) throw new Exception("Empty or Invalid: Purpose");
                long edrOutId = GetIdFromHiddenField();

                // A hidden id of 0 means insert; any other value means update that row.
                if (edrOutId == 0)
                {
                    EdrOut edrOut = new EdrOut
                    {
                        Amount = amount,
                        Currency = ddlCurrency.SelectedValue,
                        ItemType = (int) BatchType.Outward,
                        Status = (int) OutItemStatus.Created,
                        CategoryPurpose = ((int) TransactionCodeRtgs.Purpose170).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = ddlPriority.SelectedValue,
                        LocalInstrument = (int) LocalInstrument.ForServiceMessages,
                        CreationDate = DateTime.Now,
                        SettlementDate = settlementDate,
                        OtherBranch = tbOtherRt.TrimmedText(),
                        ReceiverAccount = tbRcvAccountNum.Text,
                        ReceiverName = "N/A",
                        OwnBranch = BranchId,
                        SenderName = "N/A",
                        SenderAccount = settAcc.Number,
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = string.IsNullOrWhiteSpace(tbPurpose.Text) ? "N.A." : tbPurpose.Text
                    };
                    EdrOut outItem = outRepo.CreateEdrOutward(edrOut, ownBankRt);
                    // The repository reports failures through IsError and Message as well as
                    // through a null result, so both are checked.
                    if (outItem == null || outRepo.IsError)
                        throw new Exception("Item Creation Failed. " + outRepo.Message);
                    // Logging errors are swallowed so that an item that was saved is not reported
                    // as failed; the same pattern appears below.
                    try
                    {
                        logRepo.AddLog($"New: ID:{outItem.EdrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}",
                            ActionType.BatchOut, UserName);
                    }
                    catch {}
                    showBatchMessage(true, "Item Creation Successful.");
                    ClearItemDetails();
                    return;
                }
                else
                {
                    // The row is fetched again and checked at save time, because the id comes back
                    // from the browser and the row's status may have changed since the page
                    // loaded.
                    if (!IsEditableItem(outRepo.GetEdrOutById(edrOutId)))
                        throw new Exception("Item not available for update");
                    // The update sets the status back to Created and the creation date to now,
                    // which returns the item to the flow a new item follows.
                    outRepo.UpdateEdrOut(edrOutId, amount, ddlCurrency.SelectedValue, (int) BatchType.Outward,
                        (int) OutItemStatus.Created,
                        ((int) TransactionCodeRtgs.Purpose170).ToString("D").PadLeft(3, '0'), ddlPriority.SelectedValue,
                        (int) LocalInstrument.ForServiceMessages, DateTime.Now, settlementDate,
                        tbOtherRt.TrimmedText(),
                        tbRcvAccountNum.Text, "N/A", BranchId, "N/A", settAcc.Number, UserName,
                        string.IsNullOrWhiteSpace(tbPurpose.Text) ? "N/A" : tbPurpose.Text, null);
                    if (outRepo.IsError)
                        throw new Exception(outRepo.Message);
                    try
                    {
                        logRepo.AddLog($"Update: ID:{edrOutId}, Amount:{amount} {ddlCurrency.SelectedValue}",
                            ActionType.BatchOut, UserName);
                    }
                    catch {}
                    showBatchMessage(true, "Item Updated Successfully and Sent to Checker.");
                    ClearItemDetails();
                    return;
                }
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Null-safe. Only Outward items in Remake status owned by the current branch can be
        /// updated or deleted, so Temp items are always rejected here.
        /// </summary>
        private bool IsEditableItem(EdrOut item)
        {
            return item != null && item.OwnBranch == BranchId
                   && item.ItemType == (int)BatchType.Outward
                   && item.Status == (int)OutItemStatus.Remake;
        }

        /// <summary>
        /// Clears only amount, account and purpose; bank, currency, date, routing number and the
        /// hidden id keep their values.
        /// </summary>
        private void ClearItemDetails()
        {
            tbAmount.Text = "";
            tbRcvAccountNum.Text = tbPurpose.Text = "";
        }

        protected void DropDownListBank_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }

        /// <summary>
        /// Deletion only changes the status to Deleted; the row is kept. With no stored id the
        /// click does nothing.
        /// </summary>
        protected void btDeleteItem_Click(object sender, EventArgs e)
        {
            long edrOutwardId = GetIdFromHiddenField();
            if (edrOutwardId == 0) return;
            try
            {
                EdrOut item = outRepo.GetEdrOutById(edrOutwardId);
                if (!IsEditableItem(item)) throw new Exception("Item not available for deletion");
                outRepo.UpdateEdrOutStatusById(item.EdrOutId, OutItemStatus.Deleted);
                // On failure the message includes the id and the repository's message. The failure
                // is logged as well as shown.
                if (outRepo.IsError)
                {
                    showBatchMessage(true, "Item Deletion Failed::ID:" + item.EdrOutId + "::" + outRepo.Message);
                    try
                    {
                        logRepo.AddLog(
                            $"Item Delete Failed: ID:{item.EdrOutId}, Amount:{item.Amount} {item.Currency}",
                            ActionType.BatchOut, UserName);
                    }
                    catch {}
                    return;
                }
                showBatchMessage(true, "Item Deletion Successful" + item.EdrOutId);
                ClearItemDetails();
                try
                {
                    logRepo.AddLog($"Delete: ID:{item.EdrOutId}, Amount:{item.Amount} {item.Currency}",
                        ActionType.BatchOut, UserName);
                }
                catch {}
            }
            catch (Exception ex)
            {
                showBatchMessage(true, "Item Deletion Failed:: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the receiver account and routing number for the chosen bank, currency and misc
        /// flag. The account is the other bank's first account in the selected currency, or empty
        /// if there is none. Any text the user typed there is replaced.
        /// </summary>
        private void GetSettAcc()
        {
            if (DropDownListBank.SelectedValue != "0")
            {
                var bankAccounts = accRepo.GetAccByBank(DropDownListBank.SelectedValue.Substring(0, 3));
                BankAccountOther settAccOther =
                    bankAccounts.FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue);
                tbRcvAccountNum.Text = settAccOther == null ? "" : settAccOther.Number; // get the Other bank acc
                // Misc checked gives MiscDirect. Otherwise BTN gives Btn, and every other currency
                // gives Fcy; for example, USD without misc gives Fcy.
                BranchType branchType = cbMisc.Checked ? BranchType.MiscDirect : (ddlCurrency.SelectedValue == Currency.BTN.ToString() ? BranchType.Btn : BranchType.Fcy);
                var otherBr = branchRepository.GetBranchesByBankAndType(DropDownListBank.SelectedValue.Substring(0, 3), branchType);
                // With no branch of that type, both fields are cleared so a stale routing number
                // cannot be saved.
                if (otherBr == null)
                {
                    tbOtherRt.Text = "";
                    tbRcvAccountNum.Text = "";
                    showBatchMessage(true, "Routing Number Not Found for: " + branchType);
                    return;
                }
                tbOtherRt.Text = otherBr.RoutingNo;
                return;
            }
            // The placeholder bank clears both fields.
            tbRcvAccountNum.Text = "";
            tbOtherRt.Text = "";
        }

        protected void ddlCurrency_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }

        protected void cbMisc_OnCheckedChanged(object sender, EventArgs e)
        {
            GetSettAcc();
        }
    }
}
