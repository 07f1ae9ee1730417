namespace RtgsWeb.Admin
{
    public partial class CBSSetting
    {
        protected global::System.Web.UI.WebControls.Panel messagePnl;

        protected global::System.Web.UI.WebControls.Label messageLbl;

        protected global::System.Web.UI.WebControls.Label part1Lbl;

        protected global::System.Web.UI.WebControls.Label part2Lbl;

        protected global::System.Web.UI.WebControls.TextBox InputerPass1;

        protected global::System.Web.UI.WebControls.TextBox InputerPass2;

        protected global::System.Web.UI.WebControls.Button InputerPassBtn;

        protected global::System.Web.UI.WebControls.TextBox AuthorizerPass1;

        protected global::System.Web.UI.WebControls.TextBox AuthorizerPass2;

        protected global::System.Web.UI.WebControls.Button AuthorizerPassBtn;
    }
}
