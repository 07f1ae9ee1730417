/*
 * Calls the endpoints other systems post to, checks their JSON replies and the rows they leave in
 * the database, then checks the FTP upload of outward files and the Sample page that writes test
 * files. Call posts a form with WebClient and parses the reply as JSON, and Request builds a valid
 * create request that the refusal cases alter one field of. Each test uses a unique request id
 * from TestData, because a request id is accepted only once. The FTP tests write a file into the
 * outward folder, upload it with the configured FTP settings, then read the server copy back and
 * look for the local file in the complete folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Core.DAL.EFTModel;
using Core.Utilities;
using Newtonsoft.Json.Linq;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// The APIs other systems call (Outward/OutwardAPI, Api/OutwardApiIB, Api/TxByAcc), sending the outward files by
    /// FTP (Outward/SendByFtp, to the FTP stand-in) and the tester's sample generator (Outward/Sample).
    /// </summary>
    public class ApiAndFtpTests
    {
        private const string ApiIB = "/Api/OutwardApiIB.aspx";
        private const string Api = "/Outward/OutwardAPI.aspx";

        /// <summary>A valid create request of maker170 to Alpha Bank's head office, with a unique request id.</summary>
        private static Dictionary<string, string> Request(string requestId)
        {
            // ApiUserName and Password are the API credentials; RequestType 1 creates an item,
            // while 0 only validates, as the query-string test shows; the request id is also
            // appended to the sender account so each request has its own account.
            return new Dictionary<string, string>
            {
                ["Amount"] = "1500.456", ["RequestType"] = "1", ["Currency"] = "BDT", ["ReceivingBranchRt"] = "020260008",
                ["ReceiverAccount"] = "2001234567", ["ReceiverName"] = "Karim Traders", ["SenderAccount"] = "ACC" + requestId,
                ["SenderName"] = "Rahim Uddin", ["MakerName"] = "maker170", ["Purpose"] = "Trade payment", ["Prtry"] = "1",
                ["Ustrd"] = "Invoice 42", ["InstructionForNextAgent"] = "None", ["CellNo"] = "01711000000", ["CbsFtId"] = "FT1",
                ["ApiUserName"] = "ibapi", ["Password"] = "ibapi123", ["AltitudeRequestId"] = requestId,
            };
        }

        private static JObject Call(string page, Dictionary<string, string> form)
        {
            using (var client = new WebClient())
            {
                var values = new System.Collections.Specialized.NameValueCollection();
                foreach (var field in form) values[field.Key] = field.Value;
                // UploadValues posts the fields as a form; the reply is decoded as UTF-8 and must
                // be a JSON object, otherwise Parse throws.
                return JObject.Parse(Encoding.UTF8.GetString(client.UploadValues(WebSession.Site + page, values)));
            }
        }

        /// <summary>
        /// Both create endpoints are run with the same request and must give the same result.
        /// </summary>
        [Theory]
        [InlineData(Api)]
        [InlineData(ApiIB)]
        public void ApiCreatesAnItemReadyToSend(string page)
        {
            var id = TestData.Unique("IB");

            var reply = Call(page, Request(id));

            Assert.Equal(0, (int)reply["ErrorCode"]);
            Assert.Equal("Tranasaction OK", (string)reply["ErrorMessage"]);
            using (var db = new EFT_NewEntities())
            {
                var item = db.EdrOuts.Single(a => a.InternetBankingId == id);
                Assert.Equal((string)reply["TransactionId"], item.TransactionId);
                // The created item's transaction id starts with 170, it is stored with status 4
                // and the amount 1500.456 is rounded to 1500.46.
                Assert.StartsWith("170", item.TransactionId);
                Assert.Equal(4, item.Status);
                Assert.Equal("0011", item.ServiceLevel);
                Assert.Equal("001", item.CategoryPurpose);
                Assert.Equal(1500.46m, item.Amount);
                Assert.Equal(1L, item.OwnBranch);
                // The cell number from the request is saved against the sender account.
                Assert.Equal("01711000000", db.AccountMobiles.Single(a => a.AccountNo == "ACC" + id).MobileNo);
                // Two log entries name the item, one by the maker and one by ibchecker; the
                // trailing comma after the id keeps ID:12 from matching ID:123.
                Assert.Equal(2, db.ActionLogs.Count(a => a.Details.Contains("ID:" + item.EdrOutId + ",")
                                                        && (a.UserName == "maker170" || a.UserName == "ibchecker")));
            }
        }

        [Fact]
        public void ValidationOnlyRequestByQueryStringCreatesNothing()
        {
            var id = TestData.Unique("IB");
            // The same request as a URL query with escaped values, with RequestType switched from
            // 1 to 0 below for a validation-only call.
            var query = string.Join("&", Request(id).Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));

            var reply = JObject.Parse(new WebClient().DownloadString(WebSession.Site + Api + "?" + query.Replace("RequestType=1", "RequestType=0")));

            Assert.Equal(0, (int)reply["ErrorCode"]);
            Assert.Equal("Validation OK", (string)reply["ErrorMessage"]);
            using (var db = new EFT_NewEntities())
            {
                Assert.False(db.EdrOuts.Any(a => a.InternetBankingId == id));
            }
        }

        /// <summary>
        /// Each case breaks one field, for example routing number 020260007 fails the check digit
        /// while 099260000 is refused as unknown, and amount 100000001 is just over the
        /// 100000000.00 BDT make limit.
        /// </summary>
        [Theory]
        [InlineData("Password", "wrong", "Invalid UserName or Password")]
        [InlineData("CellNo", "", "Parameter Missing: CellNo")]
        [InlineData("Amount", "-5", "Invalid Value: Amount")]
        [InlineData("Currency", "USD", "Invalid Value: Currency")]
        [InlineData("ReceivingBranchRt", "020260007", "Invalid Receiver Routing No (check digit): 020260007")]
        [InlineData("ReceivingBranchRt", "099260000", "Invalid Receiver Routing No: 099260000")]
        [InlineData("MakerName", "nosuchmaker", "Maker Not Found")]
        [InlineData("Amount", "100000001", "Make Limit Exceeded! Limit: 100000000.00 BDT")]
        [InlineData("SenderName", "Rahim_Uddin", "Empty or Invalid: Sender Name")]
        [InlineData("Ustrd", "Remittance text longer than thirty-five", "Empty or Invalid: Remittance Info")]
        public void ApiRefusesABadRequest(string field, string value, string message)
        {
            var id = TestData.Unique("IB");
            var form = Request(id);
            // Only the named field is replaced, so the reply's error comes from that field alone
            // and no item is stored.
            form[field] = value;

            var reply = Call(ApiIB, form);

            Assert.Equal(1, (int)reply["ErrorCode"]);
            Assert.Equal(message, (string)reply["ErrorMessage"]);
            using (var db = new EFT_NewEntities())
            {
                Assert.False(db.EdrOuts.Any(a => a.InternetBankingId == id));
            }
        }

        [Fact]
        public void ApiRefusesARequestIdTwice()
        {
            // The same form, and so the same request id, is accepted by one endpoint and refused
            // by the other, so the duplicate check spans both.
            var form = Request(TestData.Unique("IB"));
            Assert.Equal(0, (int)Call(ApiIB, form)["ErrorCode"]);

            var reply = Call(Api, form);

            Assert.Equal(1, (int)reply["ErrorCode"]);
            Assert.Equal("Duplicate Altitude Request ID", (string)reply["ErrorMessage"]);
        }

        [Fact]
        public void TxByAccListsTheAccountsOutwardAndInwardItems()
        {
            var id = TestData.Unique("IB");
            var account = "ACC" + id;
            Assert.Equal(0, (int)Call(ApiIB, Request(id))["ErrorCode"]);
            using (var db = new EFT_NewEntities())
            {
                // An inward item whose receiver account is the request's sender account, so both
                // directions belong to one account.
                db.EdrIns.Add(new EdrIn
                {
                    TransactionId = id, ItemType = 10, Status = 1, Amount = 750m, Currency = "BDT", ServiceLevel = "0011",
                    CategoryPurpose = "001", CreationDate = DateTime.Now, SettlementDate = DateTime.Now, ReceiverAccount = account,
                    ReceiverName = "Rahim Uddin", SenderAccount = "3001234567", SenderName = "Beta Exports", OtherRtNo = "030260001",
                    OtherBank = "030", OwnBranch = 1,
                });
                db.SaveChanges();
            }
            // Both dates are today in yyyyMMdd, the format TxByAcc requires.
            var today = DateTime.Now.ToString("yyyyMMdd");

            var reply = Call("/Api/TxByAcc.aspx", new Dictionary<string, string>
            {
                ["Account"] = account, ["DateFrom"] = today, ["DateTo"] = today, ["ApiUserName"] = "ibapi", ["Password"] = "ibapi123",
            });

            Assert.Equal("OK", (string)reply["ErrorMessage"]);
            var txs = reply["Transactions"].ToList();
            Assert.Equal(2, txs.Count);
            // Each line is Type:Amount:BankCode:BankName:Account:Name, the outward item first with
            // the receiver's details and the inward one with the sender's.
            Assert.Equal(new[] { "0:1500.46:020:ABL:2001234567:Karim Traders", "10:750.00:030:BEBL:3001234567:Beta Exports" },
                txs.Select(t => $"{t["Type"]}:{(decimal)t["Amount"]:0.00}:{t["BankCode"]}:{t["BankName"]}:{t["RecvSendAcc"]}:{t["RecvSendName"]}"));
        }

        [Fact]
        public void TxByAccListsAnItemOfABankItDoesNotKnow()
        {
            var id = TestData.Unique("IB");
            using (var db = new EFT_NewEntities())
            {
                // OtherBank 999 is a code the site has no bank name for; the item must still be
                // listed with that code.
                db.EdrIns.Add(new EdrIn
                {
                    TransactionId = id, ItemType = 10, Status = 1, Amount = 80m, Currency = "BDT", ServiceLevel = "0011",
                    CategoryPurpose = "001", CreationDate = DateTime.Now, SettlementDate = DateTime.Now, ReceiverAccount = "ACC" + id,
                    ReceiverName = "Rahim Uddin", SenderAccount = "9001234567", SenderName = "New Bank Customer", OtherRtNo = "999260001",
                    OtherBank = "999", OwnBranch = 1,
                });
                db.SaveChanges();
            }
            var today = DateTime.Now.ToString("yyyyMMdd");

            var reply = Call("/Api/TxByAcc.aspx", new Dictionary<string, string>
            {
                ["Account"] = "ACC" + id, ["DateFrom"] = today, ["DateTo"] = today, ["ApiUserName"] = "ibapi", ["Password"] = "ibapi123",
            });

            Assert.Equal("OK", (string)reply["ErrorMessage"]);
            Assert.Equal("999:9001234567", string.Join(",", reply["Transactions"].Select(t => $"{t["BankCode"]}:{t["RecvSendAcc"]}")));
        }

        [Theory]
        [InlineData("ibapi123", "2026-01-01", "Invalid Format: DateFrom. Format: yyyymmdd")]
        [InlineData("wrong", "20260101", "Invalid UserName or Password")]
        public void TxByAccRefusesABadRequest(string password, string dateFrom, string message)
        {
            var reply = Call("/Api/TxByAcc.aspx", new Dictionary<string, string>
            {
                ["Account"] = "1", ["DateFrom"] = dateFrom, ["DateTo"] = "20261231", ["ApiUserName"] = "ibapi", ["Password"] = password,
            });

            Assert.Equal(1, (int)reply["ErrorCode"]);
            Assert.Equal(message, (string)reply["ErrorMessage"]);
            // On a refused request Transactions is present as a JSON null rather than an empty
            // list.
            Assert.Equal(JTokenType.Null, reply["Transactions"].Type);
        }

        /// <summary>The file as the FTP server holds it in the RTGS folder.</summary>
        private static string OnFtpServer(string name)
        {
            // Reads the uploaded file back with the same host, folder and credentials the site's
            // settings hold.
            using (var client = new WebClient { Credentials = new NetworkCredential(Settings.Name, Settings.Pass) })
            {
                return client.DownloadString("ftp://" + Settings.Ip + "/" + Settings.OutFtp + "/" + name);
            }
        }

        [Fact]
        public void SendByFtpUploadsTheOutwardFilesAndMovesThemToComplete()
        {
            var name = TestData.Unique("ApiFtpTest_") + ".xml";
            File.WriteAllText(Path.Combine(Settings.OutwardPath, name), "<Test>" + name + "</Test>");
            var web = SignInTests.SignIn(TestData.UserLike("sender170"));

            web.Get("/Outward/SendByFtp.aspx");
            // The page reports how many files wait in the outward folder; btnFtp then tests the
            // connection before btnSendAll uploads them.
            Assert.Matches(@"\d+ Outward Files", web.Html);
            web.Post("btnFtp");
            Assert.True(web.Has("FTP connection successful"), web.Html);
            web.Post("btnSendAll");

            Assert.Matches(@"Sent:\d+ Failed:\d+", web.Html);
            Assert.Equal("<Test>" + name + "</Test>", OnFtpServer(name));
            // After a successful upload the local file is moved from the outward folder into its
            // complete subfolder.
            Assert.False(File.Exists(Path.Combine(Settings.OutwardPath, name)));
            Assert.True(File.Exists(Path.Combine(Settings.OutwardPath, Settings.OutLocalComplete, name)));
        }

        [Theory]
        [InlineData("\\", "rtgs", true)]
        [InlineData("/", "rtgs", true)]
        [InlineData("/", "wrong", false)]
        public void TestFtpTakesEitherSeparatorAndNeedsTheRightPassword(string separator, string password, bool works)
        {
            string message;

            // Host and folder are joined with either separator; TestFtp returns null with a failed
            // message when the password is wrong.
            var ftp = DALUtilities.TestFtp(Settings.Ip + separator + Settings.OutFtp, Settings.Name, password, out message);

            Assert.Equal(works, ftp != null);
            Assert.StartsWith(works ? "FTP connection successful" : "FTP connection failed", message);
        }

        [Fact]
        public void UploadFileSaysAlreadySentOrMissingAndPutsTheFileBackWhenTheUploadFails()
        {
            var name = TestData.Unique("ApiFtpTest_") + ".xml";
            var path = Path.Combine(Settings.OutwardPath, name);
            string error;
            File.WriteAllText(path, "<Test/>");

            // A failed upload reports an upload error and leaves the local file where it was, so
            // it can be sent again.
            Assert.False(FileUtil.UploadFile(new FtpHelper(Settings.Ip + "/" + Settings.OutFtp, Settings.Name, "wrong"), name, out error));
            Assert.Equal("Upload Error." + name, error);
            Assert.True(File.Exists(path));

            var ftp = DALUtilities.TestFtp(Settings.Ip + "/" + Settings.OutFtp, Settings.Name, Settings.Pass, out error);
            Assert.True(FileUtil.UploadFile(ftp, name, out error), error);
            // A second upload of the same name is refused as already sent, and a name with no
            // local file is refused as missing.
            Assert.False(FileUtil.UploadFile(ftp, name, out error));
            Assert.Equal("Already Sent: " + name, error);
            Assert.False(FileUtil.UploadFile(ftp, "X" + name, out error));
            Assert.Equal("File is missing: X" + name, error);
        }

        /// <summary>Outward/Sample writes its files here (Server.MapPath("~")/file/Inward, under src).</summary>
        private static readonly string SampleFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "file", "Inward"));

        [Fact]
        public void SampleGeneratesInwardFilesAndAnOutwardItem()
        {
            var user = TestData.UserLike("admin");
            var web = SignInTests.SignIn(user, "Admin@1234");
            // The files present before are recorded so that only files this test made are checked.
            var before = Directory.GetFiles(SampleFolder);

            web.Get("/Outward/Sample.aspx");
            web.Post("idtest");
            Assert.True(web.Has("Sample Inward message generated"), web.Html);
            web.Post("idBank");
            Assert.True(web.Has("Sample Inward message (Bank) generated"), web.Html);
            web.Post("idOut");
            Assert.True(web.Has("One Outward Item Generated."), web.Html);

            var made = Directory.GetFiles(SampleFolder).Except(before).Select(Path.GetFileName).ToList();
            // Each of the four prefixes must appear on at least one new file whose content
            // contains a tag.
            foreach (var prefix in new[] { "RTGS_Inward_", "RTGS_InCrConf_", "RTGS_InwardBank_", "RTGS_InBankCrConf_" })
            {
                Assert.Contains(made, f => f.StartsWith(prefix) && File.ReadAllText(Path.Combine(SampleFolder, f)).Contains("<"));
            }
            using (var db = new EFT_NewEntities())
            {
                // Single holds because the fresh admin copy is the maker of exactly one item, the
                // one Sample generated, stored with status 4 in branch 2.
                var item = db.EdrOuts.Single(a => a.MakerName == user);
                Assert.Equal(4, item.Status);
                Assert.Equal(2L, item.OwnBranch);
            }
        }
        [Fact]
        public void SampleListsTodaysSentItemAndWritesItsRtgsResponse()
        {
            var user = TestData.UserLike("admin");
            var txId = TestData.Unique("S");
            long id;
            using (var db = new EFT_NewEntities())
            {
                // An item with status 2 made today by this user, which the Sample page should
                // offer in ddlOutId.
                var item = new EdrOut
                {
                    TransactionId = txId, ItemType = 0, Status = 2, Amount = 5000m, Currency = "BDT",
                    CategoryPurpose = "001", ServiceLevel = "0011", CreationDate = DateTime.Now, SettlementDate = DateTime.Now,
                    OtherBranch = "020261010", OwnBranch = 1, ReceiverAccount = "2001234567", ReceiverName = "Alpha Customer",
                    SenderAccount = "1001100000001", SenderName = "Test Customer", MakerName = user, Purpose = "Trade",
                };
                db.EdrOuts.Add(item);
                db.SaveChanges();
                id = item.EdrOutId;
            }
            var web = SignInTests.SignIn(user, "Admin@1234");

            web.Get("/Outward/Sample.aspx");
            Assert.True(web.Has("<option value=\"" + id + "\">"), "sent item not listed");
            // Posting the item id with status ACSP makes the page write a response file for that
            // item.
            web.Post("idOutStatus", ("ddlOutId", id.ToString()), ("ddlOutStatus", "ACSP"));

            Assert.True(web.Has("Response generated: RTGS_OutResp_"), web.Html);
            // The response file name ends with _<EdrOutId>.xml, so the pattern finds exactly one
            // file, which must be a camt.054.001.04 message carrying the item's transaction id.
            var file = Directory.GetFiles(SampleFolder, "RTGS_OutResp_*_" + id + ".xml").Single();
            Assert.Contains("<MsgDefIdr>camt.054.001.04</MsgDefIdr>", File.ReadAllText(file));
            Assert.Contains("<TxId>" + txId + "</TxId>", File.ReadAllText(file));
        }
    }
}
