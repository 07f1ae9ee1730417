namespace RtgsWeb.Outward
{
    public partial class InwardReturn
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl itemList;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
    }
}
