<%@ WebHandler Language="C#" Class="RtgsStubs.T24Bridge" %>
// Stand-in for the T24 core banking bridge that src/Utilities/T24.cs calls (bank 170). Mono's ASP.NET compiles
// this file at run time under the /cbs/ application; web.config's T_GetAcUrl and T_FTUrl both point here.
//
// Requests are HTTP GETs with query parameters; replies are plain text, in the formats T24.cs parses:
// - account look-up (routineId=rtgs_ac, routineParam=<account>):
//     <account>~<company>~<name>~<currency>~<address>~<balance>~<mobile>~<email>
// - fund transfer input (ftFunction=I, ftMode 0 = check only, ftMode 1 = post) and authorise / delete /
//   reverse (ftFunction A / D / R, txnId=<FT id>):
//     <FT id>/<requestId>/1,<status>          success (T_FtSuccess = 1)
//     <FT id>/<requestId>/-1,<reason>         refused: unknown account, short balance, wrong currency,
//                                             unknown or finished transfer (no comma in <reason>)
// - a request the bridge cannot take (unknown routine or function, an unknown account in the look-up, an
//   internal fault): ERROR|<code>|<message> (T_ErrorToken = ERROR, T_ErrorParser = |).
// Login parameters (loginId, password, rss) and the charge parameters are accepted and not checked.
//
// Balances: accounts.txt beside this file is the opening state; at first use it is copied to
// App_Data/accounts.txt, where balances move. Posted transfers are kept in App_Data/transfers.txt.
// Input (mode 1) moves the money at once and leaves the transfer INAU; A marks it AUTH; D (only INAU)
// and R (INAU or AUTH) move the money back and mark it DEL or REV.

namespace RtgsStubs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Web;

    public class T24Bridge : IHttpHandler
    {
        private const string FtSuccess = "1";
        private const string FtFailure = "-1";
        private const string ErrorToken = "ERROR";
        private const string ErrorParser = "|";

        private static readonly object Sync = new object();

        // Fields of an account line and of a transfer line (see the files' headers).
        private const int AccNo = 0, AccCurrency = 1, AccBalance = 2, AccName = 3, AccAddress = 4, AccMobile = 5, AccEmail = 6, AccCompany = 7;
        private const int FtId = 0, FtStatus = 1, FtRequestId = 2, FtDebit = 3, FtCredit = 4, FtCurrency = 5, FtAmount = 6;

        private const string TransfersHeader = "# Transfers posted through T24.ashx: FtId|Status|RequestId|DebitAccount|CreditAccount|Currency|Amount|Company|Time";

        private string accountsFile;
        private string transfersFile;

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string reply;
            lock (Sync)
            {
                try
                {
                    var dataFolder = context.Server.MapPath("~/App_Data");
                    Directory.CreateDirectory(dataFolder);
                    accountsFile = Path.Combine(dataFolder, "accounts.txt");
                    transfersFile = Path.Combine(dataFolder, "transfers.txt");
                    if (!File.Exists(accountsFile))
                        File.Copy(context.Server.MapPath("~/accounts.txt"), accountsFile);
                    if (!File.Exists(transfersFile))
                        File.WriteAllText(transfersFile, TransfersHeader + Environment.NewLine);

                    reply = Answer(context.Request.QueryString);
                }
                catch (Exception e)
                {
                    reply = Error("SYSTEM", e.Message);
                }
            }
            context.Response.Write(reply);
        }

        private string Answer(System.Collections.Specialized.NameValueCollection query)
        {
            if (query["routineId"] != null)
            {
                if (query["routineId"] != "rtgs_ac")
                    return Error("ROUTINE", "Unknown routine " + query["routineId"]);
                return GetAccount((query["routineParam"] ?? "").Trim());
            }

            switch (query["ftFunction"])
            {
                case "I":
                    return InputTransfer(query);
                case "A":
                case "D":
                case "R":
                    return ChangeTransfer(query["ftFunction"], query["txnId"] ?? "", query["requestId"] ?? "");
                default:
                    return Error("FUNCTION", "Unknown ftFunction " + query["ftFunction"]);
            }
        }

        private string GetAccount(string accNo)
        {
            var account = FindAccount(ReadLines(accountsFile), accNo);
            if (account == null)
                return Error("AC01", "Account not found " + accNo);

            return string.Join("~", account[AccNo], account[AccCompany], account[AccName], account[AccCurrency],
                account[AccAddress], account[AccBalance], account[AccMobile], account[AccEmail]);
        }

        private string InputTransfer(System.Collections.Specialized.NameValueCollection query)
        {
            var requestId = query["requestId"] ?? "";
            var accounts = ReadLines(accountsFile);
            var transfers = ReadLines(transfersFile);

            var debit = FindAccount(accounts, query["debitAccount"]);
            if (debit == null)
                return Reply("", requestId, FtFailure, "DEBIT ACCOUNT NOT FOUND " + query["debitAccount"]);
            var credit = FindAccount(accounts, query["creditAccount"]);
            if (credit == null)
                return Reply("", requestId, FtFailure, "CREDIT ACCOUNT NOT FOUND " + query["creditAccount"]);

            decimal amount;
            if (!decimal.TryParse(query["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                return Reply("", requestId, FtFailure, "INVALID AMOUNT " + query["amount"]);

            var currency = query["debitCurrency"];
            if (debit[AccCurrency] != currency || credit[AccCurrency] != currency)
                return Reply("", requestId, FtFailure, "CURRENCY MISMATCH " + currency);

            if (Balance(debit) < amount)
                return Reply("", requestId, FtFailure, "INSUFFICIENT FUNDS IN " + debit[AccNo]);

            var ftId = "FT" + DateTime.Now.ToString("yy") + DateTime.Now.DayOfYear.ToString("000")
                       + (Records(transfers).Count() + 1).ToString("00000");

            // Mode 0 only checks; its id is the one the next posting will get.
            if (query["ftMode"] != "1")
                return Reply(ftId, requestId, FtSuccess, "CHECKED");

            SetBalance(debit, Balance(debit) - amount);
            SetBalance(credit, Balance(credit) + amount);
            transfers.Add(new[]
            {
                ftId, "INAU", requestId, debit[AccNo], credit[AccNo], currency,
                amount.ToString("0.00", CultureInfo.InvariantCulture), query["ftCompanyId"] ?? "",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
            WriteLines(accountsFile, accounts);
            WriteLines(transfersFile, transfers);

            return Reply(ftId, requestId, FtSuccess, "INAU");
        }

        private string ChangeTransfer(string function, string txnId, string requestId)
        {
            var accounts = ReadLines(accountsFile);
            var transfers = ReadLines(transfersFile);

            var transfer = Records(transfers).FirstOrDefault(t => t[FtId] == txnId);
            if (transfer == null)
                return Reply(txnId, requestId, FtFailure, "TRANSACTION NOT FOUND " + txnId);

            var status = transfer[FtStatus];
            if (function == "A")
            {
                if (status != "INAU")
                    return Reply(txnId, requestId, FtFailure, "TRANSACTION IS " + status);
                transfer[FtStatus] = "AUTH";
            }
            else
            {
                if (status != "INAU" && !(function == "R" && status == "AUTH"))
                    return Reply(txnId, requestId, FtFailure, "TRANSACTION IS " + status);

                var debit = FindAccount(accounts, transfer[FtDebit]);
                var credit = FindAccount(accounts, transfer[FtCredit]);
                if (debit == null || credit == null)
                    return Reply(txnId, requestId, FtFailure, "ACCOUNT OF TRANSACTION NOT FOUND");

                var amount = decimal.Parse(transfer[FtAmount], CultureInfo.InvariantCulture);
                SetBalance(debit, Balance(debit) + amount);
                SetBalance(credit, Balance(credit) - amount);
                transfer[FtStatus] = function == "D" ? "DEL" : "REV";
                WriteLines(accountsFile, accounts);
            }
            WriteLines(transfersFile, transfers);

            return Reply(txnId, requestId, FtSuccess, transfer[FtStatus]);
        }

        private static string Reply(string ftId, string requestId, string status, string message)
        {
            return ftId + "/" + requestId + "/" + status + "," + message.Replace(",", " ");
        }

        private static string Error(string code, string message)
        {
            return ErrorToken + ErrorParser + code + ErrorParser + message;
        }

        // Every line split at '|'; comment lines are kept as they are and written back unchanged.
        private static List<string[]> ReadLines(string file)
        {
            return File.ReadAllLines(file).Select(l => l.Split('|')).ToList();
        }

        private static void WriteLines(string file, List<string[]> lines)
        {
            File.WriteAllLines(file, lines.Select(l => string.Join("|", l)).ToArray());
        }

        private static IEnumerable<string[]> Records(List<string[]> lines)
        {
            return lines.Where(l => l.Length > 1 && !l[0].StartsWith("#"));
        }

        private static string[] FindAccount(List<string[]> accounts, string accNo)
        {
            if (string.IsNullOrWhiteSpace(accNo))
                return null;
            return Records(accounts).FirstOrDefault(a => a[AccNo] == accNo.Trim());
        }

        private static decimal Balance(string[] account)
        {
            return decimal.Parse(account[AccBalance], CultureInfo.InvariantCulture);
        }

        private static void SetBalance(string[] account, decimal balance)
        {
            account[AccBalance] = balance.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
