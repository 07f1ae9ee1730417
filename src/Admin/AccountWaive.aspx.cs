/*
 * Code-behind for an admin page that searches, adds and deletes account-waive entries through one
 * AccountRepository held for the request. Search and add require at least four trimmed characters.
 * Add and delete finish by running the search again, so the grid shows the current rows.
 * Repository errors are reported through its IsError and Message properties in the shared error
 * panel.
 */
using System;
using Core.DAL.Repo;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class AccountWaive : SecuredPage
    {
        readonly AccountRepository accRepository = new AccountRepository();

        protected AccountWaive()
        {
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Set before base.OnPreInit so that the base page's pre-init code already sees the
            // flag.
            this.BypassChecking = true;
            base.OnPreInit(e);
        }
        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only the first load hides the error panel; postbacks keep whatever message the
                // last action set.
                this.ShowMessage(false,"");
            }
        }

        private void ShowMessage(bool isVisible,string  message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        #region Events
        protected void ButtonGetAcc_Click(object sender, EventArgs e)
        {
            this.SearchAccount();
        }

        private void SearchAccount()
        {
            // Shorter input, such as "123", stops here with a message and leaves the grid as it
            // was.
            if (txtAcc.TrimmedText().Length<4)
            {
                this.ShowMessage(true,"At least 4 chars");
                return;
            }
            var data = this.accRepository.SearchAccWaive(txtAcc.TrimmedText());
            this.gridviewActive.DataSource = data;
            this.gridviewActive.DataBind();
        }

        protected void DeleteAccount(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The account number is read from the row's lbAccno label, so the grid template must
            // contain a Label with that ID.
            var accNo = ((System.Web.UI.WebControls.Label)this.gridviewActive.Rows[e.RowIndex].FindControl("lbAccno")).Text;
            this.accRepository.DeleteAccWaive(accNo);
            this.ShowMessage(true, this.accRepository.IsError? this.accRepository.Message:"Deleted");
            // Rebinding uses the search box text, so the grid reflects the removed row; if the box
            // holds fewer than four characters, the length message replaces the delete result.
            this.SearchAccount();
        }

        protected void ButtonAddAcc_Click(object sender, EventArgs e)
        {
            if (txtAcc.TrimmedText().Length<4)
            {
                this.ShowMessage(true, "At least 4 chars");
                return;
            }
            this.accRepository.InsertAccountWaive(txtAcc.TrimmedText());
            this.ShowMessage(true, this.accRepository.IsError ? this.accRepository.Message : "Added");
            this.SearchAccount();
        }

        #endregion
    }
}
