namespace RtgsWeb.Report
{
    public partial class ReportOutward
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.DropDownList ddlReportName;

        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;

        protected global::System.Web.UI.WebControls.DropDownList ddlDate;

        protected global::System.Web.UI.WebControls.TextBox tbFromDate;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.TextBox tbToDate;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;

        protected global::System.Web.UI.WebControls.Image Image2;

        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;

        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;

        protected global::System.Web.UI.WebControls.Button btnGenReport;

        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}
