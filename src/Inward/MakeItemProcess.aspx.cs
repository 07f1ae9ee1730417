/*
 * Shows one inward item, identified by an id in the query string, as two name/value grids for the
 * receiver and originator sides, and lets the user mark it as returned with a reason. The reasons
 * come from a list kept in Application state, with a "000" sentinel entry placed first.
 * FillEdrInfo stores the item id in the hidden cheque_id input, so the Return postback reads it
 * from there instead of from the query string. All repositories share the InwardTransRepo's DB
 * context. A successful return is logged, and a logging failure is ignored.
 */
using System;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using Core.DAL.EFTModel;
using System.Collections.Generic;

namespace RtgsWeb.Inward
{
    public class MakeItemProcess : SecuredPage
    {
        /// <summary>
        /// Status passed to AddUpdateEdrInReturn when the maker marks an item as returned.
        /// </summary>
        private const InItemStatus EdrInStatusByMaker = InItemStatus.UnderProcess;
        private readonly BranchRepo _branchRepo;
        private readonly LogRepository _logRepo;
        private readonly ApplicationRepository _appRepo;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.UpdatePanel UPCheckItem;
        protected System.Web.UI.HtmlControls.HtmlInputHidden cheque_id;
        protected Label Label3;
        protected Label LabelTraceNumber;
        protected GridView gridviewReceiver;
        protected GridView gridviewOriginator;
        protected Label Label1;
        protected DropDownList comboRejectReasons;
        protected Panel PanelError;
        protected Label labelError;
        protected Button Return;

        private readonly InwardTransRepo _inTrxRepo = new InwardTransRepo();

        /// <summary>
        /// Sets the base page's BypassChecking flag and creates the branch, application and log
        /// repositories on _inTrxRepo's DB context, so every repository works through one context.
        /// </summary>
        protected MakeItemProcess()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
            _logRepo = RepositoryBase.GetNew<LogRepository>(_inTrxRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden on every request so an earlier message does not stay on screen; ShowMessage
            // shows it again when needed.
            PanelError.Visible = false;
            // Without the id parameter nothing is bound, on postbacks too, and the grids stay
            // empty.
            if (Page.Request.QueryString[Settings.EDR_ID] == null)
                return;

            if (!IsPostBack)
            {
                // The Application entry is cast directly; if it is missing, AddRange receives null
                // and throws. The "000" sentinel is what ProcessEdrItem rejects as no selection.
                var returnReasons = (List<ReturnReason>)Application[Settings.RETURN_REASONS];
                var reasonList = new List<ReturnReason> {new ReturnReason() {Name = "Select a reason", Code = "000"}};
                reasonList.AddRange(returnReasons);
                
                comboRejectReasons.DataSource = reasonList;
                comboRejectReasons.DataBind();

                // A non-numeric id throws FormatException here, outside any try block.
                var edrInId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(edrInId);
            }
        }

        /// <summary>
        /// Fills both grids from the batch item. When the id is not found, each grid gets a single
        /// Error row and cheque_id stays empty, so a later Return click fails converting "" and
        /// only shows that exception's message.
        /// </summary>
        private void FillEdrInfo(long edrInId)
        {
            var receiver = new List<NameValue>();
            var originator = new List<NameValue>();

            var batchItem = _inTrxRepo.GetEdrBatchInById(edrInId);
            if (batchItem == null)
            {
                receiver.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                originator.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else
            {
                LabelTraceNumber.Text = batchItem.TransactionId;
                cheque_id.Value = edrInId.ToString();

                // Bank names come from the application-level bank details: the receiver side uses
                // BankCode and the originator side uses OtherBankCode.
                var bank = WebUtilities.GetBankDetailFromApplication(Application, batchItem.BankCode, _branchRepo);

                receiver.Add(new NameValue {Name = "Bank Name", Value = bank.Name});
                receiver.Add(new NameValue {Name = "Branch Name", Value = batchItem.BranchName});
                receiver.Add(new NameValue {Name = "Routing No", Value = batchItem.RoutingNumber});
                receiver.Add(new NameValue {Name = "Account No", Value = batchItem.ReceiverAccount});
                receiver.Add(new NameValue {Name = "Name", Value = batchItem.ReceiverName});

                bank = WebUtilities.GetBankDetailFromApplication(Application, batchItem.OtherBankCode, _branchRepo);
                originator.Add(new NameValue {Name = "Bank Name", Value = bank.Name});
                // The amount and the currency code are joined with one space, and null sender
                // fields are shown as empty strings.
                originator.Add(new NameValue {Name = "Amount", Value = batchItem.Amount + " " + batchItem.Currency});
                originator.Add(new NameValue {Name = "Sender Account", Value = batchItem.SenderAccount ?? ""});
                originator.Add(new NameValue {Name = "Sender Name", Value = batchItem.SenderName ?? ""});

                var returnReasons = (List<ReturnReason>)Application[Settings.RETURN_REASONS];
                var reasonList = new List<ReturnReason> { new ReturnReason() { Name = "Select a reason", Code = "000" } };
                reasonList.AddRange(returnReasons);

                // Rebinding replaces the items bound in Page_Load, so the list holds the sentinel
                // only once.
                comboRejectReasons.DataSource = reasonList;
                comboRejectReasons.DataBind();
            }

            gridviewReceiver.DataSource = receiver;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = originator;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Only a button whose ID is "Return" does anything; any other sender falls through
        /// silently. All exceptions, including a bad cheque_id, end up as the on-screen message.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                var button = (Button) sender;
                var edrInId = Convert.ToInt64(cheque_id.Value);
                if (button.ID == "Return")
                {
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    // Sends the selected reason's code and display text together with the current
                    // user name.
                    _inTrxRepo.AddUpdateEdrInReturn(edrInId, EdrInStatusByMaker,
                        comboRejectReasons.SelectedValue, comboRejectReasons.SelectedItem.Text, UserName, "", 1);

                    if (_inTrxRepo.IsError)
                        ShowMessage(true, "Error: " + _inTrxRepo.Message);
                    else
                    {
                        ShowMessage(true, "Item marked as return.");
                        // A logging failure is swallowed so the item stays marked and the success
                        // message stands.
                        try
                        {
                            _logRepo.AddLog(string.Format("Dishonored: ID:{0}, {1}", edrInId, comboRejectReasons.SelectedItem.Text),
                                            ActionType.ReturnEdrIn, UserName);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
