namespace RtgsWeb.Outward
{
    public partial class OneToMany
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Label Label4;

        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;

        protected global::System.Web.UI.WebControls.Button btParseXlsFile;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Image Image2;

        protected global::System.Web.UI.WebControls.Panel PanelError;

        protected global::System.Web.UI.WebControls.Label labelError;

        protected global::System.Web.UI.WebControls.TextBox tbsettDate;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.DropDownList ddlPriority;

        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;

        protected global::System.Web.UI.WebControls.TextBox tbSenderName;

        protected global::System.Web.UI.WebControls.TextBox tbSenderAcc;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.Image Image3;

        protected global::System.Web.UI.WebControls.GridView gridviewItems;

        protected global::System.Web.UI.WebControls.Button BtInsertItems;
    }
}
