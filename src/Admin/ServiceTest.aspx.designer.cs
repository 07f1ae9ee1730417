namespace RtgsWeb.Admin
{
    public partial class ServiceTest
    {
        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Label labelName;
    }
}
