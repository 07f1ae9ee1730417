namespace RtgsWeb
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.Label labelBankName;
        protected global::System.Web.UI.WebControls.Panel NotHead;
        protected global::System.Web.UI.WebControls.Label Notice;
        protected global::System.Web.UI.WebControls.Login LoginUser;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor linkChPass;
        protected global::System.Web.UI.WebControls.Label LabelMessage;
    }
}
