/*
 * Static helpers for the web layer, most of which read or fill the HttpApplicationState cache.
 * ReloadAppSettings loads bank details, own and other-bank accounts, return reasons, districts,
 * the signing certificate and service hours into application state under fixed keys. The getters
 * cast those entries back and differ on a missing entry or key: some return an empty value, a
 * fallback or null, others throw. Other members sign text with a certificate's RSA key over SHA-1
 * as hex, build batch numbers from a database sequence, write an Excel workbook, compare the
 * branch count with a configured limit and check a user against an LDAP directory.
 */
namespace RtgsWeb.Utilities
{
    using Core.DAL.EFTModel;
    using Core.DAL.Entities;
    using Core.DAL.Repo;
    using Core.Utilities;
    using ExcelLibrary.SpreadSheet;
    using global::RtgsWeb;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.DirectoryServices.Protocols;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public static class WebUtilities
    {
        /// <summary>
        /// Static, so a single dictionary serves every request in the application;
        /// GetActiveSessionId only reads it.
        /// </summary>
        public static Dictionary<long, string> ActiveSession = new Dictionary<long, string>();

        /// <summary>
        /// Returns null when the user has no entry, otherwise the stored session ID.
        /// </summary>
        public static string GetActiveSessionId(long userId)
        {
            string sessionId;
            return !ActiveSession.TryGetValue(userId, out sessionId)
                ? null
                : sessionId;
        }
        /// <summary>
        /// Yields 0 when the MaxBranch entry is missing, since Convert.ToInt32 of null is 0, or
        /// when it cannot be converted, e.g. a non-numeric string.
        /// </summary>
        internal static int BranchLimit(HttpApplicationState application)
        {
            try
            {
                return Convert.ToInt32(application[Settings.MaxBranch]);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// With a limit of 3, four Branches rows pass (4 &lt; 4 is false) and five exceed it; a
        /// missing limit of 0 therefore allows a single row.
        /// </summary>
        internal static bool BranchLimitExceeded(HttpApplicationState application, Core.DAL.EFTModel.EFT_NewEntities DB)
        {
            var limit = BranchLimit(application);
            var branches = DB.Branches.Count();


            /*The HO is counted too*/
            return  limit + 1 < branches;
        }


        /// <summary>
        /// MinValue marks a parse failure from getDateFromString. An unparsable from text returns
        /// false with settDateTo left at MinValue, and a non-blank but unparsable to text also
        /// returns false. A blank to text makes the range a single day equal to the from date.
        /// </summary>
        internal static bool GetDateFromTo(string dateTextFrom, string dateTextTo, out DateTime settDateFrom, out DateTime settDateTo)
        {
            settDateFrom = default(DateTime).getDateFromString(dateTextFrom);
            settDateTo = DateTime.MinValue;
            if (settDateFrom == DateTime.MinValue)
                return false;

            if (!string.IsNullOrWhiteSpace(dateTextTo))
            {
                settDateTo = settDateTo.getDateFromString(dateTextTo);
                if (settDateTo == DateTime.MinValue)
                    return false;
            }
            else
                settDateTo = settDateFrom;

            return true;
        }


        /// <summary>
        /// Fills the "bank_details" cache from the database on first use if ReloadAppSettings has
        /// not run. An unknown bank code throws KeyNotFoundException, unlike
        /// GetBankDetailFromAppBankList, which returns null.
        /// </summary>
        public static BankDetail GetBankDetailFromApplication(HttpApplicationState application, string bankCode, BranchRepo branchRepo)
        {
            if (application == null)
                return new BankDetail();

            var bankDetails = (Dictionary<string, BankDetail>)application["bank_details"];
            if (bankDetails == null)
            {
                bankDetails = branchRepo.GetBankDetail();
                application["bank_details"] = bankDetails;
            }

            return bankDetails[bankCode];
        }

        /// <summary>
        /// Matches on the enum's name, the currency and the own bank code. With no matching
        /// account, or no "bank_accounts" entry, reading Number throws a NullReferenceException.
        /// </summary>
        public static string GetOwnAccFromApp(this HttpApplicationState application, SettAccType accType, string curr)
        {
            if (application == null)
                return string.Empty;

            var list = (List<BankAccount>)application["bank_accounts"];

            return list.FirstOrDefault(a => a.AcType == accType.ToString() && a.Currency == curr.ToString() && a.BankCode == Settings.GetOwnBankCode()).Number;
        }

        /// <summary>
        /// Returns an empty string when no other-bank account matches, but needs the
        /// "bank_accounts_others" list to be loaded.
        /// </summary>
        public static string GetOtherAccFromApp(this HttpApplicationState application, string curr, string bankCode)
        {
            if (application == null)
                return string.Empty;

            var list = (List<BankAccountOther>)application["bank_accounts_others"];

            var acc = list.FirstOrDefault(a => a.Currency == curr.ToString() && a.BankCode == bankCode);

            if (acc != null)
                return acc.Number;

            return string.Empty;
        }

        /// <summary>
        /// Rebuilds every cached application entry while Lock keeps other requests from writing
        /// application state until UnLock. All three repositories share branchRepo.DB as their
        /// context.
        /// </summary>
        public static void ReloadAppSettings(HttpApplicationState Application, HttpServerUtility server)
        {
            Application.Lock();
            var branchRepo = new BranchRepo();
            var appRepo = RepositoryBase.GetNew<ApplicationRepository>(branchRepo.DB);
            var settingsRepo = RepositoryBase.GetNew<SettingsRepository>(branchRepo.DB);

            Application["bank_details"] = branchRepo.GetBankDetail();
            Application["bank_accounts"] = branchRepo.GetOwnAccounts();
            Application["bank_accounts_others"] = branchRepo.GetOtherAccounts();

            Application[Settings.RETURN_REASONS] = appRepo.GetReturnReasonsByGroupList("ExternalReturnReason1Code");
            Application[Settings.DISTRICT] = appRepo.GetDistrictList();

            var certSettings = settingsRepo.GetCertSettingsValue();

            // The certificate is looked up in the Windows key store by the stored CN and expiry
            // date. The test certificate entry points to the same object, and the test data is the
            // UTF-8 bytes of that CN.
            Application[Settings.OwnCertificate] = DALUtilities.GetCertFromWinKeyStore(certSettings.Cn, certSettings.ExpiryDate);
            Application[Settings.TestCertificate] = Application[Settings.OwnCertificate];
            Application[Settings.TestData] = System.Text.Encoding.UTF8.GetBytes(certSettings.Cn);
            Application[Settings.StartTime] =  settingsRepo.GetSettingsValue(Settings.StartTimeKey);
            Application[Settings.EndTime] = settingsRepo.GetSettingsValue(Settings.EndTimeKey);
            Application.UnLock();
        }

        /// <summary>
        /// A plain cast, so the result is null when no certificate was stored.
        /// </summary>
        public static X509Certificate2 GetOwnCertificate(this HttpApplicationState application)
        {
            return (X509Certificate2)application[Settings.OwnCertificate];
        }
        public static Dictionary<string, Core.DAL.Entities.BankDetail> GetBankListFromApplication(HttpApplicationState application)
        {
            return (Dictionary<string, Core.DAL.Entities.BankDetail>)application["bank_details"];
        }
        /// <summary>
        /// Falls back to the code itself when the cache is missing or the code is unknown, so an
        /// unlisted "XYZ" gives "XYZ".
        /// </summary>
        public static string GetBankNameFromAppBankList(HttpApplicationState application, string bankCode)
        {
            try
            {
                return ((Dictionary<string, Core.DAL.Entities.BankDetail>)application["bank_details"])[bankCode].ShortName;
            }
            catch
            {
                return bankCode;
            }
        }
        public static Core.DAL.Entities.BankDetail GetBankDetailFromAppBankList(this HttpApplicationState application, string bankCode)
        {
            try
            {
                return ((Dictionary<string, Core.DAL.Entities.BankDetail>)application["bank_details"])[bankCode];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Produces "ddMMMyy-branch-sequence" with the sequence left-padded to seven digits, so
        /// sequence 42 for branch "B1" ends in "B1-0000042". The month abbreviation follows the
        /// current culture. Any failure, such as a handler that is not a Page, returns an empty
        /// string.
        /// </summary>
        public static string GetBatchNumber(EFT_NewEntities DB)
        {
            try
            {
                var branch = (string)((Page)HttpContext.Current.CurrentHandler).Session["branch_code"];
                var batchSeq = string.Concat(Extensions.GetSequenceNumber(DB, "BatchOut", 1));
                var batchNumber = string.Format("{0:ddMMMyy}-{1}-{2}", DateTime.Now, branch, batchSeq.PadLeft(7, '0'));
                return batchNumber;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Signs the UTF-16 bytes of the message with the stored certificate's private key using
        /// SHA-1 and returns uppercase hex without separators, so a 256-byte signature becomes 512
        /// characters. A key that is not an RSACryptoServiceProvider makes the cast throw.
        /// </summary>
        public static string SignWithOwnCert(HttpApplicationState app, string message)
        {
            var ownCert = GetOwnCertificate(app);
            if (ownCert == null)
                throw new Exception("Certificate Not Found");

            var bankPvtKey = (System.Security.Cryptography.RSACryptoServiceProvider)ownCert.PrivateKey;
            var cryptoMgr = new System.Security.Cryptography.SHA1Managed();
            var encoding = new System.Text.UnicodeEncoding();
            var messageBytes = encoding.GetBytes(message);

            cryptoMgr.ComputeHash(messageBytes);
            var signedBytes = bankPvtKey.SignData(messageBytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"));
            var signedHex = BitConverter.ToString(signedBytes).Replace("-", string.Empty);
            return signedHex;
        }

        /// <summary>
        /// Returns the same hex signature format as SignWithOwnCert, but first copies the
        /// certificate's private key through its XML form into the CSP key container named in
        /// cspParams, so the key must be exportable.
        /// </summary>
        public static string Sign(X509Certificate2 cert, string message)
        {
            try
            {
                var cspParams = new System.Security.Cryptography.CspParameters(24) { KeyContainerName = "XML_DISG_RSA_KEY" };
                var bankPvtKey = new System.Security.Cryptography.RSACryptoServiceProvider(cspParams);
                bankPvtKey.FromXmlString(cert.PrivateKey.ToXmlString(true));

                var cryptoMgr = new System.Security.Cryptography.SHA1Managed();
                var encoding = new System.Text.UnicodeEncoding();
                var messageBytes = encoding.GetBytes(message);

                cryptoMgr.ComputeHash(messageBytes);
                var signedBytes = bankPvtKey.SignData(messageBytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"));
                var signedHex = BitConverter.ToString(signedBytes).Replace("-", string.Empty);

                return signedHex;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds uppercase hex with two digits per byte, so {0x0A, 0xFF} gives "0AFF", and an
        /// empty array gives an empty string.
        /// </summary>
        public static string ByteToString(byte[] buff)
        {
            string sbinary = "";

            for (int i = 0; i < buff.Length; i++)
            {
                sbinary = sbinary + buff[i].ToString("X2"); // hex format
            }
            return sbinary;
        }

        /// <summary>
        /// Writes one row per item starting at row 0 with no header: type, account and amount go in
        /// columns 0 to 2, and the saved workbook is returned as bytes.
        /// </summary>
        public static byte[] GenerateExcelQuaneTec(List<CbsEntityQuaneTec> list)
        {
            Workbook workbook = new Workbook();
            Worksheet worksheet = new Worksheet("RTGS");

            // Rows the list does not reach keep an empty cell in column 0, so at least the first
            // 100 rows hold a cell.
            for (int i = 0; i < 100; i++)
                worksheet.Cells[i, 0] = new Cell("");

            int ctr = 0;
            foreach (var item in list)
            {
                worksheet.Cells[ctr, 0] = new Cell(item.Type);
                worksheet.Cells[ctr, 1] = new Cell(item.Acc);
                worksheet.Cells[ctr, 2] = new Cell(item.Amount);
                ctr++;
            }

            workbook.Worksheets.Add(worksheet);
            using (var stream = new System.IO.MemoryStream())
            {
                workbook.SaveToStream(stream);
                return stream.ToArray();
            }

        }

        /// <summary>
        /// Returns true with message "ok" only when binding with the given name and password
        /// succeeds over basic authentication with LDAP version 3. Every failure returns false with
        /// the exception message.
        /// </summary>
        public static bool AdLogin(string ipAndPort, string name, string password, out string message)
        {
            if (string.IsNullOrEmpty(password))
            {
                // a simple bind with an empty password is an unauthenticated bind, which the directory accepts
                message = "Password is empty";
                return false;
            }
            try
            {
                using (LdapConnection connection = new LdapConnection(ipAndPort))
                {
                    connection.AuthType = AuthType.Basic;
                    connection.SessionOptions.ProtocolVersion = 3;
                    // This first Bind uses the connection's default credentials; if it throws, the
                    // login ends with false before the user's own bind is tried.
                    connection.Bind();

                    connection.Bind(new NetworkCredential(name, password));
                    message = "ok";
                    return true;
                }
            }
            catch (LdapException lexc)
            {
                message = lexc.Message;
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
