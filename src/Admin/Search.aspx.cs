/*
 * Searches payment items by settlement date, amount, bank and sender or receiver details, and
 * shows them in a paged grid. The first request fills the bank list with an "Any Bank" entry ahead
 * of every bank. SearchItems checks the inputs, picks the inward or outward search from the type
 * list, shows the count and returns the results for binding. Paging runs the search again with the
 * current inputs.
 */
using System;
using System.Linq;
using System.Web.UI;
using RtgsWeb.Utilities;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.DAL.EFTModel;

namespace RtgsWeb.Admin
{
    public partial class Search : SecuredPage
    {
        private readonly Core.DAL.Repo.BatchRepository batchRepo = new Core.DAL.Repo.BatchRepository();

        protected Search()
        {
            // The branch repository reuses the batch repository's DB so both read through one data
            // context.
            branchRepository = new BranchRepo() { DB = batchRepo.DB };
        }

        #region Properties

        BranchRepo branchRepository;

        #endregion
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage (false, "");
                LoadBanks ();
            }
        }

        private void LoadBanks()
        {
            ddlBanks.Items.Clear();
            // "0" means no bank filter and is the value SearchItems treats as empty; each bank's
            // list value is its BankCode.
            ddlBanks.Items.Add(new ListItem("Any Bank", "0"));
            foreach(var bank in branchRepository.GetAllBanks())
            {
                ddlBanks.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            ddlBanks.DataBind();
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        
        protected void BtnClear_Click(object sender, EventArgs e)
        {
            ddlBanks.SelectedIndex = 0;
            tbAmntFrom.Text = tbAmntTo.Text = tbRecvName.Text = tbRecvAcc.Text = tbSendName.Text = tbSendAcc.Text = tbsettDate.Text = tbDateTo.Text = "";
            // Binding null empties the grid.
            gvItems.DataSource = null;
            gvItems.DataBind();
        }

        protected void BtnSearch_Click(object sender, EventArgs e)
        {
            // A new search starts from the first grid page.
            GetItems(true);
        }
        
        private void ShowDetails (bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void GetItems(bool reset = false)
        {
            if (reset)
                gvItems.PageIndex = 0;

            // SearchItems returns null when validation fails, which binds an empty grid next to
            // the error message.
            gvItems.DataSource = SearchItems ();
            gvItems.DataBind();

        }

        protected void gvItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The query is rebuilt from the fields as they are now, so edits made since the last
            // search take effect on page change.
            gvItems.PageIndex = e.NewPageIndex;
            GetItems(false);
        }

        protected object SearchItems()
        {
            decimal amntFrom  = 0, amntTo = 0;
            // The type list is not part of this check, so a search needs at least one text filter
            // or a chosen bank.
            if (string.IsNullOrWhiteSpace(tbsettDate.Text) &&
                 string.IsNullOrWhiteSpace(tbRecvName.Text) &&
                 string.IsNullOrWhiteSpace(tbRecvAcc.Text) &&
                 string.IsNullOrWhiteSpace(tbSendName.Text) &&
                 string.IsNullOrWhiteSpace (tbSendAcc.Text) &&
                 string.IsNullOrWhiteSpace(tbAmntTo.Text) && 
                 string.IsNullOrWhiteSpace(tbAmntFrom.Text) &&
                 ddlBanks.SelectedValue == "0")
            {
                ShowMessage(true, "Search Option Empty");
                return null;
            }

            try
            {
                // A bad number throws and is caught below. Example: From "100" with To blank gives
                // 100 to 100, an exact amount; From blank with To "500" gives 0 to 500; both blank
                // give 0 and 0.
                if (!string.IsNullOrWhiteSpace(tbAmntFrom.Text))
                {
                    amntFrom = Convert.ToDecimal(tbAmntFrom.Text);
                }

                if (!string.IsNullOrWhiteSpace(tbAmntTo.Text))
                {
                    amntTo = Convert.ToDecimal(tbAmntTo.Text);
                }
                else amntTo = amntFrom;
            }
            catch
            {
                ShowMessage(true, "Invalid Amount");
                return null;
            }

            // The dates stay at MinValue when no start date is entered; the range helper runs only
            // when one is, with the end date box passed even if blank.
            DateTime from = DateTime.MinValue, to = DateTime.MinValue;
            
            if (!string.IsNullOrWhiteSpace(tbsettDate.Text) && 
                !WebUtilities.GetDateFromTo(tbsettDate.Text, tbDateTo.Text, out from, out to))
            {
                ShowMessage(true, "Date Error.");
                return null;
            }
            
            // Whitespace-only entries are passed on as empty strings.
            string recv_name = string.IsNullOrWhiteSpace(tbRecvName.Text) ? "" : tbRecvName.Text;
            string recv_acc  = string.IsNullOrWhiteSpace(tbRecvAcc.Text)  ? "" : tbRecvAcc.Text;
            string send_name = string.IsNullOrWhiteSpace(tbSendName.Text) ? "" : tbSendName.Text;
            string send_acc  = string.IsNullOrWhiteSpace(tbSendAcc.Text)  ? "" : tbSendAcc.Text;

            int intType = Convert.ToInt32(ddlType.SelectedValue);

            // Inward and Dd types go to the inward search and any other type to the outward
            // search, with the same arguments in the same order.
            if (intType == (int)Core.Utilities.ItemType.Inward || intType == (int)Core.Utilities.ItemType.Dd)
            {
                var results = batchRepo.SearchInwardItems(from, to, amntFrom, amntTo, recv_name, ddlBanks.SelectedValue, recv_acc, intType, send_acc, send_name);
                ShowMessage(true, results.Count() + " items found. ");
                return results;
            }
            else {
                var results = batchRepo.SearchOutwardItems(from, to, amntFrom, amntTo, recv_name, ddlBanks.SelectedValue, recv_acc, intType, send_acc, send_name);
                ShowMessage(true, results.Count() + " items found. ");
                return results;
            }
        }

        #endregion
    }
}
