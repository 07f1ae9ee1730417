namespace RtgsWeb.Outward
{
    public partial class EditItemInst055
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField hfEdrOutId;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.CheckBox cbMisc;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.TextBox tbOtherRt;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.Label labelAmountWord;
        protected global::System.Web.UI.WebControls.DropDownList ddlPriority;
        protected global::System.Web.UI.WebControls.Label label3;
        protected global::System.Web.UI.WebControls.TextBox tbPurpose;
        protected global::System.Web.UI.WebControls.Button btCreateItem;
        protected global::System.Web.UI.WebControls.Button btnDeleteItem;
    }
}
