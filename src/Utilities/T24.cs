/*
 * Calls the T24 bridge over HTTP GET with query-string parameters and turns its text replies into
 * GetAccResponse or FtResponse objects. GetAccount, FundTransfer and DelRevAuth each build a
 * WebClient query carrying the configured login, the password and a per-user value from the
 * ASP.NET session. Each then downloads the reply, passes it to Log, and parses either an error
 * reply marked by T_ErrorToken or a delimited success reply. ProcessInward chains two FundTransfer
 * calls for an incoming RTGS item, records the outcome through InwardTransRepo, then calls
 * GetAccount to queue a balance SMS. Every request reads HttpContext.Current.Session, so these
 * methods need a live web request.
 */
namespace RtgsWeb.Utilities
{
    using Core.DAL.Entities.T24Entities;
    using Core.DAL.Repo;
    using Core.Utilities;
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Net;
    using System.IO;

    public class T24
    {
        /// <summary>
        /// Looks up one account by number and always returns a response object. Network errors, an
        /// empty reply and a reply with too few fields all throw, and the catch turns them into
        /// Success = false with the exception message.
        /// </summary>
        public static GetAccResponse GetAccount(string accNo)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // Null when the session holds nothing under this key, in which case the ?? ""
                    // below sends an empty value; with no current HttpContext this line throws and
                    // the catch reports it.
                    var rss = ((string)System.Web.HttpContext.Current.Session[DALSettings.CBS_Inputer_Pass]);

                    wc.QueryString.Add("loginId", Settings.T_LoginId);
                    wc.QueryString.Add("password", Settings.T_Password);
                    wc.QueryString.Add("rss", Uri.EscapeDataString(rss ?? "")); // WebClient does not escape: a "#" or "&" would cut the query
                    wc.QueryString.Add("routineId", "rtgs_ac");
                    wc.QueryString.Add("routineParam", accNo);

                    // DownloadString sends a GET to T_GetAcUrl with the QueryString collection
                    // appended; an HTTP error status raises WebException, which lands in the
                    // catch.
                    var response = wc.DownloadString(Settings.T_GetAcUrl);

                    // This check runs before Log, so blank replies are never written to the log
                    // file.
                    if (string.IsNullOrEmpty(response.Trim()))
                        throw new Exception("Empty Response: Invalid Account");

                    Log(response, wc.QueryString);
         
                    if (response.Contains(Settings.T_ErrorToken)) //Error Response
                    {
                        // The error code is the piece after the first T_ErrorParser. When that
                        // text is absent the split yields one piece and the code becomes "N/A";
                        // the whole reply is kept as the message.
                        var errors = response.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new GetAccResponse() { Success = false, ErrorCode = errors.Count() > 1 ? errors[1] : "N/A", ErrorMessage = response };
                    }

                    var data = response.Split('~');

                    return new GetAccResponse()
                    {
                        Success = true,
                        AccNo = data[0],
                        Name = data[2],
                        Currency = data[3],
                        Address = data[4],
                        Balance = data[5],
                        MobileNo = data[data.Length - 2],
                        Email = data[data.Length - 1]
                    };
                }
            }
            catch (Exception e)
            {
                return new GetAccResponse() { Success = false, ErrorMessage = e.Message };
            }
        }

        /// <summary>
        /// Keys whose values Log writes as "***"; the comparison is exact and case-sensitive.
        /// </summary>
        private static bool IsSecretKey(string key)
        {
            return key == "password" || key == "rss";
        }

        /// <summary>
        /// Appends the request and the reply to a per-day file, but only when T_LogResponse is
        /// exactly "1". Any I/O error is swallowed, so logging never changes the outcome of a
        /// bridge call.
        /// </summary>
        private static void Log(string result, NameValueCollection queryString)
        {
            if (Settings.T_LogResponse.Equals("1"))
            {
                try
                {
                    // The file name carries the current date in yyyyMMdd form, so every call on
                    // the same day appends to the same file under OutwardPath.
                    var logPath = System.IO.Path.Combine(Settings.OutwardPath,
                                            string.Format("T24Log{0}.txt", DateTime.Now.ToString("yyyyMMdd")));
                    // Each entry is a timestamp, then every query key as key=value& with secret
                    // values masked, then the raw reply on its own line. For loginId=u and
                    // password=p the query part reads "loginId=u&password=***&".
                    File.AppendAllText(logPath, DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss ::") +
                                                queryString.Cast<string>().Aggregate("", (current, key) => current + string.Format("{0}={1}&", key, IsSecretKey(key) ? "***" : queryString[key])) + "\r\n" + result + "\r\n");
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Sends a fund transfer input (ftFunction "I") and maps the reply to FtResponse.
        /// BridgeError is true when the bridge call itself failed: an error-token reply or any
        /// exception, including null arguments and malformed replies. It is false when T24 answered
        /// with a transaction status, which lets ProcessInward tell a transport failure from a
        /// rejected transfer.
        /// </summary>
        public static FtResponse FundTransfer(string ftVersion, string ftMode, string drAcc, string crAcc, string txId, string cbsBranchId, string currency, string amount, string details, string t24TxId, bool includeChargeParams, bool shouldCharge, string traceNo, string bankname, string otherBranch, string account, string name, bool isInward = false)
        {
            try
            {
                // Removes each run of the listed punctuation characters while letters, digits and
                // spaces stay, so "A/B-C" becomes "ABC".
                var specialChars = new System.Text.RegularExpressions.Regex(@"[/\\~!@#$%^&*();:.,'|\-_+=]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase
                    | System.Text.RegularExpressions.RegexOptions.Multiline
                    | System.Text.RegularExpressions.RegexOptions.Compiled
                    | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
                // Cutting happens before stripping, so traceNo and name can end up shorter than
                // the subStringOurs limit, while bankname and otherBranch keep their punctuation.
                // Trim on a null argument throws here, and the catch reports that as a bridge
                // error.
                traceNo = specialChars.Replace(traceNo.Trim().subStringOurs(35), "");
                bankname = bankname.Trim().subStringOurs(35);
                otherBranch = otherBranch.Trim().subStringOurs(35);
                name = specialChars.Replace(name.Trim().subStringOurs(35), "");


                using (WebClient wc = new WebClient())
                {
                    var rss = ((string)System.Web.HttpContext.Current.Session[DALSettings.CBS_Inputer_Pass]);

                    wc.QueryString.Add("loginId", Settings.T_LoginId);
                    wc.QueryString.Add("password", Settings.T_Password);
                    wc.QueryString.Add("rss", Uri.EscapeDataString(rss ?? "")); // WebClient does not escape: a "#" or "&" would cut the query
                    wc.QueryString.Add("ftVersion", ftVersion);
                    wc.QueryString.Add("ftFunction", "I");
                    wc.QueryString.Add("ftMode", ftMode);
                    wc.QueryString.Add("requestId", specialChars.Replace(txId, ""));
                    wc.QueryString.Add("transactionType", Settings.T_FtTxType);
                    wc.QueryString.Add("ftCompanyId", specialChars.Replace(cbsBranchId, ""));
                    wc.QueryString.Add("debitAccount", specialChars.Replace(drAcc.Trim(), ""));
                    wc.QueryString.Add("debitCurrency", currency);
                    wc.QueryString.Add("creditAccount", specialChars.Replace(crAcc.Trim(), ""));
                    wc.QueryString.Add("amount", amount);
                    wc.QueryString.Add("debitNarration", specialChars.Replace(details, ""));
                    wc.QueryString.Add("creditNarration", specialChars.Replace(details, ""));
                    // Outward transfers send three "~"-separated fields plus a trailing "~" with
                    // an empty fourth. Inward ones put traceNo fourth, so name "Ann", bank "B1",
                    // branch "Main" and trace "T9" give "Ann~B1~Main~T9".
                    wc.QueryString.Add("paymentDetails", !isInward 
                        ? $"{name}~{bankname}~{otherBranch}~" 
                        : $"{name}~{bankname}~{otherBranch}~{traceNo}");
                    // txnId goes out only when a T24 transaction ID is supplied; ProcessInward
                    // passes null, so its calls never carry one.
                    if (!string.IsNullOrEmpty(t24TxId))
                        wc.QueryString.Add("txnId", t24TxId);

                    // Three outcomes: no charge parameters at all, full charge details billed to
                    // the raw drAcc, or only the waive charge code when shouldCharge is false.
                    if (includeChargeParams)
                    {
                        if (shouldCharge)
                        {
                            wc.QueryString.Add("chargesAcctNo", drAcc);
                            wc.QueryString.Add("chargeCode", Settings.T_ChargeCode);
                            wc.QueryString.Add("chargeType", Settings.T_ChargeType);
                        }
                        else
                        {
                            wc.QueryString.Add("chargeCode", Settings.T_ChargeCodeWaive);
                        }
                    }

                    var response = wc.DownloadString(Settings.T_FTUrl);

                    // Logging happens before parsing, so replies that later fail to parse are
                    // still recorded.
                    Log(response, wc.QueryString);

                    if (response.Contains(Settings.T_ErrorToken)) //Error Response
                    {
                        var errors = response.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new FtResponse() { Success = false, BridgeError = true, ErrorCode = errors.Count() > 1 ? errors[1] : "N/A", ErrorMessage = response };
                    }

                    // A status reply has the form "id/x/status,message". For "FT123/1/S,Done" the
                    // status is "S": if it equals T_FtSuccess the result carries "FT123" as
                    // T24TxId, otherwise "S" becomes ErrorCode and "Done" the message. Fewer than
                    // three "/" pieces, or a non-success reply without a comma, throws and is
                    // reported as a bridge error.
                    var dataSplit = response.Split(',');
                    var dataFtParams = dataSplit[0].Split('/');
                    if (dataFtParams[2] == Settings.T_FtSuccess)
                    {
                        return new FtResponse() { Success = true, BridgeError = false, T24TxId = dataFtParams[0] };
                    }

                    return new FtResponse()
                    {
                        Success = false,
                        BridgeError = false,
                        ErrorCode = dataFtParams[2],
                        ErrorMessage = dataSplit[1]
                    };
                }
            }
            catch (Exception e)
            {
                return new FtResponse() { BridgeError = true, Success = false, ErrorMessage = e.Message };
            }
        }



        /// <summary>
        /// Sends a follow-up action on an existing T24 transaction, using the session value stored
        /// under CBS_Authorizer_Pass. "I" and an empty t24TxId are refused before any request is
        /// made. Letters other than A, R and D pass through without rss or ftVersion. Unlike
        /// FundTransfer, this method never sets BridgeError and sends its parameters without
        /// punctuation stripping.
        /// </summary>
        public static FtResponse DelRevAuth(string ftFunction, string txId, string cbsBranchId, string t24TxId)
        {
            try
            {
                if (ftFunction == "I")
                    throw new Exception("Invalid FtFunction Value (A-R-D)");

                if (string.IsNullOrEmpty(t24TxId))
                    throw new Exception("Empty txnId");

                using (WebClient wc = new WebClient())
                {
                    var rss = ((string)System.Web.HttpContext.Current.Session[DALSettings.CBS_Authorizer_Pass]);

                    wc.QueryString.Add("loginId", Settings.T_LoginId);
                    wc.QueryString.Add("password", Settings.T_Password);
                    // rss is added only for the three recognised functions, the same set the
                    // ftVersion switch below handles.
                    switch (ftFunction)
                    {
                        case "A":
                        case "R":
                        case "D":
                            wc.QueryString.Add("rss", Uri.EscapeDataString(rss ?? "")); break; // WebClient does not escape: a "#" or "&" would cut the query
                    }

                    switch (ftFunction)
                    {
                        case "A":
                            wc.QueryString.Add("ftVersion", Settings.T_FtVersionAuth); break;
                        case "R":
                            wc.QueryString.Add("ftVersion", Settings.T_FtVersionZero); break;
                        case "D":
                            wc.QueryString.Add("ftVersion", Settings.T_FtVersionAuth); break;
                    }

                    wc.QueryString.Add("ftFunction", ftFunction);
                    wc.QueryString.Add("ftCompanyId", cbsBranchId);
                    wc.QueryString.Add("txnId", t24TxId);
                    wc.QueryString.Add("requestId", txId);

                    var response = wc.DownloadString(Settings.T_FTUrl);

                    Log(response, wc.QueryString);

                    if (response.Contains(Settings.T_ErrorToken)) //Error Response
                    {
                        var errors = response.Split(new string[] { Settings.T_ErrorParser }, StringSplitOptions.None);
                        return new FtResponse() { Success = false, ErrorCode = errors.Count() > 1 ? errors[1] : "N/A", ErrorMessage = response };
                    }

                    // Parsed as in FundTransfer; a short or malformed reply throws and becomes
                    // Success = false through the catch.
                    var dataSplit = response.Split(',');
                    var dataFtParams = dataSplit[0].Split('/');
                    if (dataFtParams[2] == Settings.T_FtSuccess)
                    {
                        return new FtResponse() { Success = true, T24TxId = dataFtParams[0] };
                    }

                    return new FtResponse()
                    {
                        Success = false,
                        ErrorCode = dataFtParams[2],
                        ErrorMessage = dataSplit[1]
                    };
                }
            }
            catch (Exception e)
            {
                return new FtResponse() { Success = false, ErrorMessage = e.Message };
            }
        }

        /// <summary>
        /// Credits an incoming RTGS item in two steps and returns a status text. Both FundTransfer
        /// calls debit the HO parking account for the item's currency and credit the receiver,
        /// first with ftMode "0" and then "1", and the second runs only if the first succeeded. A
        /// failure is stored as a return on the item. After success, the T24 ID is saved, the item
        /// is set to Completed and a balance SMS is queued. Exceptions reach the caller only when a
        /// repository write fails.
        /// </summary>
        public static string ProcessInward(Core.DAL.EFTModel.EdrIn itemIn, InwardTransRepo repo, AccountRepository accRepo, Core.DAL.EFTModel.Branch ownBranch, string otherBank, string otherBranch, out bool isSuccess)
        {
            isSuccess = false; var msg = "";

            var t24TxId = "";

            // Starts as a bridge error so a failure before any transfer, such as a missing parking
            // account, leaves the item OnHold rather than Dishonoured.
            var lastFundTransferResult = new FtResponse() { BridgeError = true, Success = false };
                        
            try
            {
                var hoParkingAc = Settings.GetHoParkingAcc(itemIn.Currency, Settings.T_BranchId);

                if (hoParkingAc == null)
                    throw new Exception("HO Parking Account not found for " + itemIn.Currency);

                if(string.IsNullOrWhiteSpace(Settings.T_BranchId))
                    throw new Exception("T24 Branch ID not found for " + itemIn.Currency);

                // The amount goes out with two decimals, so 1500 becomes "1500.00";
                // includeChargeParams is false, so no charge parameters are sent.
                lastFundTransferResult = FundTransfer(Settings.T_FtVersionZero, "0", hoParkingAc,
                    itemIn.ReceiverAccount.Trim(), itemIn.TransactionId, Settings.T_BranchId, itemIn.Currency,
                    itemIn.Amount.ToString("0.00"),
                    "RTGS Tx", null, false, false, itemIn.TransactionId,
                    otherBank, otherBranch, itemIn.SenderAccount, itemIn.SenderName, true);//No commision, just 0

                if (!lastFundTransferResult.Success)
                    throw new Exception("Tx(0) Failed: " + lastFundTransferResult.ErrorMessage);

                // Identical to the first request except for ftMode "1"; this result decides the
                // final status and supplies the T24TxId kept for the item.
                lastFundTransferResult = FundTransfer(Settings.T_FtVersionZero, "1", hoParkingAc,
                    itemIn.ReceiverAccount.Trim(), itemIn.TransactionId, Settings.T_BranchId, itemIn.Currency,
                    itemIn.Amount.ToString("0.00"),
                    "RTGS Tx", null, false, false, itemIn.TransactionId,
                    otherBank, otherBranch, itemIn.SenderAccount, itemIn.SenderName, true);

                if (!lastFundTransferResult.Success)
                    throw new Exception("Tx(1) Failed: " + lastFundTransferResult.ErrorMessage);

                isSuccess = true;

                t24TxId = lastFundTransferResult.T24TxId;

            }
            catch (Exception inner)
            {
                isSuccess = false;

                // A bridge failure leaves the item OnHold, while a transfer that T24 rejected
                // marks it Dishonoured. Either way the return is recorded with code AC01 and the
                // exception text, prefixed by "BridgeError" for bridge failures.
                var itemState = lastFundTransferResult.BridgeError ? InItemStatus.OnHold : InItemStatus.Dishonoured;

                repo.AddUpdateEdrInReturn(itemIn.EdrInId, itemState,
                    "AC01", "AC01 : IncorrectAccountNumber", "Process",
                    (lastFundTransferResult.BridgeError ? "BridgeError" : "") + inner.Message, 1);
                // A failed write of the return is raised as an exception instead of being reported
                // as a status text.
                if (repo.IsError) throw new Exception("FATAL: Could not mark itam as dishonored. Id:" + itemIn.EdrInId);
                // msg is still empty here, so the text starts with a space, e.g. " Item Marked as
                // OnHold".
                return msg + " Item Marked as " + itemState;
            }


            // Reached only after both transfers succeeded; isSuccess stays true whatever happens
            // below.
            try
            {
                repo.UpdateCbsTxId(itemIn.EdrInId, t24TxId, (int)InItemStatus.Completed);
                // The bare exception only routes control to the catch, where repo.IsError selects
                // the fatal path.
                if (repo.IsError)
                    throw new Exception();

                // The lookup feeds only the SMS, so its failure returns a message without touching
                // the completed item.
                var accDetail = GetAccount(itemIn.ReceiverAccount);
                if (!accDetail.Success)
                    return msg + " with T24 Transaction:" + t24TxId + ": GetAcc Failed";

                var balance = new decimal(0);
                // An unparsable balance stays 0. With "#.##", both a zero amount and a zero
                // balance render as an empty string, while 1500.5 renders as "1500.5".
                decimal.TryParse(accDetail.Balance, out balance);

                // SmsIn receives the currency, amount, masked receiver account, today's date as
                // dd/MM/yy and the balance as placeholders 0 to 4.
                var messageToSend = String.Format(Settings.SmsIn, itemIn.Currency, itemIn.Amount.ToString("#.##"),
                    itemIn.ReceiverAccount.MaskAccNo(), DateTime.Now.ToString("dd/MM/yy"), balance.ToString("#.##"));

                accRepo.InsertSms(accDetail.MobileNo, messageToSend);
                if (accRepo.IsError) return msg + " with T24 Transaction:" + t24TxId + ": SMS Failed";
                return msg + " with T24 Transaction:" + t24TxId;
            }
            catch (Exception ex)
            {
                // An exception from formatting or queueing the SMS arrives here with repo.IsError
                // false, so it is reported as an SMS failure rather than a fatal one.
                if (!repo.IsError) // the T24 FT ID is saved: only the SMS failed
                    return msg + " with T24 Transaction:" + t24TxId + ": SMS Failed: " + ex.Message;
                throw new Exception("FATAL: Could Not Save T24 FT ID: " + t24TxId + " for TxId:" + itemIn.EdrInId);
            }
        }               
    }
}
