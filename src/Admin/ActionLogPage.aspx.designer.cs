namespace RtgsWeb.Admin
{
    public partial class ActionLogPage
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.TextBox tbFromDate;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.TextBox tbToDate;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;

        protected global::System.Web.UI.WebControls.Image Image2;

        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::System.Web.UI.WebControls.DropDownList ddlType;

        protected global::System.Web.UI.WebControls.Button btnGenReport;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::System.Web.UI.WebControls.Panel panel;

        protected global::System.Web.UI.WebControls.Label label;

        protected global::System.Web.UI.WebControls.GridView gridviewItems;
    }
}
