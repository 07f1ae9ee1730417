namespace RtgsWeb.Message
{
    public partial class BusinessDay
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Button btSend;
        protected global::System.Web.UI.WebControls.Button btShow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divbatch;
        protected global::System.Web.UI.WebControls.GridView gvbatch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divnobatch;
        protected global::System.Web.UI.WebControls.Label bnotfound;
    }
}
