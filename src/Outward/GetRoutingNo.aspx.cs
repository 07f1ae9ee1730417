/*
 * Lets a user pick a bank, then one of its branches, and shows that branch's district. Changing
 * the bank rebinds the branch list, and both that and a branch change refresh the district label
 * from an application-wide dictionary.
 */
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.DAL.Utils;
using System;

namespace RtgsWeb.Outward
{
    public partial class GetRoutingNo : System.Web.UI.Page
    {
        BranchRepo branchRepository = new BranchRepo();

        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks keep the bank items in view state, so reloading would reset the selection.
            if (!IsPostBack)
            {
                loadBanks();
            }
        }
        #endregion

        #region Helpers

        private void loadBanks()
        {
            this.DropDownListBank.Items.Clear();
            this.DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem("Select a Bank", "0"));
            foreach (Bank Bank in branchRepository.GetAllBanks())
            {
                this.DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem(Bank.BankName + " - " + Bank.BankCode, Bank.BankCode));
            }
            this.DropDownListBank.DataBind();
        }

        private void loadBranches()
        {
            var Branches = branchRepository.GetBranchesByBank(this.DropDownListBank.SelectedValue);
            this.DropDownListBranch.DataSource = Branches;
            this.DropDownListBranch.DataBind();

            // Runs after binding so the label matches the branch now selected in the new list.
            ShowBranch ();
            this.DropDownListBranch.Focus();
        }
        #endregion

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadBranches();
        }

        protected void DropDownListBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBranch();
            this.DropDownListBranch.Focus();
        }

        private void ShowBranch ()
        {
            try
            {
                // The key is two characters from index 3 of the branch value, e.g. "ABC12XYZ"
                // gives "12".
                labelDist.Text = ((System.Collections.Generic.Dictionary<string, string>)Application[Utilities.Settings.DISTRICT])[DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                // Reached when the value is under five characters, the key is absent or the
                // application entry is missing.
                labelDist.Text = "Not Found";
            }
        }
    }
}
