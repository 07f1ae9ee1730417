/*
 * Shows one inward item, identified by the EDR id in the query string, to a checker who either
 * accepts it or marks it as returned. On the first request it fills the reason dropdown and three
 * grids: receiver, sender and the return already recorded for the item. It also stores the id in
 * the hidden field cheque_id, which is where the button handler reads it back on postback.
 * ProcessEdrItem serves both buttons. When the CBS setting is "T24", Accept runs the item through
 * T24 inward processing and emails the receiver if a position is exceeded. With any other CBS,
 * Accept just sets the Accepted status. Return records the chosen reason with the
 * returned-by-checker status. Every repository shares one DB context, and each outcome is shown in
 * the error panel.
 */
using Core.DAL.Repo;
using RtgsWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.Utilities;
using Core.Mailer;

namespace RtgsWeb.Inward
{
    public class CheckItemProcess : SecuredPage
    {
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UPCheckItem;
        protected HtmlInputHidden cheque_id;
        protected Label Label3;
        protected Label LabelTraceNumber;
        protected GridView gridviewReceiver;
        protected GridView gridviewOriginator;
        protected HtmlTable tableReturnEntry;
        protected GridView gridviewReturnGenerated;
        protected Label Label1;
        protected DropDownList comboRejectReasons;
        protected Panel PanelError;
        protected Label labelError;
        protected Button Return;
        protected Button btnAccept;

        private readonly InwardTransRepo _inTrxRepo = new InwardTransRepo();
        protected InItemStatus EdrInStatusByChecker = InItemStatus.ReturnedByChecker;
        protected InItemStatus EdrInStatusCheckerAccept = InItemStatus.Accepted;

        private readonly BranchRepo _branchRepo;
        private readonly LogRepository _logRepo;
        private readonly AccountRepository accRepo;
        private readonly ApplicationRepository _appRepo;

        protected CheckItemProcess()
        {
            BypassChecking = true;
            // The branch, application, log and account repositories are all built on
            // _inTrxRepo.DB, so their reads and writes go through the same context as the inward
            // item.
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
            _logRepo = RepositoryBase.GetNew<LogRepository>(_inTrxRepo.DB);
            accRepo = RepositoryBase.GetNew<AccountRepository>(_inTrxRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The panel is hidden on every request, so a message appears only on the postback that
            // produced it through ShowMessage.
            PanelError.Visible = false;
            // Without an id in the query string, nothing is loaded and the controls stay as the
            // markup defines them.
            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            if (!IsPostBack)
            {
                // The placeholder uses code "000". The Return branch of ProcessEdrItem checks for
                // this code to require a real choice.
                var reasonCodes = new List<ReturnReason>()
                {
                    new ReturnReason(){Name="Select a reason", Code="000"}
                };

                // FillEdrInfo rebinds this dropdown from the application-level reason list when
                // the item and its return record are both found, so this list remains only when
                // either is missing.
                reasonCodes.AddRange(_appRepo.GetReturnReasonsByGroupList("ExternalReturnReason1Code"));
                comboRejectReasons.DataSource = reasonCodes;
                comboRejectReasons.DataBind();

                // A non-numeric id makes Convert.ToInt64 throw here, outside any try block.
                long edrInId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(edrInId);

                // The buttons are shown even when no item was found. In that case cheque_id stays
                // empty, and ProcessEdrItem's conversion of the id fails into its catch, which
                // shows the exception message.
                btnAccept.Visible = true;
                Return.Visible = true;
            }
        }

        private void FillEdrInfo(long edrInId)
        {
            // Clearing both values first means the hidden id stays empty unless the item and its
            // return are both found.
            LabelTraceNumber.Text = cheque_id.Value = "";

            List<Core.DAL.Entities.NameValue> receiverValue = new List<Core.DAL.Entities.NameValue>();
            List<Core.DAL.Entities.NameValue> senderValue = new List<Core.DAL.Entities.NameValue>();
            List<Core.DAL.Entities.NameValue> returnValue = new List<Core.DAL.Entities.NameValue>();

            EdrBatchIn inComing = _inTrxRepo.GetEdrBatchInById(edrInId);
            EdrInReturn edrReturn = _inTrxRepo.GetReturnByParent(edrInId);

            // Three cases are handled: no item, an item without a return record, or both present.
            // Only the last one fills the trace number, the hidden id and the return grid.
            if (inComing == null)
            {
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else if (edrReturn == null)
            {
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Error", Value = "Return Item Found; ID=" + edrInId });
                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Error", Value = "Return Item Found; ID=" + edrInId });
            }
            else
            {
                LabelTraceNumber.Text = inComing.TransactionId;
                cheque_id.Value = edrInId.ToString();
                // Bank details are looked up by bank code through the application-level cache and
                // this page's branch repository. The receiver side uses BankCode and the sender
                // side uses OtherBankCode.
                var bank = WebUtilities.GetBankDetailFromApplication(Application, inComing.BankCode, _branchRepo);

                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Bank Name", Value = bank.Name });
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Branch Name", Value = inComing.BranchName });
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Routing No", Value = inComing.RoutingNumber });
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Account No", Value = inComing.ReceiverAccount });
                receiverValue.Add(new Core.DAL.Entities.NameValue { Name = "Name", Value = inComing.ReceiverName });

                bank = WebUtilities.GetBankDetailFromApplication(Application, inComing.OtherBankCode, _branchRepo);

                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Bank Name", Value = bank.Name });
                // Amount and currency are joined with a space, so 1500.00 and "USD" display as
                // "1500.00 USD".
                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Amount", Value = inComing.Amount + " " + inComing.Currency });
                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Sender Account", Value = inComing.SenderAccount });
                senderValue.Add(new Core.DAL.Entities.NameValue { Name = "Sender Name", Value = inComing.SenderName });

                returnValue.Add(new Core.DAL.Entities.NameValue { Name = "Reason", Value = edrReturn.ReturnMessage });
                returnValue.Add(new Core.DAL.Entities.NameValue { Name = "Return By", Value = edrReturn.MakerName });

                // The CBS error row is added only when the return record carries a CBS message.
                if (!string.IsNullOrEmpty(edrReturn.MessageCbs))
                {
                    returnValue.Add(new Core.DAL.Entities.NameValue { Name = "CBS Error", Value = edrReturn.MessageCbs });
                }

                var returnReasons = (List<ReturnReason>)Application[Settings.RETURN_REASONS];
                var reasonCodes = new List<ReturnReason>()
                {
                    new ReturnReason(){Name="Select a reason", Code="000"}
                };
                reasonCodes.AddRange(returnReasons);
                comboRejectReasons.DataSource = reasonCodes;
                comboRejectReasons.DataBind();
                // Preselects the reason that was stored when the return was created, so the
                // checker sees the maker's choice.
                comboRejectReasons.SelectedValue = edrReturn.ReturnCode;
            }
            // The grids are bound in every case, so the error rows also reach the receiver and
            // sender grids.
            gridviewReceiver.DataSource = receiverValue;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = senderValue;
            gridviewOriginator.DataBind();
            gridviewReturnGenerated.DataSource = returnValue;
            gridviewReturnGenerated.DataBind();
        }

        /// <summary>
        /// Accept or Reject an inward item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                // The id comes from the hidden field that FillEdrInfo filled, not from the query
                // string.
                long edrId = Convert.ToInt64(cheque_id.Value);

                // Accept and Return are both wired to this handler, and the clicked button is
                // identified by comparing control IDs.
                if (btn.ID == btnAccept.ID)
                {
                    if (Settings.CbsName.Equals("T24"))
                    {
                        var initem = _inTrxRepo.GetEdrIns().FirstOrDefault(a=> a.EdrInId == edrId);

                        // Under T24, only items in the bridged-reception status can be accepted
                        // here. Any other status stops with a message and makes no change.
                        if (initem.Status != (int)InItemStatus.BridgedEdrReception)
                        {
                            ShowMessage(true, "Not Bridge Error Status" );
                            return;
                        }

                        BranchRepo br = new BranchRepo() { DB = _inTrxRepo.DB };
                        Branch defaultBranch = br.GetDefaultBranch(Settings.GetOwnBankCode());
                        // The first three characters of the other routing number are matched
                        // against bank codes. For example, "123456789" is looked up as "123". A
                        // missing bank throws, and the catch below shows the message.
                        var bank = br.GetAllBanks().FirstOrDefault(a => a.BankCode == initem.OtherRtNo.Substring(0, 3));
                        if (bank == null)
                            throw new Exception("Other Bank not found: " + initem.OtherRtNo.Substring(0, 3));

                        var branch = br.GetOtherBranchByRt(initem.OtherRtNo);

                        if (branch == null)
                            throw new Exception("Other Branch not found: " + initem.OtherRtNo);

                        bool positionExceeded = false;
                        // ProcessInward returns the text shown to the user and reports through
                        // positionExceeded whether the notification mail below must be sent.
                        string ret = Utilities.T24.ProcessInward(initem, _inTrxRepo, accRepo, defaultBranch, bank.ShortName, branch.BranchName, out positionExceeded);

                        if (positionExceeded)
                        {
                            // The sender branch is optional for the mail. When it is not found,
                            // the bank and branch names are sent as empty strings.
                            var senderBranch = br.GetBranchByRoutingNumber(initem.OtherRtNo);
                            //Mail
                            var acc = Utilities.T24.GetAccount(initem.ReceiverAccount);
                            // The receiver's email comes from the T24 account lookup and is left
                            // empty when the lookup fails or returns nothing.
                            MailDistributor.SendMailToSpecific(new MailingModel()
                            {
                                TransactionId = initem.TransactionId,
                                BankName = senderBranch != null ? senderBranch.Bank.BankName : "",
                                BranchName = senderBranch != null ? senderBranch.BranchName : "",
                                TransactionReceiverName = initem.ReceiverName,
                                TransactionAccountNumber = initem.ReceiverAccount,
                                TransactionReference = initem.CbsTxId,
                                TransactionAmount = initem.Amount,
                                TransactionCurrency = initem.Currency,
                                MailReceiverName = initem.ReceiverName,
                                MailReceiverAccountNumber = initem.ReceiverAccount,
                                MailReceiverEmailAddress = acc != null && acc.Success ? acc.Email : "",
                            }, Core.Utilities.MailingType.IncomingTransaction, UserId);
                        }

                        ShowMessage(true, ret);

                        // Hiding both buttons leaves no way to submit the same item again from
                        // this rendered page.
                        btnAccept.Visible = false;
                        Return.Visible = false;
                    }
                    else
                    {
                        // Outside T24, accepting only changes the status. The repository reports
                        // failure through IsError and Message rather than by throwing.
                        _inTrxRepo.UpdateEdrStatus(edrId, EdrInStatusCheckerAccept);

                        if (!_inTrxRepo.IsError)
                        {
                            ShowMessage(true, "Item is accepted.");
                            // A failure to write the log is swallowed, so it cannot replace the
                            // success message or undo the status change already made.
                            try
                            {
                                _logRepo.AddLog(
                                    string.Format(
                                        "Accepted: ID:{0},", edrId), ActionType.Approved, UserName);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            ShowMessage(true, "Failed: " + _inTrxRepo.Message);
                        }
                    }
                }
                else if (btn.ID == Return.ID)
                {
                    // "000" is the placeholder inserted ahead of the real reasons, so the return
                    // stops here until the checker picks one.
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    // The selected reason's code and display text are both stored with the
                    // returned-by-checker status.
                    _inTrxRepo.AddUpdateEdrInReturn(edrId, EdrInStatusByChecker, comboRejectReasons.SelectedValue, comboRejectReasons.SelectedItem.Text, string.Empty, string.Empty, 1);

                    if (!_inTrxRepo.IsError)
                    {
                        ShowMessage(true, "Item marked as return.");

                        try
                        {
                            // The return is logged with the action type Approved, together with
                            // the reason text.
                            _logRepo.AddLog(
                              string.Format(
                                  "Dishonored: ID:{0}, {1}", edrId, comboRejectReasons.SelectedItem.Text),
                              ActionType.Approved, UserName);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        ShowMessage(true, "Failed: " + _inTrxRepo.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty hidden id or a bank or branch that cannot be
                // found, is shown to the user instead of surfacing as an error page.
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// isVisible toggles the panel, and the label keeps the last text even when the panel is
        /// hidden.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
