namespace RtgsWeb.Outward
{
    public partial class ItemDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UPCheckItem;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden cheque_id;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label LabelTraceNumber;
        protected global::System.Web.UI.WebControls.GridView gridviewReceiver;
        protected global::System.Web.UI.WebControls.GridView gridviewOriginator;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DropDownList comboRejectReasons;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
