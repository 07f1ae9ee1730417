namespace RtgsWeb.Outward
{
    public partial class NBRPayment055
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField hfEdrOutId;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;
        protected global::System.Web.UI.WebControls.Panel panelSenderName;
        protected global::System.Web.UI.WebControls.TextBox tbSenderName;
        protected global::System.Web.UI.WebControls.TextBox tbBalance;
        protected global::System.Web.UI.WebControls.Label lbAccOpMode;
        protected global::System.Web.UI.WebControls.TextBox tbAmount;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.Label labelAmountWord;
        protected global::System.Web.UI.WebControls.DropDownList ddlPriority;
        protected global::System.Web.UI.WebControls.Label label3;
        protected global::System.Web.UI.WebControls.TextBox txtPurpose;
        protected global::System.Web.UI.HtmlControls.HtmlImage imgSign;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranch;
        protected global::System.Web.UI.WebControls.TextBox tbRcvAccountNum;
        protected global::System.Web.UI.WebControls.Panel panelRecvName;
        protected global::System.Web.UI.WebControls.TextBox tbRcvName;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TextBox tb_CustomsOfficeCode;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::System.Web.UI.WebControls.TextBox tb_RegYear;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected global::System.Web.UI.WebControls.TextBox tb_RegNumber;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
        protected global::System.Web.UI.WebControls.TextBox tb_DeclarantCode;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator4;
        protected global::System.Web.UI.WebControls.TextBox tb_CustomerMobileNumber;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator5;
        protected global::System.Web.UI.WebControls.Button btCreateItem;
        protected global::System.Web.UI.WebControls.Button btnDeleteItem;
    }
}
