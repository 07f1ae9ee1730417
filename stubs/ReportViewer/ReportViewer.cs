// Stand-in for Microsoft.Reporting.WebForms.ReportViewer (Microsoft.ReportViewer.WebForms is not served by
// any package registry, and the .rdlc report designs are not part of this program). It does not lay out a
// report: LocalReport.Refresh() turns the parameters into a list and each bound data source into a plain
// HTML table, and the viewer writes that HTML (kept in view state, so it survives postbacks until Reset).
namespace Microsoft.Reporting.WebForms
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ReportViewer : WebControl
    {
        private LocalReport localReport;

        public ReportViewer()
        {
            localReport = new LocalReport(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LocalReport LocalReport
        {
            get { return localReport; }
        }

        public ProcessingMode ProcessingMode
        {
            get { return (ProcessingMode)(ViewState["ProcessingMode"] ?? ProcessingMode.Local); }
            set { ViewState["ProcessingMode"] = value; }
        }

        internal string ReportHtml
        {
            get { return (string)ViewState["ReportHtml"] ?? ""; }
            set { ViewState["ReportHtml"] = value; }
        }

        public void Reset()
        {
            localReport = new LocalReport(this);
            ReportHtml = "";
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(ReportHtml);
        }
    }

    public enum ProcessingMode
    {
        Local,
        Remote
    }
}
