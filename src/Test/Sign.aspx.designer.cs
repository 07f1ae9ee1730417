namespace RtgsWeb.Test
{
    public partial class Sign
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label label;
    }
}
