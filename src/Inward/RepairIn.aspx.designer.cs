namespace RtgsWeb.Inward
{
    public partial class RepairIn
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox TextItemIdFind;
        protected global::System.Web.UI.WebControls.Button ButtonFind;
        protected global::System.Web.UI.WebControls.Label LabelItemId;
        protected global::System.Web.UI.WebControls.Label LabelTraceNo;
        protected global::System.Web.UI.WebControls.Label LabelAmount;
        protected global::System.Web.UI.WebControls.Label LabelAcc;
        protected global::System.Web.UI.WebControls.Label LabelName;
        protected global::System.Web.UI.WebControls.TextBox TextSettDate;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected global::System.Web.UI.WebControls.Button ButtonSettDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlOperBranch;
        protected global::System.Web.UI.WebControls.Button ButtonOperBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
        protected global::System.Web.UI.WebControls.Button ButtonStatus;
        protected global::System.Web.UI.WebControls.Label LabelFileName;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
