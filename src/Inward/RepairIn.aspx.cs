/*
 * Lets a user look up one inward item by numeric id, view its details, and change its settlement
 * date, operating branch or status, one field at a time. A lookup fills the labels and editable
 * controls. The loaded id kept in LabelItemId then becomes the key for every change, so a change
 * only applies to an item after a successful lookup. All three change buttons share one handler
 * that dispatches on the button id, writes an audit log entry through a repository on the same
 * database context, and reloads the item to show the stored values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb;
using RtgsWeb.Utilities;

namespace RtgsWeb.Inward
{
    public partial class RepairIn : SecuredPage
    {
        private LogRepository logRepo;
        private BranchRepo brRepo;

        private readonly InwardTransRepo inTxRepo = new InwardTransRepo();

        protected RepairIn()
        {
            // Both helper repositories reuse inTxRepo's database context.
            logRepo = new LogRepository { DB = inTxRepo.DB };
            brRepo = new BranchRepo { DB = inTxRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) return;

            ShowMessage(false, "");
            // Only the id, trace number, file name and date are cleared; amount, account and name
            // keep their markup text.
            ClearEdrInfo();

            LoadBranches();
            LoadStatusList();

        }

        private void ClearEdrInfo()
        {
            // Clearing LabelItemId matters because the change handler uses its text as the item
            // key.
            LabelItemId.Text = LabelTraceNo.Text = LabelFileName.Text =
                    TextSettDate.Text = "";
        }

        private void LoadStatusList()
        {
            ddlStatus.DataBindWithEnum<InItemStatus>();
        }

        private void LoadBranches()
        {
            // Values are BranchId, the same form used when selecting the item's branch at load
            // time.
            ddlOperBranch.DataBindShortcut(brRepo.GetOwnActiveBranches(Settings.GetOwnBankCode()), "BranchName", "BranchId");
        }
        private string GetBatchInfo()
        {
            // Reads the labels, so it reflects the last item loaded, with the id and number
            // wrapped in bold tags.
            return "ID: <b>" + LabelItemId.Text + "</b> No: <b>" + LabelTraceNo.Text + "</b>";
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }        

        protected void ButtonFind_Click(object sender, EventArgs e)
        {
            LoadBatchInfo(TextItemIdFind.Text);

        }

        private void LoadBatchInfo(string edrIdTxt)
        {
            try
            {
                // Non-numeric text throws a FormatException and too-large numbers throw an
                // OverflowException; both land in the catch below.
                long edrId = Convert.ToInt64(edrIdTxt);
                var edrIn = inTxRepo.GetEdrBatchInById(edrId);
                LoadEdrInfo(edrIn);
            }
            catch (Exception ex)
            {
                // Both the typed id and the exception text are HTML-encoded before going into the
                // label.
                ShowMessage(true,"Error : "+HttpUtility.HtmlEncode(edrIdTxt)+" : " + HttpUtility.HtmlEncode(ex.FullMessage()));
            }
        }

        private void LoadEdrInfo(EdrBatchIn edrIn)
        {
            if (edrIn == null)
            {
                ShowMessage(true,"Not Found");
                ClearEdrInfo();
                return;
            }

            LabelAmount.Text = edrIn.Amount + " (" + edrIn.Currency + ")";
            LabelAcc.Text = edrIn.ReceiverAccount;
            LabelName.Text = edrIn.ReceiverName;
            LabelItemId.Text = edrIn.EdrInId.ToString();
            LabelTraceNo.Text = edrIn.TransactionId;
            LabelFileName.Text = edrIn.FilenameItem;
            // The date is shown as day/month/year with slashes in the box that the settlement date
            // change reads back.
            TextSettDate.Text = string.Format("{0:dd/MM/yyyy}",edrIn.SettlementDate);

            try
            {
                // Setting SelectedValue to a value not in the list throws in ASP.NET; the empty
                // catch keeps the previous selection, for example when the item's branch is not
                // among the active own branches.
                ddlOperBranch.SelectedValue = edrIn.BranchId + "";
            }
            catch
            {
            }

            try
            {
                // Same guard for a status that has no matching list entry.
                ddlStatus.SelectedValue = edrIn.Status.ToString();
            }
            catch
            {
            }

            ShowMessage(true,"Item Found");

        }

        protected void ButtonChange_Click(object sender, EventArgs e)
        {
            string log= string.Empty;
            try
            {
                // The clicked button's id picks the field; an unmatched id changes nothing and
                // leaves the log text empty.
                switch (((Button)sender).ID)
                {
                    case "ButtonSettDate":
                        DateTime date = GetDateTime(TextSettDate);
                        // A MinValue result is treated as an unparseable date, which raises the
                        // error shown by the outer catch.
                        if (date != DateTime.MinValue)
                        {
                            inTxRepo.ChangeEdrInFields(LabelItemId.Text, "SettlementDate",date, UserName);
                            log = string.Format("ID:{0}, Field:{1}, New Value: {2} ", LabelItemId.Text,
                                "SettlementDate", date);
                        }
                        else
                            throw new Exception("Invalid Date");
                        break;
                    case "ButtonOperBranch":
                        // The selected branch is converted twice, once for the change and once for
                        // the log text.
                        inTxRepo.ChangeEdrInFields(LabelItemId.Text, "OwnBranch", Convert.ToInt64(ddlOperBranch.SelectedValue), UserName);
                        log = string.Format("ID:{0}, Field:{1}, New Value: {2} ", LabelItemId.Text,
                            "OwnBranch", Convert.ToInt64(ddlOperBranch.SelectedValue));
                        break;
                    case "ButtonStatus":
                        inTxRepo.ChangeEdrInFields(LabelItemId.Text, "Status", Convert.ToInt32(ddlStatus.SelectedValue), UserName);
                        log = string.Format("ID:{0}, Field:{1}, New Value: {2} ", LabelItemId.Text,
                            "Status", Convert.ToInt32(ddlStatus.SelectedValue));
                        break;
                }
                try
                {
                    // A logging failure is swallowed so that a stored change is still reported as
                    // a success.
                    logRepo.AddLog(log, ActionType.Change, UserName);
                }
                catch
                { 
                }
                // Reloading from the find box shows the values as stored after the change.
                LoadBatchInfo(TextItemIdFind.Text);
                ShowMessage(true,"Success : "+ ((Button)sender).ID);
            }
            catch (Exception ex)
            {
                ShowMessage(true,"Exception: "+((Button)sender).ID+ " : " + ex.Message);
            }
        }

        private DateTime GetDateTime(TextBox textBox)
        {
            // The parsing extension is called on a default DateTime, and its result drives the
            // MinValue check in the change handler.
            return new DateTime().getDateFromString(textBox.TrimmedText());
        }

    }
}
