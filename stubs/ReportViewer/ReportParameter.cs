// Stand-in for Microsoft.Reporting.WebForms.ReportParameter (see ReportViewer.cs): a named report parameter.
namespace Microsoft.Reporting.WebForms
{
    using System.Collections.Specialized;

    /// <summary>
    /// A name with string values; the two-argument constructor adds one.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter()
        {
            Values = new StringCollection();
        }

        public ReportParameter(string name, string value) : this()
        {
            Name = name;
            Values.Add(value);
        }

        public string Name { get; set; }

        public StringCollection Values { get; private set; }
    }
}
