// Stand-in for AjaxControlToolkit.CalendarExtender (the AjaxControlToolkit library is not served by any
// package registry). It is a plain server control: no script, no pop-up calendar. The date box it points
// at (TargetControlID) stays an ordinary text box; when Format is set, a small hint with the expected date
// format is written after it.
namespace AjaxControlToolkit
{
    using System.Web;
    using System.Web.UI;

    public class CalendarExtender : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        public string Format
        {
            get { return (string)ViewState["Format"] ?? ""; }
            set { ViewState["Format"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Format))
                writer.Write("<span class=\"date-hint\"> (" + HttpUtility.HtmlEncode(Format) + ")</span>");
        }
    }
}
