namespace RtgsWeb.Message
{
    public partial class SettlementReport
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::System.Web.UI.WebControls.HiddenField DateHiddenField;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button btShow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divbatch;
        protected global::System.Web.UI.WebControls.GridView gvBalance;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEntries;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}
