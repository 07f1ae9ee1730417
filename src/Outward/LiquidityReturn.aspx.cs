/*
 * Lets a maker create an ILF return item, or reopen a rejected one and resubmit it, with status
 * EditPending. The bank's settlement account is the sender and its ILF account the receiver.
 * LoadAcc fills both read-only account fields for the chosen currency and shows the pending ILF
 * amount. The settlement date sits in a label, not an editable box. An id in the hidden field
 * makes a save update that item; no id makes it create one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public partial class LiquidityReturn : SecuredPage
    {
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly ReportRepository reportRepo;
        private readonly LogRepository logRepo;

        protected LiquidityReturn()
        {
            // Both repositories share outRepo's context, so one request uses a single context
            // instance.
            reportRepo = new ReportRepository { DB = outRepo.DB };
            logRepo = new LogRepository { DB = outRepo.DB };
        }

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // First request only; postbacks keep control values through view state.
            if (IsPostBack) return;
            // Initialize binds the currency list first, so LoadAcc can read a selected currency.
            Initialize();
            LoadAcc();
            var editIdString = Request.QueryString.Get("id");
            if (string.IsNullOrWhiteSpace(editIdString))
            {
                hfEdrOutId.Value = "";
            }
            else
            {
                try
                {
                    hfEdrOutId.Value = editIdString;
                    var idGiven = GetIdFromHiddenField();
                    if (idGiven == 0) throw new Exception("Invalid Id");
                    var item = outRepo.GetEdrBatchOutById(idGiven);
                    if (item == null) throw new Exception("Item Not Found with Id:" + idGiven);
                    LoadItemDetails(item);
                }
                catch (Exception ex)
                {
                    // On failure the hidden field may still hold the id, so a save takes the
                    // update path, which checks the item again.
                    showBatchMessage(true, ex.Message);
                }
            }
        }

        private void LoadItemDetails(EdrBatchOut item)
        {
            // Only ILF return items in Reject status and of the user's branch can be loaded.
            if (item.ItemType != (int)OutItemType.ILFReturn)
                throw new Exception("Item type should be 'ILF Return'");
            if (item.Status != (int)OutItemStatus.Reject)
                throw new Exception("Item status should be 'Remake'");
            if (item.BranchId != BranchId) throw new Exception("Not an Item of this Branch");
            tbAmount.Text = "" + item.Amount;
            ddlCurrency.SelectedValue = item.Currency;
            labelSettDate.Text = item.SettlementDate.ToString("dd/MM/yyyy");
            // Runs again because the currency may have just changed, and the accounts must match
            // the item's currency.
            LoadAcc();
        }

        protected void ddlCurrency_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            LoadAcc();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
            showBatchMessage(false, "");
            ClearItemDetails();
            labelSettDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
            tbSenderAcc.MaxLength = 34;
            tbRcvAccountNum.MaxLength = 34;
            hfEdrOutId.Value = "";
            tbSenderAcc.ReadOnly = tbRcvAccountNum.ReadOnly = true;
        }

        private void LoadAcc()
        {
            var acList = outRepo.DB.BankAccounts.ToList();
            // Reads the whole account table and picks the first ILF and the first settlement
            // account in the selected currency. If either is missing, the fields keep their
            // previous text and the pending amount is not refreshed.
            var ilfAc = acList.FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue
                                                   && a.AcType == Constants.ILF);
            var ownAc = acList.FirstOrDefault(a => a.Currency == ddlCurrency.SelectedValue && a.AcType == Constants.Settlement);
            if (ilfAc == null || ownAc == null)
            {
                showBatchMessage(true, "ILF or Settlement A/C not found");
                return;
            }
            tbRcvAccountNum.Text = ilfAc.Number;
            tbSenderAcc.Text = ownAc.Number;
            ShowIlfDebit(); //amount is shown as payment pending
        }

        private void ShowIlfDebit()
        {
            decimal stSettDt, stAcDt, totCrAcDt, totDrAcDt, balAcDt;
            // Queries the ILF summary for today and the own bank; only stSettDt is shown, and the
            // other outputs are not used.
            var dbTotals = reportRepo.GetSummaryIlf(DateTime.Now, Settings.GetOwnBankCode(), 0,
                out stSettDt, out stAcDt, out totCrAcDt, out totDrAcDt, out balAcDt);
            if (dbTotals.Count < 1)
            {
                // With no summary rows the label reads zero, e.g. "0 USD".
                labelAmountPending.Text = "0 " + ddlCurrency.SelectedValue;
                return;
            }
            // The "N" format adds group separators and two decimals in the current culture, e.g.
            // 1234.5 shows as "1,234.50".
            labelAmountPending.Text = stSettDt.ToString("N") + " " + ddlCurrency.SelectedValue;
        }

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

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        #endregion

        #region Outward ILF Return

        #region Control Events

        /// <summary>
        /// Validates in order and throws at the first failure; the final catch shows the message.
        /// </summary>
        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                showBatchMessage(false, "");
                // The date comes from the label, which holds today or, when editing, the item's
                // stored date, so a rejected item with a past settlement date fails here.
                var settDate = default(DateTime).getDateFromString(labelSettDate.Text);
                if (DateTime.Now.Date > settDate.Date)
                    throw new Exception("Invalid Settlement Date");

                decimal amtItem;
                try
                {
                    // Banker's rounding to two places: 10.125 becomes 10.12.
                    amtItem = Math.Round(Convert.ToDecimal(tbAmount.Text), 2);
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
                if (amtItem <= 0) throw new Exception("Invalid Amount: must be > 0");

                if (string.IsNullOrWhiteSpace(tbSenderAcc.Text))
                    throw new Exception("Required Field Missing: Sender Account No");
                if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                    throw new Exception("Required Field Missing: Receiver Account No");
                // Own routing is cut to its first three characters, while the receiver routing is
                // Bangladesh Bank's full number from the same dictionary; a missing key throws and
                // its message is shown.
                var ownRtCode =
                    ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()]
                        .RoutingNo.Substring(0, 3);
                var otherRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.BangladeshBank];

                var idItem = GetIdFromHiddenField();
                if (idItem == 0)
                {
                    // ServiceLevel pads the Ilf service number to four digits, so a value of 5
                    // would become "0005"; Purpose is fixed as "N/A".
                    var newItem = new EdrOut
                    {
                        Amount = amtItem,
                        Currency = ddlCurrency.SelectedValue,
                        ItemType = (int)OutItemType.ILFReturn,
                        Status = (int)OutItemStatus.EditPending,
                        CategoryPurpose = ((int)TransactionCodeRtgs.IssuerInitiated).ToString("D").PadLeft(3, '0'),
                        ServiceLevel = ((int)Service.Ilf).ToString().PadLeft(4, '0'),
                        LocalInstrument = (int)LocalInstrumentEnum.RTGS_FICT,
                        CreationDate = DateTime.Now,
                        SettlementDate = settDate,
                        OtherBranch = otherRt.RoutingNo,
                        ReceiverAccount = tbRcvAccountNum.Text,
                        ReceiverName = "N/A",
                        OwnBranch = BranchId,
                        SenderName = "N/A",
                        SenderAccount = tbSenderAcc.Text,
                        AdviceNo = 1,
                        MakerName = UserName,
                        Purpose = "N/A"
                    };
                    var newItemR = outRepo.CreateEdrOutward(newItem, ownRtCode);
                    if (newItemR == null) throw new Exception("Item Creation Failed.");
                    try
                    {
                        logRepo.AddLog(string.Format("New ILF: ID:{0}, Amount:{1} {2}", newItemR.EdrOutId, amtItem,
                            ddlCurrency.SelectedValue), ActionType.Edit, UserName);
                    }
                    catch { } //do nothing
                    showBatchMessage(true, "Item Creation Successful.");
                    ClearItemDetails();
                }
                else
                {
                    // Re-reads the item, so the type, status and branch rules hold at save time.
                    var item = outRepo.GetEdrBatchOutById(idItem);
                    if (item == null) throw new Exception("Item Not Found with Id:" + idItem);
                    if (item.ItemType != (int)OutItemType.ILFReturn || item.Status != (int)OutItemStatus.Reject)
                        throw new Exception("Item status should be 'Remake'");
                    if (item.BranchId != BranchId) throw new Exception("Not an Item of this Branch");
                    // This update takes no account or routing values, so those stay as stored,
                    // unlike the create path, which takes them from the form.
                    outRepo.UpdateEdrOutIlfReturn(idItem, amtItem, ddlCurrency.SelectedValue,
                        (int)OutItemStatus.EditPending, DateTime.Now, settDate, UserName);
                    // Failure is reported through IsError and Message, not by an exception.
                    if (outRepo.IsError) throw new Exception(outRepo.Message);
                    try
                    {
                        logRepo.AddLog(string.Format("Update ILF: ID:{0}, Amount:{1} {2}", idItem, amtItem,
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
            // Only the amount and id are reset; the account fields stay, as they depend only on
            // the currency.
            tbAmount.Text = "";
            hfEdrOutId.Value = "";
        }

        #endregion

        #endregion

        #region Currency Limits

        protected void ddlTxType_OnSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
