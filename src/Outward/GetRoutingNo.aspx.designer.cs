namespace RtgsWeb.Outward
{
    public partial class GetRoutingNo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.DropDownList DropDownListBank;

        protected global::System.Web.UI.WebControls.DropDownList DropDownListBranch;

        protected global::System.Web.UI.WebControls.Label labelDist;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
