namespace RtgsWeb.Outward
{
    public partial class ItemStatus170
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl fsSummary;
        protected global::System.Web.UI.WebControls.Label LabelBank;
        protected global::System.Web.UI.WebControls.LinkButton linkForChecker;
        protected global::System.Web.UI.WebControls.LinkButton linkRemake;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Fieldset1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.LinkButton linkReadySend;
        protected global::System.Web.UI.WebControls.LinkButton linkSent;
        protected global::System.Web.UI.WebControls.LinkButton linkSentFailed;
        protected global::System.Web.UI.WebControls.LinkButton linkSentAck;
        protected global::System.Web.UI.WebControls.LinkButton linkSentNak;
        protected global::System.Web.UI.WebControls.LinkButton linkFutureDated;
        protected global::System.Web.UI.WebControls.LinkButton linkPending;
        protected global::System.Web.UI.WebControls.LinkButton linkProcessing;
        protected global::System.Web.UI.WebControls.LinkButton linkCancelled;
        protected global::System.Web.UI.WebControls.LinkButton linkRejected;
        protected global::System.Web.UI.WebControls.LinkButton linkCompleted;
        protected global::System.Web.UI.WebControls.LinkButton linkReversed;
        protected global::System.Web.UI.WebControls.HyperLink linkSendOutward;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Fieldset2;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.LinkButton linkReturn;
        protected global::System.Web.UI.WebControls.LinkButton linkReturnBrigde;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl itemList;
        protected global::System.Web.UI.WebControls.Label LabelItems;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Panel panelTask;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
        protected global::System.Web.UI.WebControls.Button btnGetStatus;
        protected global::System.Web.UI.WebControls.Button btnCancelAll;
        protected global::System.Web.UI.WebControls.DropDownList ddPriority;
        protected global::System.Web.UI.WebControls.Button btnChangePriority;
    }
}
