// Stand-in for Microsoft.Reporting.WebForms.LocalReport (see ReportViewer.cs): it keeps the report path,
// data sources and parameters, and Refresh() renders them as plain HTML for its ReportViewer.
namespace Microsoft.Reporting.WebForms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web;

    /// <summary>
    /// ReportPath and EnableExternalImages are stored but never read, so no report design is
    /// loaded. The library, by contrast, lays the report out from that path. Refresh renders
    /// whatever parameters and sources are held at that moment.
    /// </summary>
    public class LocalReport
    {
        private readonly ReportViewer owner;
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();
        private readonly Collection<ReportDataSource> dataSources = new Collection<ReportDataSource>();

        internal LocalReport(ReportViewer owner)
        {
            this.owner = owner;
        }

        public string ReportPath { get; set; }

        public bool EnableExternalImages { get; set; }

        public Collection<ReportDataSource> DataSources
        {
            get { return dataSources; }
        }

        /// <summary>
        /// A parameter replaces any earlier one of the same name and is not checked against a
        /// design, unlike the library, which throws for a parameter the report does not define.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                this.parameters.RemoveAll(p => p.Name == parameter.Name);
                this.parameters.Add(parameter);
            }
        }

        public void Refresh()
        {
            var html = new StringBuilder();

            html.Append("<ul class=\"report-parameters\">");
            foreach (var parameter in parameters)
            {
                html.AppendFormat("<li><b>{0}</b>: {1}</li>", Encode(parameter.Name), Encode(string.Join(", ", parameter.Values.Cast<string>())));
            }
            html.Append("</ul>");

            foreach (var dataSource in dataSources)
            {
                html.AppendFormat("<h4>{0}</h4>", Encode(dataSource.Name));
                RenderTable(html, dataSource.Value);
            }

            owner.ReportHtml = html.ToString();
        }

        private static void RenderTable(StringBuilder html, object value)
        {
            var columns = new List<string>();
            var rows = new List<List<string>>();

            var table = value as DataTable;
            if (table != null)
            {
                foreach (DataColumn column in table.Columns)
                    columns.Add(column.ColumnName);
                foreach (DataRow row in table.Rows)
                    rows.Add(row.ItemArray.Select(Text).ToList());
            }
            else if (value is IEnumerable)
            {
                PropertyInfo[] properties = null;
                foreach (var item in (IEnumerable)value)
                {
                    if (item == null)
                        continue;
                    if (properties == null)
                    {
                        properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .Where(p => p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType)).ToArray();
                        columns.AddRange(properties.Select(p => p.Name));
                    }
                    rows.Add(properties.Select(p => Text(p.GetValue(item, null))).ToList());
                }
            }

            html.Append("<table class=\"report-table\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr>");
            foreach (var column in columns)
                html.AppendFormat("<th>{0}</th>", Encode(column));
            html.Append("</tr>");
            foreach (var row in rows)
            {
                html.Append("<tr>");
                foreach (var cell in row)
                    html.AppendFormat("<td>{0}</td>", Encode(cell));
                html.Append("</tr>");
            }
            html.Append("</table>");
            html.AppendFormat("<p>{0} row(s)</p>", rows.Count);
        }

        // Only columns that print as one value are shown: numbers, text, dates, enums (not navigation
        // properties or collections).
        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static string Text(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "");
        }
    }
}
