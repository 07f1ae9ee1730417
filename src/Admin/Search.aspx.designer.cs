namespace RtgsWeb.Admin
{
    public partial class Search
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.DropDownList ddlType;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.TextBox tbDateTo;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.WebControls.DropDownList ddlBanks;
        protected global::System.Web.UI.WebControls.TextBox tbAmntFrom;
        protected global::System.Web.UI.WebControls.TextBox tbAmntTo;
        protected global::System.Web.UI.WebControls.TextBox tbSendName;
        protected global::System.Web.UI.WebControls.TextBox tbSendAcc;
        protected global::System.Web.UI.WebControls.TextBox tbRecvName;
        protected global::System.Web.UI.WebControls.TextBox tbRecvAcc;
        protected global::System.Web.UI.WebControls.Button BtnSearch;
        protected global::System.Web.UI.WebControls.Button BtnClear;
        protected global::System.Web.UI.WebControls.GridView gvItems;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
