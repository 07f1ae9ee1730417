namespace RtgsWeb.Message
{
    public partial class MessageBank
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAdminSearch;
        protected global::System.Web.UI.WebControls.TextBox tbStartDate;
        protected global::AjaxControlToolkit.CalendarExtender clStartDate;
        protected global::System.Web.UI.WebControls.Image imStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbEndDate;
        protected global::AjaxControlToolkit.CalendarExtender clEndDate;
        protected global::System.Web.UI.WebControls.Image imEndDate;
        protected global::System.Web.UI.WebControls.Button btShow;
        protected global::System.Web.UI.WebControls.Label lbMessageInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divbatch;
        protected global::System.Web.UI.WebControls.GridView gvbatch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divnobatch;
        protected global::System.Web.UI.WebControls.Label bnotfound;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;
        protected global::System.Web.UI.WebControls.TextBox tbMessage;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
