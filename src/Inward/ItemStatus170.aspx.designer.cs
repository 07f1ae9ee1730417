namespace RtgsWeb.Inward
{
    public partial class ItemStatus170
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl fsSummary;
        protected global::System.Web.UI.WebControls.Label LabelBank;
        protected global::System.Web.UI.WebControls.LinkButton linkInward;
        protected global::System.Web.UI.WebControls.LinkButton linkDd;
        protected global::System.Web.UI.WebControls.LinkButton linkDishonored;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Fieldset2;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.LinkButton LinkCompleted;
        protected global::System.Web.UI.WebControls.LinkButton LinkNotCompleted;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Fieldset3;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl itemList;
        protected global::System.Web.UI.WebControls.Label LabelItems;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
    }
}
