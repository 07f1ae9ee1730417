namespace RtgsWeb
{
    public partial class UnAuthorized
    {
        protected global::System.Web.UI.WebControls.Label message;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor linkChPass;
    }
}
