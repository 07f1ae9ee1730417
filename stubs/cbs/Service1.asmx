<%@ WebService Language="C#" Class="RtgsStubs.Service1" %>
// Stand-in for the QuaneTec core banking SOAP service that src/Utilities/QuaneTec.cs calls (bank 055) through
// the proxy RtgsWeb.WebReferenceNew.Service1. Mono's ASP.NET compiles this file at run time under the /cbs/
// application; the proxy's URL setting (RtgsWeb_WebReferenceNew_Service1) points here.
//
// RTGS(user, pass, acc) answers from the same accounts as T24.ashx (App_Data/accounts.txt once T24.ashx has
// moved balances, accounts.txt before that) with a DataSet holding table ACCTINFO, whose columns QuaneTec.cs
// reads by position: NAME, BALANCE, OPMODE, CURRENCY (not read), STATUS, MOBILE. An unknown account gives
// the table with no row. No SIGNATURE table is sent (the pages then show their default image).
// User name and password are accepted and not checked.

namespace RtgsStubs
{
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Services;

    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Service1 : WebService
    {
        [WebMethod]
        public DataSet RTGS(string user, string pass, string acc)
        {
            var table = new DataTable("ACCTINFO");
            table.Columns.Add("NAME");
            table.Columns.Add("BALANCE");
            table.Columns.Add("OPMODE");
            table.Columns.Add("CURRENCY");
            table.Columns.Add("STATUS");
            table.Columns.Add("MOBILE");

            var file = HttpContext.Current.Server.MapPath("~/App_Data/accounts.txt");
            if (!File.Exists(file))
                file = HttpContext.Current.Server.MapPath("~/accounts.txt");

            // AccountNo|Currency|Balance|Name|Address|Mobile|Email|Company
            var account = File.ReadAllLines(file)
                .Where(l => !l.StartsWith("#"))
                .Select(l => l.Split('|'))
                .FirstOrDefault(a => a.Length > 7 && a[0] == (acc ?? "").Trim());
            if (account != null)
                table.Rows.Add(account[3], account[2], "SINGLE", account[1], "ACTIVE", account[5]);

            var result = new DataSet("RTGS");
            result.Tables.Add(table);
            return result;
        }
    }
}
