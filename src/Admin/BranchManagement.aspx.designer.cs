namespace RtgsWeb.Admin
{
    public partial class BranchManagement
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.TextBox txtNameShort;

        protected global::System.Web.UI.WebControls.TextBox txtRouting;

        protected global::System.Web.UI.WebControls.TextBox txtPriCode;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxActive;

        protected global::System.Web.UI.WebControls.HiddenField hfSelectedBranchID;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.Button btnEdit;

        protected global::System.Web.UI.WebControls.Button btnClear;

        protected global::System.Web.UI.WebControls.TextBox TxtSearch;

        protected global::System.Web.UI.WebControls.Button ButtonSearch;

        protected global::System.Web.UI.WebControls.GridView gvBranchList;
    }
}
