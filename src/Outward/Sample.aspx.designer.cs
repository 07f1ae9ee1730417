namespace RtgsWeb.Outward
{
    public partial class Sample
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.DropDownList ddlOutId;

        protected global::System.Web.UI.WebControls.DropDownList ddlOutStatus;

        protected global::System.Web.UI.WebControls.Button idOutStatus;

        protected global::System.Web.UI.WebControls.Button idInRet;

        protected global::System.Web.UI.WebControls.Button idtest;

        protected global::System.Web.UI.WebControls.Button idBank;

        protected global::System.Web.UI.WebControls.Button idOut;

        protected global::System.Web.UI.WebControls.Button btnDitectDebit;

        protected global::System.Web.UI.WebControls.Button btnIlfIn;

        protected global::System.Web.UI.WebControls.Button btnMessage;
    }
}
