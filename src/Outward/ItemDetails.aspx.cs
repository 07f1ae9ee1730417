/*
 * Shows one outward item, chosen by an id in the query string, as two grids of name/value rows:
 * one for the receiver side and one for the originator side. It also fills the reject reason list.
 * Bank names come from the application-level bank details through WebUtilities. When no item is
 * found, each grid gets a single Error row instead.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Core.DAL.Entities;
using Core.DAL.Repo;
using RtgsWeb.Utilities;

namespace RtgsWeb.Outward
{
    public partial class ItemDetails : System.Web.UI.Page
    {
        private readonly OutwardTransRepo _outRepo = new OutwardTransRepo();
        private readonly BranchRepo _branchRepo;
        private readonly ApplicationRepository _appRepo;
        protected ItemDetails()
        {
            // Both repositories share _outRepo's context.
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_outRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_outRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            PanelError.Visible = false;
            // The error panel is hidden on every request before the id check; with no id nothing
            // is loaded.
            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            // Loads only on the first request; the grids and list keep their data through view
            // state on postbacks.
            if (!IsPostBack)
            {
                var edrId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(edrId);
            }
        }

        private void FillEdrInfo(long edrId)
        {
            var lstReceiver = new List<NameValue>();
            var lstOriginator = new List<NameValue>();
            var info = _outRepo.GetEdrBatchOutById(edrId);
            if (info == null)
            {
                lstReceiver.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrId });
                lstOriginator.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrId });
            }
            else
            {
                LabelTraceNumber.Text = info.TransactionId;
                cheque_id.Value = edrId.ToString();

                // The receiver side uses info.BankCode, and the originator side below uses
                // info.OtherBankCode.
                var bankDetail = WebUtilities.GetBankDetailFromApplication(Application, info.BankCode, _branchRepo);
                lstReceiver.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                lstReceiver.Add(new NameValue { Name = "Branch Name", Value = info.BranchName });
                lstReceiver.Add(new NameValue { Name = "Routing No", Value = info.RoutingNumber });
                lstReceiver.Add(new NameValue { Name = "Account No", Value = info.ReceiverAccount });
                lstReceiver.Add(new NameValue { Name = "Name", Value = info.ReceiverName});

                bankDetail = WebUtilities.GetBankDetailFromApplication(Application, info.OtherBankCode, _branchRepo);
                lstOriginator.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                lstOriginator.Add(new NameValue { Name = "Amount", Value = info.Amount + " " + info.Currency });
                lstOriginator.Add(new NameValue { Name = "Sender Account", Value = info.SenderAccount ?? "" });
                lstOriginator.Add(new NameValue { Name = "Sender Name", Value = info.SenderName ?? "" });
                
                // The placeholder with code "000" is placed first so the list starts with no real
                // reason chosen; the application-wide list itself is not changed, as its entries
                // are added to a new list.
                var lookups= (List<Core.DAL.EFTModel.ReturnReason>) Application[Settings.RETURN_REASONS];
                var reasons = new List<Core.DAL.EFTModel.ReturnReason>()
                {
                    new Core.DAL.EFTModel.ReturnReason()
                    {
                        Name = "Select a reason",
                        Code = "000"
                    }
                };
                reasons.AddRange(lookups);
                comboRejectReasons.DataSource = reasons;
                comboRejectReasons.DataBind();
            }
            // Binding runs on both paths, so a missing item still shows its Error rows.
            gridviewReceiver.DataSource = lstReceiver;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = lstOriginator;
            gridviewOriginator.DataBind();
        }
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
