/*
 * Holds application-wide constants, session key names and values read from the appSettings section
 * of the configuration. Every static field initializer runs once, in textual order, the first time
 * any member of Settings is used, so later configuration edits are not seen until the application
 * restarts. A failing initializer, such as a malformed FtpInfo or a non-boolean flag, makes the
 * whole class unusable. The helper methods parse list-valued settings on each call, and
 * GetOwnBankCode reads the current web session. Some names serve as session keys, as BANK_CODE
 * does in GetOwnBankCode.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;

namespace RtgsWeb.Utilities
{
    public static class Settings
    {
        public const int MaxEmailBodyLen = 300;
        public const int MaxEmailSubjectLen = 100;

        public const string NOTIFICATION_MESSAGE = "notify_message";
        public const string USER_ID = "user_id";
        public const string UserLimitList = "UserLimitList";
        public const string USER_NAME = "user_name";
        public const string USER_ROLE = "user_role";
        public const string USER_ROLE_ID = "user_role_id";
        public const string BRANCH_NAME = "branch_name";
        public const string BRANCH_ID = "branch_id";
        public const string BRANCH_CODE = "branch_code";
        public const string BANK_CODE = "bank_rt";
        public const string PAGE_LIST = "page_list";
        public const string MENU = "menu";
        public const string DefaultPage = "defaultpage";
        public const string ADMIN = "admin";

        public const string OPERATION_STATUS = "op_status";
        public const string OPERATION_FAILURE = "false";
        public const string OPERATION_SUCCESS = "true";

        /// <summary>
        /// True only when the SignMessage setting is exactly "true" under an ordinal,
        /// case-sensitive comparison, so "True", a missing value or an empty value all give false.
        /// </summary>
        public static bool SignMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_signMessage) || !_signMessage.Equals(OPERATION_SUCCESS))
                {
                    return false;
                }
                return true;
            }
        } 
        /// <summary>
        /// T_HOParkingAcc holds comma-separated "account:currency" pairs. With "111:USD,222:EUR"
        /// and currency "EUR", the entry "222:EUR" matches by its suffix and "222" is returned. No
        /// match returns null, and a missing setting makes Split throw.
        /// </summary>
        public static string GetHoParkingAcc(string currency, string ownCbsId)
        {
            string list = T_HOParkingAcc;

            var entry = list.Split(',').ToList().FirstOrDefault(a=>a.EndsWith(":"+currency));
            if(string.IsNullOrEmpty(entry))
            {
                return null;
            }

            var account = entry.Replace(":" + currency, "");
            return account;
        }

        /// <summary>
        /// CurrencyLimit holds semicolon-separated "currency:limit" pairs matched by prefix. With
        /// "USD:5000;EUR:2500.50", "EUR" gives 2500.50. An unknown currency gives 0, and
        /// Convert.ToDecimal parses under the current culture, so a malformed number throws
        /// FormatException.
        /// </summary>
        public static decimal GetCurrencyLimit(string currency)
        {
            string list = CurrencyLimit;

            var entry = list.Split(';').ToList().FirstOrDefault(a => a.StartsWith(currency +":"));
            if (string.IsNullOrEmpty(entry))
            {
                return 0;
            }

            var limit = entry.Replace(currency+":", "");
            return Convert.ToDecimal(limit);
        }

        /// <summary>
        /// Needs a live HttpContext with session state; returns an empty string when the key is
        /// absent, and null if the stored value is not a string.
        /// </summary>
        public static string GetOwnBankCode()
        {
            var code = HttpContext.Current.Session[BANK_CODE];
            if (code != null)
            {
                return code as string;
            }
            return "";
        }

        public const string sessionlistRecipient = "sessionlistRecipient";
        public const string SessionExcelTrList = "SessionExcelTrList";
        public const string SessionExcelFileName = "SessionExcelFileName";
        public const string SessionExcelTrListBatch = "SessionExcelTrListBatch";
        public const string sessionEVoucherList = "evoucher";
        public const string Invoice_ID = "Invoice_ID";
        public const string EMTS_Code = "EMTS_Code";

        /// <summary>
        /// Read once at type initialization; FileUtil.UploadFile combines this path with
        /// OutLocalComplete to get its completion folder.
        /// </summary>
        public static string OutwardPath = ConfigurationManager.AppSettings["OutwardPath"];

        /// <summary>
        /// Anchored patterns that accept letters, digits, space and the listed punctuation: names
        /// take 1 to 70 characters including CR and LF, purposes take 1 to 35 without line breaks,
        /// and Regex35 takes 1 to 35 with line breaks.
        /// </summary>
        public static string RegexForName = @"^[0-9a-zA-Z\/\-\?:\(\)\.\n\r,'\+ ]{1,70}$";
        public static string RegexForPurpose = @"^[0-9a-zA-Z\/\-\?:\(\)\.,'\+ ]{1,35}$";
        public static string Regex35 = @"^[0-9a-zA-Z/\-\?:\(\)\.\n\r,'\+ ]{1,35}$";

        public const string WORK_IN_PROCESS = "work_in_process";
        public const string BANK_DETAILS = "bank_details";
        public const string BANK_Accounts = "bank_accounts";
        public const string BANK_Accounts_Others = "bank_accounts_others";
        public const string RB_RETURN_CODES = "ExternalReturnReason1Code";

        public const string OB_AUTOMATED_DISHONOURED_RETURN_ENTRIES = "OB AUTOMATED DISHONOURED RETURN ENTRIES";
        public const string RB_AUTOMATED_CONTESTED_DISHONOURED_RETURN_ENTRIES = "RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES";
        public const string BEFTN_OPERATOR_RETURN_CODES = "BEFTN OPERATOR RETURN CODES";
        public const string NOTIFICATION_OF_CHANGE_CODE = "NOTIFICATION OF CHANGE CODES";
        public const string REFUSED_NOTIFICATION_OF_CHANGE_CODES = "REFUSED NOTIFICATION OF CHANGE CODES";

        public static string TempFolder = ConfigurationManager.AppSettings["TempFolder"];
        public static string TempImageFolder = ConfigurationManager.AppSettings["ImgTempFolder"];


        public static string T_GetAcUrl = ConfigurationManager.AppSettings["T_GetAcUrl"];
        public static string T_FTUrl = ConfigurationManager.AppSettings["T_FTUrl"];

        public static string T_LoginId = ConfigurationManager.AppSettings["T_LoginId"];
        public static string T_Password = ConfigurationManager.AppSettings["T_Password"];
        public static string T_RssGetAc = ConfigurationManager.AppSettings["T_RssGetAc"];
        public static string T_RssI = ConfigurationManager.AppSettings["T_RssI"];
        public static string T_RssA = ConfigurationManager.AppSettings["T_RssA"];
        public static string T_RssR = ConfigurationManager.AppSettings["T_RssR"];
        public static string T_RssD = ConfigurationManager.AppSettings["T_RssD"];
        public static string T_FtVersionZero = ConfigurationManager.AppSettings["T_FtVersionZero"];
        public static string T_FtVersionAuth = ConfigurationManager.AppSettings["T_FtVersionAuth"];
        public static string T_FtTxType = ConfigurationManager.AppSettings["T_FtTxType"];
        public static string T_ChargeCode = ConfigurationManager.AppSettings["T_ChargeCode"];
        public static string T_ChargeCodeWaive = ConfigurationManager.AppSettings["T_ChargeCodeWaive"];
        public static string T_ChargeType = ConfigurationManager.AppSettings["T_ChargeType"];

        public static string T_FtSuccess = ConfigurationManager.AppSettings["T_FtSuccess"];
        public static string T_ErrorToken = ConfigurationManager.AppSettings["T_ErrorToken"];
        public static string T_ErrorParser = ConfigurationManager.AppSettings["T_ErrorParser"];
        public static string T_HOParkingAcc = ConfigurationManager.AppSettings["T_HOParkingAcc"];
        public static string T_LogResponse = ConfigurationManager.AppSettings["T_LogResponse"];
        public static string FtpOn = ConfigurationManager.AppSettings["FtpOn"];
        public static string T_BranchId = ConfigurationManager.AppSettings["T_BranchId"];

        public static string T_SmsUrl = ConfigurationManager.AppSettings["T_SmsUrl"];
        public static string T_LoginIdSms = ConfigurationManager.AppSettings["T_LoginIdSms"];
        public static string T_PasswordSms = ConfigurationManager.AppSettings["T_PasswordSms"];

        /// <summary>
        /// Declared after the SignMessage property, which is safe because the property reads this
        /// field only after all static initializers have run.
        /// </summary>
        private static string _signMessage = ConfigurationManager.AppSettings["SignMessage"];

        public static string CbsName = ConfigurationManager.AppSettings["CbsName"];
        public static string B_UserName = ConfigurationManager.AppSettings["B_UserName"];
        public static string B_Password = ConfigurationManager.AppSettings["B_Password"];

        public static string OutFtp = ConfigurationManager.AppSettings["OutFtp"];
        /// <summary>
        /// Must hold at least three semicolon-separated parts, read by position as Ip, Name and
        /// Pass; fewer parts or a missing setting throws while Settings initializes. This line must
        /// stay above the three fields below, because initializers run in textual order and they
        /// would otherwise split a null value.
        /// </summary>
        static string FtpInfo = ConfigurationManager.AppSettings["FtpInfo"];
        public static string Ip = FtpInfo.Split(';')[0];
        public static string Name = FtpInfo.Split(';')[1];
        public static string Pass = FtpInfo.Split(';')[2];
        public static string InFtpComplete = ConfigurationManager.AppSettings["InFtpComplete"];
        public static string OutLocalComplete = ConfigurationManager.AppSettings["OutLocalComplete"];

        public static string SmsIn = ConfigurationManager.AppSettings["SmsIn"];

        public static string ApiName = ConfigurationManager.AppSettings["ApiName"];
        public static string ApiPass = ConfigurationManager.AppSettings["ApiPass"];
        public static string ApiCheckerName = ConfigurationManager.AppSettings["ApiCheckerName"];

        /// <summary>
        /// Each flag is false when its setting is absent. Convert.ToBoolean accepts "true" or
        /// "false" in any case, and any other text throws during type initialization.
        /// </summary>
        public static bool ShowBachSummary = ConfigurationManager.AppSettings["ShowBachSummary"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["ShowBachSummary"]);
        public static bool OutwardBalanceCheck = ConfigurationManager.AppSettings["OutwardBalanceCheck"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["OutwardBalanceCheck"]);

        public static string StartTimeKey = "StartTimeTx";
        public static string EndTimeKey = "EndTimeTx";
        public static bool CheckHoliday = ConfigurationManager.AppSettings["CheckHoliday"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["CheckHoliday"]);
        public static bool TimeBasedAccess = ConfigurationManager.AppSettings["TimeBasedAccess"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["TimeBasedAccess"]);
        public static string ReportPage = ConfigurationManager.AppSettings["ReportPage"];

        public static string CurrencyLimit = ConfigurationManager.AppSettings["CurrencyLimit"];
        /// <summary>
        /// Convert.ToInt32 of a missing setting gives 0, while non-numeric text throws during
        /// initialization.
        /// </summary>
        public static int WrongPasswordCount = Convert.ToInt32(ConfigurationManager.AppSettings["WrongPasswordCount"]);
        /// <summary>
        /// The null-coalescing defaults mean these three never hold null, unlike most settings
        /// above, which are null when absent.
        /// </summary>
        public static string ADServer = ConfigurationManager.AppSettings["ADServer"] ?? string.Empty;
        public static string ADDomain = ConfigurationManager.AppSettings["ADDomain"] ?? string.Empty;
        public static string StpLogParsingOutput = ConfigurationManager.AppSettings["StpLogParsingOutput"] ?? string.Empty;

        /// <summary>
        /// These session-style key names are mutable static fields rather than constants, so an
        /// assignment anywhere changes them for all later callers.
        /// </summary>
        public static string SessionIceFileList = "SessionIceFileList";
        public static string BATCH_NO = "batchno";
        public static string EFT_ITEMS = "checkinfo";
        public static string EDR_ID = "edrId";
        public static string TYPE = "type";
        public static string BATCH_ID = "batchId";
        public static string CURRENT_INDEX = "curindex";
        public static string RETURN_REASONS = "return_reason";
        public static string TRANSACTION_BY_APP = "transaction_by_app";
        public static string TRANSACTION_CODES_DICT = "transaction_codes_dict";
        public static string CHANGE_CODES = "change_codes";
        public static string DISTRICT = "district";
        public static string BankAccounts = "BankAccounts";
        public static string MaxBranch = "MaxBranch";
        public static string OwnCertificate = "OwnCertificate";
        public static string TestCertificate = "TestCertificate";
        public static string TestData = "TestData";
        public static string StartTime = "StartTime";
        public static string EndTime = "EndTime";
        public static string OwnBankName = ConfigurationManager.AppSettings["OwnBankName"];
        public static string DefaultBranch = "000";

        public static string BangladeshBank = ConfigurationManager.AppSettings["BB"];
        public static string ReportRdlcPath = ConfigurationManager.AppSettings["ReportRdlcPath"] ?? "";
        public static string XmlChargeBearer = ConfigurationManager.AppSettings["XmlChargeBearer"];
        /// <summary>
        /// Kept as a string that defaults to "500" when the setting is missing; callers must parse
        /// it themselves.
        /// </summary>
        public static string MaxOutExcel = ConfigurationManager.AppSettings["MaxOutExcel"] ?? "500";
    }
}
