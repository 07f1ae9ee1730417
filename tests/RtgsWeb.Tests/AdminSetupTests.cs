/*
 * Each test signs in afresh as an admin user, loads an admin page in a WebSession and posts fields
 * or postbacks by control name. It then checks both the returned HTML and the database through the
 * repositories. Tests that change data use values unlikely to clash, such as a free bank code from
 * 900 to 999, numbers cut from the clock's ticks, or a random day late in the century, and they
 * undo their changes in finally. The branch limit check and the sign-in holiday check are private
 * and are reached by reflection, and the T24 look-up runs in an application domain of its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// Administration: own branches, other banks (by form and .xls upload), charge-waived accounts, holidays,
    /// settings, core-banking passwords, the signing certificate and the T24 account look-up.
    /// </summary>
    public class AdminSetupTests
    {
        /// <summary>
        /// Resolved once, on first use, and shared by every test in the class.
        /// </summary>
        private static readonly Lazy<string> Admin = new Lazy<string>(() => TestData.UserLike("admin"));

        /// <summary>
        /// Signs in again on every call, so no test shares a session with another, and loads the
        /// page so its form is in hand before any Post.
        /// </summary>
        private static WebSession Open(string page)
        {
            var web = SignInTests.SignIn(Admin.Value, "Admin@1234");
            web.Get(page);
            return web;
        }

        [Fact]
        public void AFailedMdbImportStaysOnItsPage()
        {
            var web = Open("/Admin/OtherBranchesMgmt.aspx");
            // The import is expected to fail because OleDb is not implemented on this runtime;
            // Post throws, and the session still holds the error page.
            Assert.Throws<Exception>(() => web.Post("ButtonMDB"));
            Assert.True(web.Has("OleDb is not implemented"));
            System.Threading.Thread.Sleep(2000); // the failed connection's finalizer has run by now

            // After the failure, a fresh GET must still end on the same page.
            web.Get("/Admin/OtherBranchesMgmt.aspx");
            Assert.EndsWith("/Admin/OtherBranchesMgmt.aspx", web.Url);
        }

        private static string WithCheckDigit(string first8)
        {
            // Appends the ninth digit: by the check-digit cases below, "05515201" becomes
            // "055152013".
            return first8 + first8.CalculateCheckDigit();
        }

        /// <summary>
        /// Collects the codes 900 to 999 that no bank has yet and picks one at random, so repeated
        /// runs rarely meet; if all hundred are taken, the list is empty and indexing it throws.
        /// </summary>
        private static string FreeBankCode()
        {
            using (var db = new EFT_NewEntities())
            {
                var used = db.Banks.Select(a => a.BankCode).ToList();
                var free = Enumerable.Range(900, 100).Select(a => a.ToString()).Where(a => !used.Contains(a)).ToList();
                return free[new Random().Next(free.Count)];
            }
        }

        /// <summary>
        /// Deletes every branch and other-bank account carrying the code, then the bank itself, all
        /// in one SaveChanges.
        /// </summary>
        private static void RemoveBank(string code)
        {
            using (var db = new EFT_NewEntities())
            {
                db.OtherBranches.RemoveRange(db.OtherBranches.Where(a => a.BankCodeFK == code));
                db.BankAccountOthers.RemoveRange(db.BankAccountOthers.Where(a => a.BankCode == code));
                db.Banks.RemoveRange(db.Banks.Where(a => a.BankCode == code));
                db.SaveChanges();
            }
        }

        // ---- Admin/BranchManagement.aspx

        [Fact]
        public void OwnBranchIsAddedFoundAndEdited()
        {
            // Nine digits: "170", then the last five digits of the tick count, zero-padded, then
            // the check digit, so ticks ending in 04321 give "17004321" plus its digit. The prefix
            // 170 is the code this page accepts as its own, as the Bank Code Error case below
            // shows for 055.
            var routing = WithCheckDigit("170" + (DateTime.Now.Ticks % 100000).ToString("00000"));
            var name = TestData.Unique("Branch");
            try
            {
                var web = Open("/Admin/BranchManagement.aspx");
                web.Post("btnAdd", ("txtName", name), ("txtNameShort", "TB"), ("txtRouting", routing), ("txtPriCode", "77"), ("CheckBoxActive", "on"));
                Assert.True(web.Has("Branch Added Successfully."));

                // The unique name leaves one row after the search; ctl02 is the grid's first data
                // row, and selecting it loads the branch into the form for btnEdit.
                web.PostBack("TxtSearch", null, ("TxtSearch", name));
                Assert.True(web.Has(routing));
                web.PostBack("ctl00$MainContent$gvBranchList$ctl02$lbSelect", null);
                web.Post("btnEdit", ("txtName", name + " Edited"));

                Assert.True(web.Has("Branch Updated Successfully."));
                // Single also asserts that the edit changed the stored row rather than adding a
                // second one.
                var branch = new BranchRepo().GetOwnBranches(name.ToLower(), "170").Single();
                Assert.Equal(name + " Edited", branch.BranchName);
                Assert.Equal(0, branch.Rowstate);
            }
            finally
            {
                // Removes by routing number, so it cleans up whether the add, the edit or neither
                // went through.
                using (var db = new EFT_NewEntities())
                {
                    db.Branches.RemoveRange(db.Branches.Where(a => a.RoutingNumber == routing));
                    db.SaveChanges();
                }
            }
        }

        [Theory]
        [InlineData("170261013", "Routing Number Verification Failed.")] // seeded 170261012 with a wrong check digit
        [InlineData("055152013", "Bank Code Error")]                     // a valid routing number of the other bank
        public void OwnBranchWithBadRoutingNumberIsRefused(string routing, string message)
        {
            var web = Open("/Admin/BranchManagement.aspx");
            web.Post("btnAdd", ("txtName", TestData.Unique("Branch")), ("txtRouting", routing), ("txtPriCode", "77"));

            Assert.True(web.Has(message));
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(1, false)]
        public void BranchLimitCountsTheHeadOfficeToo(int belowCount, bool exceeded)
        {
            // HttpApplicationState has no public constructor, so one is built by reflection, and
            // the private static BranchLimitExceeded is then called with it and an open context.
            var application = (HttpApplicationState)Activator.CreateInstance(typeof(HttpApplicationState), true);
            var limitExceeded = typeof(WebUtilities).GetMethod("BranchLimitExceeded", BindingFlags.NonPublic | BindingFlags.Static);
            using (var db = new EFT_NewEntities())
            {
                // The limit is set just below the number of branch rows: with 10 rows, a limit of
                // 8 is expected to be exceeded and a limit of 9 not.
                application[Settings.MaxBranch] = db.Branches.Count() - belowCount;

                Assert.Equal(exceeded, (bool)limitExceeded.Invoke(null, new object[] { application, db }));
            }
        }

        [Theory]
        [InlineData("17026000", "0")]
        [InlineData("05515201", "3")]
        [InlineData("00115100", "0")]
        public void CheckDigitIsTheOneTheRoutingNumbersCarry(string first8, string digit)
        {
            // The computed digit must complete a number that VerifyCheckDigit accepts; "05515201"
            // with 3 is the other bank's number used above.
            Assert.Equal(digit, first8.CalculateCheckDigit());
            Assert.True((first8 + digit).VerifyCheckDigit());
        }

        [Theory]
        [InlineData("170260001")]
        [InlineData("17026000")]
        [InlineData("1702600000")]
        [InlineData("17026000a")]
        public void RoutingNumberFailsTheCheckWhenDigitOrLengthIsWrong(string routing)
        {
            // In order: a wrong last digit (the right one is 0), eight digits, ten digits, and a
            // letter in place of the last digit.
            Assert.False(routing.VerifyCheckDigit());
        }

        // ---- Admin/OtherBranchesMgmt.aspx

        [Fact]
        public void OtherBankAndItsBranchAreAddedByForm()
        {
            var code = FreeBankCode();
            try
            {
                var web = Open("/Admin/OtherBranchesMgmt.aspx");
                var valid = WithCheckDigit(code + "26000");
                // Same first eight digits with the check digit raised by one, wrapping 9 to 0, so
                // it always fails the check; for example, a 4 becomes 5.
                var wrong = valid.Substring(0, 8) + (valid[8] - '0' + 1) % 10;
                web.Post("ButtonNewBank", ("txtNewBankName", "Bank " + code), ("txtNewBankShort", "B" + code), ("txtNewBankRTNo", wrong), ("txtSwiftCode", "NEWBBDDH"));
                Assert.True(web.Has("Routing Number Verification Failed."));

                web.Post("ButtonNewBank", ("txtNewBankName", "Bank " + code), ("txtNewBankShort", "B" + code), ("txtNewBankRTNo", valid), ("txtSwiftCode", "NEWBBDDH"));
                Assert.True(web.Has("Bank Added Successfully."));
                Assert.True(web.Has("Bank " + code + " - " + code));

                // ButtonCalculate is expected to put the eight digits plus their check digit into
                // the routing box; the same number is computed here to compare.
                web.Post("ButtonCalculate", ("TextBoxCalculate", code + "11122"));
                var routing = WithCheckDigit(code + "11122");
                Assert.True(web.Has("value=\"" + routing + "\""));

                // The branch is tied to the bank chosen in DropDownListBank; the branch list
                // heading ends with the count, 1 here, and the repository confirms the link.
                web.Post("btnAddRt", ("txtName", "Branch " + code), ("txtRoutingNo", routing), ("DropDownListBank", code));
                Assert.True(web.Has("Branch Added Successfully."));
                web.Post("ButtonGetBranches", ("DropDownListBank", code));
                Assert.True(web.Has("Branches of Bank " + code + " - " + code + " : " + code + " (1)"));
                Assert.Equal(code, new BranchRepo().GetBranchByRoutingNumber(routing).Bank.BankCode);
            }
            finally
            {
                RemoveBank(code);
            }
        }

        [Fact]
        public void UploadedBranchListAddsTheMissingRoutingNumbers()
        {
            // The bank and one known branch are stored straight through the repository, so the
            // upload meets one routing number already present and one new one.
            var code = FreeBankCode();
            new BranchRepo().AddNewBank("Bank " + code, "B" + code, WithCheckDigit(code + "26000"), "NEWBBDDH");
            var known = WithCheckDigit(code + "26000");
            var added = WithCheckDigit(code + "15100");
            new BranchRepo().AddOtherBranch("Head Office", known, code);
            try
            {
                var file = TestData.Xls(new object[] { "SL", "Branch", "Routing" },
                               new object[] { 1, "Head Office", known },
                               new object[] { 2, "Upload Branch", added });
                var web = Open("/Admin/OtherBranchesMgmt.aspx");

                // btReadXlsFile reports the number of data rows, 2 here.
                web.Upload("btReadXlsFile", "FileUploadExcel", TestData.Unique("count") + ".xls", file);
                Assert.True(web.Has("2 Branches"));

                web.Upload("btParseXlsFile", "FileUploadExcel", TestData.Unique("branches") + ".xls", file);
                // The sheet has three rows counting its header; only the routing number not yet
                // stored is added, under the name given in the sheet.
                Assert.True(web.Has("1 Branches Added out of 3"));
                Assert.Equal("Upload Branch", new BranchRepo().GetRecvBranchName(added));
            }
            finally
            {
                RemoveBank(code);
            }
        }

        [Fact]
        public void UploadedAccountListAddsThenUpdatesTheBankAccounts()
        {
            var code = FreeBankCode();
            new BranchRepo().AddNewBank("Bank " + code, "B" + code, WithCheckDigit(code + "26000"), "NEWBBDDH");
            try
            {
                var web = Open("/Admin/OtherBranchesMgmt.aspx");
                // As the counts expect, one account is kept per bank and currency: this upload
                // adds the USD account, and the next, with another number for the same bank and
                // currency, counts as an update.
                web.Upload("btParseAcc", "FileUploadExcel", TestData.Unique("acc") + ".xls",
                    TestData.Xls(new object[] { "Account", "Bank", "Currency" }, new object[] { code + "100000001", code, "USD" }));
                Assert.True(web.Has("Added 1 Updated 0"));

                // Each upload starts from a freshly loaded page.
                web.Get("/Admin/OtherBranchesMgmt.aspx");
                web.Upload("btParseAcc", "FileUploadExcel", TestData.Unique("acc") + ".xls",
                    TestData.Xls(new object[] { "Account", "Bank", "Currency" }, new object[] { code + "100000009", code, "USD" }));
                Assert.True(web.Has("Added 0 Updated 1"));

                web.Get("/Admin/OtherBranchesMgmt.aspx");
                // btParseAccOld reads the older layout, with bank, currency and account in that
                // order; EUR is new for the bank, so it is added, leaving two accounts.
                web.Upload("btParseAccOld", "FileUploadExcel", TestData.Unique("accold") + ".xls",
                    TestData.Xls(new object[] { "Bank", "Currency", "Account" }, new object[] { code, "EUR", code + "100000003" }));
                Assert.True(web.Has("Added 1 Updated 0"));

                web.Post("ButtonGetAcc", ("DropDownListBank", code));
                Assert.True(web.Has("Accounts of Bank " + code + " - " + code + " : " + code + " (2)"));
                Assert.True(web.Has(code + "100000009"));
                Assert.True(web.Has(code + "100000003"));
            }
            finally
            {
                RemoveBank(code);
            }
        }

        [Fact]
        public void UploadedRoutingTypesMarkAndAddBranches()
        {
            var code = FreeBankCode();
            var forex = WithCheckDigit(code + "26900");
            var misc = WithCheckDigit(code + "26990");
            new BranchRepo().AddNewBank("Bank " + code, "B" + code, WithCheckDigit(code + "26000"), "NEWBBDDH");
            new BranchRepo().AddOtherBranch("Forex Branch", forex, code);
            try
            {
                var web = Open("/Admin/OtherBranchesMgmt.aspx");
                // The type is read from the fifth column and the routing number from the seventh,
                // with the other columns blank. The stored forex branch is updated to FOREX, and
                // the unknown misc number is added as MISC.
                web.Upload("btMarkRt", "FileUploadExcel", TestData.Unique("types") + ".xls",
                    TestData.Xls(new object[] { "", "", "", "", "Type", "", "Routing" },
                        new object[] { "", "", "", "", "RTGS-INTERBANK FOREX", "", forex },
                        new object[] { "", "", "", "", "RTGS-BANKS MISCELLANEOUS", "", misc }));

                Assert.True(web.Has("Updated 1"));
                Assert.True(web.Has("Added: 1"));
                var repo = new BranchRepo();
                Assert.Equal((short)RTGSType.FOREX, repo.GetBranchByRoutingNumber(forex).Type);
                Assert.Equal((short)RTGSType.MISC, repo.GetBranchByRoutingNumber(misc).Type);
            }
            finally
            {
                RemoveBank(code);
            }
        }

        // ---- Admin/AccountWaive.aspx

        [Fact]
        public void WaivedAccountIsAddedFoundAndDeleted()
        {
            // Ticks has 18 digits for present dates, so dropping the first six leaves 12 that
            // change every run, which gives a 14-digit account.
            var account = "77" + DateTime.Now.Ticks.ToString().Substring(6);
            try
            {
                var web = Open("/Admin/AccountWaive.aspx");
                web.Post("ButtonAddAcc", ("txtAcc", account));
                Assert.True(web.Has("Added"));
                // A waived account bears no charge: IsChargeApplicable is false while it is listed
                // and true again once it is deleted.
                Assert.False(new AccountRepository().IsChargeApplicable(account));

                web.Post("ButtonGetAcc", ("txtAcc", account));
                Assert.True(web.Has(account));
                // Delete$0 is the GridView command argument for deleting its first row.
                web.PostBack("ctl00$MainContent$gridviewActive", "Delete$0", ("txtAcc", account));

                Assert.True(web.Has("Deleted"));
                Assert.True(new AccountRepository().IsChargeApplicable(account));
            }
            finally
            {
                // Runs whether or not the page deleted the account.
                new AccountRepository().DeleteAccWaive(account);
            }
        }

        // ---- Admin/Holiday.aspx

        [Fact]
        public void HolidayIsListedAddedAndDeletedAndFridayOpened()
        {
            // A random year from 2090 to 2098 plus up to 364 days, so the day can fall in 2099; a
            // day that far ahead is unlikely to be a real holiday. The form takes dd/MM/yyyy, and
            // the list shows dd-MMM-yyyy.
            var day = new DateTime(2090 + new Random().Next(9), 1, 1).AddDays(new Random().Next(365));
            var repo = new HolidayRepository();
            try
            {
                var web = Open("/Admin/Holiday.aspx");
                web.Post("btnAddHoliday", ("txtDate", day.ToString("dd/MM/yyyy")), ("txtYear", day.Year.ToString()));
                Assert.True(web.Has(day.ToString("dd-MMM-yyyy")));
                Assert.True(repo.IsHoliday(day));

                web.Post("btnDelHoliday", ("txtDate", day.ToString("dd/MM/yyyy")));
                Assert.False(web.Has(day.ToString("dd-MMM-yyyy")));
                Assert.False(repo.IsHoliday(day));

                // Choosing the first radio button, whose value is true, saves the Friday setting
                // at once; GetWeeklyHoliday returns that setting as its first out value.
                web.PostBack("ctl00_MainContent_RadioFriday_0", null, ("RadioFriday", "true"));
                repo.GetWeeklyHoliday(out var friday, out _);
                Assert.Equal("true", friday);
            }
            finally
            {
                // Removes the day and writes false to the Friday setting, whichever step above
                // failed.
                repo.DeleteHoliday(day);
                repo.UpdateWeeklyHoliday(DALSettings.IsFridayOpen, "false");
            }
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void SignInOnAHolidayIsRefusedExceptToAdmins(bool isAdmin, bool refused)
        {
            var repo = new HolidayRepository();
            // Today may already be a holiday, in which case the finally block leaves it in place.
            var wasHoliday = repo.IsHoliday(DateTime.Today);
            var login = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Login)); // a page constructor would spoil ConfigurationManager under Mono
            // IsHoliday is private; it is called with null and the admin flag, and true means
            // sign-in is refused.
            var isHoliday = typeof(Login).GetMethod("IsHoliday", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                repo.AddHoliday(DateTime.Today);

                Assert.Equal(refused, (bool)isHoliday.Invoke(login, new object[] { null, isAdmin }));
            }
            finally
            {
                if (!wasHoliday) repo.DeleteHoliday(DateTime.Today);
            }
        }

        // ---- Admin/RtgsSettings.aspx

        [Fact]
        public void SettingsAreSavedOnChangeAndOutOfRangeValuesRefused()
        {
            var repo = new SettingsRepository();
            // The interval and end time are kept so that finally can put them back, and the expiry
            // is kept to show that the refused input changed nothing.
            var interval = repo.GetSettingsValue(DALSettings.BalanceEnquiryInterval);
            var end = repo.GetSettingsValue(Settings.EndTimeKey);
            var expiry = repo.GetSettingsValue(DALSettings.PasswordExpiry);
            try
            {
                var web = Open("/Admin/RtgsSettings.aspx");
                Assert.True(web.Has("value=\"" + end + "\""));
                // Each box saves on its own postback: an expiry of 91 days and a minimum length of
                // 5 are out of range and refused.
                web.PostBack("txtPassExpiry", null, ("txtPassExpiry", "91"));
                Assert.True(web.Has("Invalid Input"));
                web.PostBack("txtPassMinLength", null, ("txtPassMinLength", "5"));
                Assert.True(web.Has("Invalid Input"));

                web.PostBack("txtBalanceInterval", null, ("txtBalanceInterval", "17"));
                Assert.True(web.Has("Update Successful: " + DALSettings.BalanceEnquiryInterval));
                // The end time is stored as hh.mm text, as the stored "22.45" read below shows.
                web.PostBack("txtEndTime", null, ("txtEndTime", "22.45"));
                Assert.True(web.Has("Update Successful: " + Settings.EndTimeKey));
                Assert.Throws<Exception>(() => web.PostBack("txtEndTime", null, ("txtEndTime", "2245"))); // not hh.mm: refused, as a start time is
                web.Get("/Admin/RtgsSettings.aspx");
                web.PostBack("ctl00_MainContent_radioStopOutward_1", null, ("radioStopOutward", "No")); // the list loads unselected
                Assert.True(web.Has("Update Successful: " + DALSettings.StopOutward));
                web.Post("btnApp");

                Assert.Equal("17", new SettingsRepository().GetSettingsValue(DALSettings.BalanceEnquiryInterval));
                Assert.Equal("22.45", new SettingsRepository().GetSettingsValue(Settings.EndTimeKey));
                Assert.Equal(expiry, new SettingsRepository().GetSettingsValue(DALSettings.PasswordExpiry));
            }
            finally
            {
                new SettingsRepository().SetSettingsValue(DALSettings.BalanceEnquiryInterval, interval);
                new SettingsRepository().SetSettingsValue(Settings.EndTimeKey, end);
                // The old values go back through the repository, and then btnApp is pressed on a
                // newly signed-in page, as the test did after its changes.
                Open("/Admin/RtgsSettings.aspx").Post("btnApp");
            }
        }

        // ---- Admin/CBSSetting.aspx

        [Fact]
        public void CoreBankingPasswordsAreStoredEncrypted()
        {
            var repo = new SettingsRepository();
            var inputer = repo.GetSettingsValue(DALSettings.CBS_Inputer_Pass);
            var authorizer = repo.GetSettingsValue(DALSettings.CBS_Authorizer_Pass);
            try
            {
                var web = Open("/Admin/CBSSetting.aspx");
                // The password is entered in two parts, and an empty part is refused.
                web.Post("InputerPassBtn", ("InputerPass1", "inp"), ("InputerPass2", ""));
                Assert.True(web.Has("Any part of the Inputer password can't be empty."));

                web.Post("InputerPassBtn", ("InputerPass1", "inp"), ("InputerPass2", "Ut1"));
                Assert.True(web.Has("Inputer password successfully updated."));
                web.Post("AuthorizerPassBtn", ("AuthorizerPass1", "aut"), ("AuthorizerPass2", "Hz2"));
                Assert.True(web.Has("Authorizer password successfully updated."));

                // The stored setting is Base64 of the AES ciphertext of both parts joined,
                // decrypted here with the configured key and IV: "inp" and "Ut1" give "inpUt1".
                string Stored(string key) => AESEncrypter.Decrypt(Convert.FromBase64String(new SettingsRepository().GetSettingsValue(key)), DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
                Assert.Equal("inpUt1", Stored(DALSettings.CBS_Inputer_Pass));
                Assert.Equal("autHz2", Stored(DALSettings.CBS_Authorizer_Pass));
            }
            finally
            {
                // Writes back the stored ciphertext exactly as it was read.
                new SettingsRepository().SetSettingsValue(DALSettings.CBS_Inputer_Pass, inputer);
                new SettingsRepository().SetSettingsValue(DALSettings.CBS_Authorizer_Pass, authorizer);
            }
        }

        // ---- Admin/CertManager.aspx

        [Fact]
        public void CertificateIsRegisteredDownloadedAndSigns()
        {
            var web = Open("/Admin/CertManager.aspx");
            Assert.True(web.Has("value=\"RTGS Portal Test\""));
            // A date that is not the certificate's expiry is refused, and the stored expiry still
            // reads 31/12/2030 afterwards.
            web.Post("Button1", ("tbsettDate", "30/12/2030"));
            Assert.True(web.Has("Certificate Not Found or Expiry Date Mismatch"));
            Assert.Equal("31/12/2030", new SettingsRepository().GetSettingsValue(DALSettings.CertificateExpiry));

            web.Post("Button1", ("tbsettDate", "31/12/2030"));
            Assert.True(web.Has("Certificate Settings Added Successfully"));

            // The linkCert postback answers with the certificate as an attachment; the body is its
            // DER encoding, as its length, equal to RawData's, shows.
            web.PostBack("ctl00$MainContent$linkCert", null);
            Assert.Contains("certificate.crt", web.Headers["Content-Disposition"]);
            var cert = new X509Certificate2(web.Body);
            Assert.Equal("RTGS Portal Test", cert.GetNameInfo(X509NameType.SimpleName, false));
            Assert.Equal(cert.RawData.Length, web.Body.Length);

            web.Get("/Admin/CertManager.aspx");
            web.PostBack("ctl00$MainContent$lbTest", null, ("txtMessage", "pacs.008 test"));
            // The page shows the signature as upper-case hex in a textarea; each pair of
            // characters becomes one byte, so "3F" gives 63.
            var hex = System.Text.RegularExpressions.Regex.Match(web.Html, "<textarea[^>]*>\\s*([0-9A-F]+)</textarea>").Groups[1].Value;
            var signature = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            // The page signs the UTF-16 bytes of the message (Encoding.Unicode) with SHA-1, so the
            // public key verifies the signature only when the message is hashed the same way.
            Assert.True(((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(Encoding.Unicode.GetBytes("pacs.008 test"), "SHA1", signature));
        }

        // ---- Admin/ServiceTest.aspx and Utilities/T24.cs

        [Theory]
        [InlineData("1001100000001", "RAHIM UDDIN")]
        [InlineData("1009999999999", "ERROR|AC01|Account not found 1009999999999")]
        public void ServiceTestShowsTheCoreBankingNameOrError(string account, string shown)
        {
            var web = Open("/Admin/ServiceTest.aspx");
            // The page is expected to show either the account's name or the error line with its
            // code and text.
            web.Post("Button1", ("tbSenderAcc", account));

            Assert.True(web.Has(shown));
        }

        [Fact]
        public void T24AccountReplyIsParsedIntoItsFields()
        {
            // T24 reads the CBS password from the session; a request context spoils ConfigurationManager for the rest
            // of the process under Mono, so the look-up runs in an application domain of its own.
            var setup = AppDomain.CurrentDomain.SetupInformation;
            // The new domain keeps the current setup but reads the test assembly's .config file,
            // so settings such as the T24 address resolve as in the other tests.
            setup.ConfigurationFile = typeof(AdminSetupTests).Assembly.Location + ".config";
            var domain = AppDomain.CreateDomain("t24", null, setup);
            try
            {
                // DoCallBack runs the static method inside the new domain, which hands its results
                // back through SetData for GetData here.
                domain.DoCallBack(LookUpInT24);

                // known.ErrorMessage is appended with no separator, so the expected text holds
                // only when it is empty or null on success.
                Assert.Equal("True|1002100000001|DELTA GARMENTS LTD|USD|Plot 7 DEPZ Savar|01711000004|delta@example.com", domain.GetData("known"));
                Assert.Equal("False|AC01", domain.GetData("unknown"));
                Assert.True(decimal.Parse((string)domain.GetData("balance"), System.Globalization.CultureInfo.InvariantCulture) >= 0);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void LookUpInT24()
        {
            // The settings and the web client read their configuration before the request context exists.
            using (var client = new System.Net.WebClient()) client.DownloadString(Settings.T_GetAcUrl);
            // A bare request for the local root and a response that writes nowhere, only so that
            // HttpContext.Current exists.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            // Adds a new, empty, writable in-process session with a 20-minute timeout to that
            // context.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("t24", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // One account the service knows and one it does not; the second is expected back with
            // Success false and code AC01.
            var known = T24.GetAccount("1002100000001");
            var unknown = T24.GetAccount("1009999999999");
            AppDomain.CurrentDomain.SetData("known", string.Join("|", known.Success, known.AccNo, known.Name, known.Currency, known.Address, known.MobileNo, known.Email) + known.ErrorMessage);
            AppDomain.CurrentDomain.SetData("unknown", unknown.Success + "|" + unknown.ErrorCode);
            // The balance is passed as T24 returned it, and the test reads it back as a string and
            // parses it with the invariant culture.
            AppDomain.CurrentDomain.SetData("balance", known.Balance);
        }
    }
}
