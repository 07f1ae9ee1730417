namespace EFT_Proj.Account
{
    public partial class ChangePassword
    {
        protected global::System.Web.UI.WebControls.ChangePassword ChangeUserPassword;
    }
}
