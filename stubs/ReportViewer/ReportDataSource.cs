// Stand-in for Microsoft.Reporting.WebForms.ReportDataSource (see ReportViewer.cs): a named data source,
// a DataTable or any list of objects.
namespace Microsoft.Reporting.WebForms
{
    public class ReportDataSource
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
