namespace RtgsWeb.Outward
{
    public partial class LiquidityReturn
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField hfEdrOutId;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.Label labelSettDate;
        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.Label labelAmountPending;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.Label labelAmountWord;
        protected global::System.Web.UI.WebControls.Button btCreateItem;
    }
}
