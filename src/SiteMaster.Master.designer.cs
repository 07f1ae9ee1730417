namespace RtgsWeb
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;

        protected global::System.Web.UI.WebControls.Label labelBankName;

        protected global::System.Web.UI.WebControls.Label lblwelcome;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl menu;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
