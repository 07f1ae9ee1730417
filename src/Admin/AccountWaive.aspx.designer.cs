namespace RtgsWeb.Admin
{
    public partial class AccountWaive
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.TextBox txtAcc;

        protected global::System.Web.UI.WebControls.Button ButtonGetAcc;

        protected global::System.Web.UI.WebControls.Button ButtonAddAcc;

        protected global::System.Web.UI.WebControls.Label LabelBranch;

        protected global::System.Web.UI.WebControls.GridView gridviewActive;

        protected global::System.Web.UI.ScriptManager ScriptManager1;
    }
}
