namespace RtgsWeb.Admin
{
    public partial class CertManager
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.TextBox txtCn;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.TextBox tbsettDate;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.LinkButton linkCert;

        protected global::System.Web.UI.WebControls.TextBox txtMessage;

        protected global::System.Web.UI.WebControls.LinkButton lbTest;
    }
}
