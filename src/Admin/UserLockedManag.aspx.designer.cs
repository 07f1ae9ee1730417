namespace RtgsWeb.Admin
{
    public partial class UserLockedManag
    {
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbUserName;
        protected global::System.Web.UI.WebControls.Button ButtonGetUser;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden inputUserId;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvUserInfo;
        protected global::System.Web.UI.WebControls.Label lbName;
        protected global::System.Web.UI.WebControls.Button btnUnlock;
    }
}
