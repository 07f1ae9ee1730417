/*
 * Handles a form-posted outward transfer request and writes a JSON OutwardResponse. Page_Load
 * first refuses work when the StopOutward setting is yes or, with time-based access on, the clock
 * is outside the configured window. It then runs ParseRequest and ValidateData. For request type 1
 * only, it also stores the sender's cell number and creates the outward item through InsertTx.
 * ValidateData fills BranchId and BankCode from the maker's user record, so it must run before
 * InsertTx. Any exception on the way becomes an error response carrying the exception text, and
 * all repositories share the DB instance created by outRepo.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.DAL.Repo;
using Core.Utilities;
using Newtonsoft.Json;
using RtgsWeb.Utilities;
using DALUtilities = Core.Utilities.DALUtilities;

namespace RtgsWeb.Api
{
    public partial class OutwardApiIB : Page
    {
        /// <summary>
        /// Owns the DB instance that the constructor hands to every other repository on this page.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo ();
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;
        private readonly SettingsRepository settingsRepo;
        private readonly UserRepository userRepo;

        protected OutwardApiIB ()
        {
            // Each repository gets the same outRepo.DB reference, so the account insert, the new
            // transaction, the log entries and all lookups go through one database object.
            logRepo = new LogRepository { DB = outRepo.DB };
            branchRepository = new BranchRepo { DB = outRepo.DB };
            accRepo = new AccountRepository { DB = outRepo.DB };
            settingsRepo = new SettingsRepository {DB = outRepo.DB};
            userRepo = new UserRepository {DB = outRepo.DB};
        }

        /// <summary>
        /// Returns true when the current time of day lies outside the window given by
        /// Application[Settings.StartTime] and Application[Settings.EndTime], both held as
        /// hour.minute strings. For example, start "9.30" and end "16.0" give 09:30 to 16:00. At
        /// 16:00:30 now exceeds endTime and access is refused, while 16:00:00 exactly still passes
        /// because both bounds are inclusive. A value without a dot makes the [1] index throw,
        /// which Page_Load turns into an error response. Start must be earlier than end for any
        /// time to pass.
        /// </summary>
        private bool CheckAndRestrictTimeBasedAccess ()
        {
            int startHour = Convert.ToInt32 (((string) Application[Settings.StartTime]).Split (new[] {'.'})[0]);
            int startMinute = Convert.ToInt32 (((string) Application[Settings.StartTime]).Split (new[] {'.'})[1]);
            int endHour = Convert.ToInt32 (((string) Application[Settings.EndTime]).Split (new[] {'.'})[0]);
            int endMinute = Convert.ToInt32 (((string) Application[Settings.EndTime]).Split (new[] {'.'})[1]);

            TimeSpan startTime = new TimeSpan (startHour, startMinute, 0);
            TimeSpan endTime = new TimeSpan (endHour, endMinute, 0);

            TimeSpan now = DateTime.Now.TimeOfDay;
            if (now < startTime || now > endTime)
            {
                return true;
            }
            return false;
        }

        protected void Page_Load (object sender, EventArgs e)
        {
            try
            {
                // Any casing of yes, such as YES or Yes, halts outward processing before the
                // request is even parsed.
                var stopOutward = settingsRepo.GetSettingsValue(DALSettings.StopOutward);

                if (stopOutward.Equals("yES", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("Outward Operation is stopped now.");
                }

                // The time window is checked only when Settings.TimeBasedAccess is on, and both
                // stops report the same message.
                if (Settings.TimeBasedAccess)
                {
                    if (CheckAndRestrictTimeBasedAccess())
                    {
                        throw new Exception("Outward Operation is stopped now.");
                    }
                }

                // ParseRequest covers presence, format and credentials. ValidateData then covers
                // routing number, maker limit, text patterns and duplicate request ID, and runs
                // for both request types.
                var reqData = ParseRequest(Request);
                ValidateData(reqData);
                // Type 0 is a dry run: it reports success after validation and writes nothing.
                // ParseRequest only lets 0 or 1 through.
                if (reqData.RequestType == 0)
                {
                    var resp = new OutwardResponse { ErrorCode = (int)ApiSuccessCode.Success, ErrorMessage = "Validation OK", TransactionId = "" };
                    SendResponse(resp);
                }
                else
                {
                    // Storing the cell number is checked through accRepo.IsError and must succeed
                    // before any transaction is created.
                    accRepo.InsertAccount(reqData.SenderAccount, reqData.CellNo);
                    if (accRepo.IsError)
                    {
                        throw new Exception("Could Not Store Cell No");
                    }
                    var txn = InsertTx(reqData);

                    // TransactionId comes from the created EdrOut, while the dry-run and error
                    // paths send an empty string.
                    var resp = new OutwardResponse { ErrorCode = (int)ApiSuccessCode.Success, ErrorMessage = "Tranasaction OK", TransactionId = txn.TransactionId };
                    SendResponse(resp);
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether from parsing, credentials, limits or a repository,
                // reaches the caller only as ErrorCode Error with the exception message.
                var resp = new OutwardResponse { ErrorCode = (int)ApiSuccessCode.Error, ErrorMessage = ex.Message, TransactionId = "" };
                SendResponse(resp);
            }
        }

        /// <summary>
        /// Maps validated request data onto a new outward customer item with status ReadyToSend,
        /// created and settled at the current time, and persists it with the BankCode that
        /// ValidateData derived. BranchId and BankCode must already be filled in. A null from
        /// CreateEdrOutward is turned into an exception carrying outRepo.Message.
        /// </summary>
        private EdrOut InsertTx (OutwardRequestData input)
        {
            // InternetBankingId stores AltitudeRequestId, the same value ValidateData looks up to
            // reject duplicates.
            EdrOut edrOut = new EdrOut
            {
                Amount = input.Amount,
                Currency = input.Currency,
                ItemType = (int)ItemType.Outward,
                Status = (int)OutItemStatus.ReadyToSend,
                CategoryPurpose = input.Prtry,
                ServiceLevel = "0011",
                LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                CreationDate = DateTime.Now,
                SettlementDate = DateTime.Now,
                OtherBranch = input.ReceivingBranchRt,
                ReceiverAccount = input.ReceiverAccount,
                ReceiverName = input.ReceiverName,
                OwnBranch = input.BranchId,
                SenderName = input.SenderName,
                SenderAccount = input.SenderAccount,
                AdviceNo = 1,
                MakerName = input.MakerName,
                Purpose = string.IsNullOrWhiteSpace(input.Purpose) ? "RTGS" : input.Purpose.subStringOurs(16),
                InternetBankingId = input.AltitudeRequestId,
                RemittanceInfo = input.Ustrd,
                InstructionForNextAgent = input.InstructionForNextAgent
            };

            EdrOut newTx = outRepo.CreateEdrOutward(edrOut, input.BankCode);
            if (newTx == null)
                throw new Exception(outRepo.Message);

            // A failure while writing either log entry is swallowed, so the already created
            // transaction is still returned and reported as a success.
            try
            {
                // Two entries are written: one for creation under the maker's name, then one for
                // the check under Settings.ApiCheckerName.
                logRepo.AddLog(
                            "New through OutwardApiIB: " +
                            $"ID:{newTx.EdrOutId}, " +
                            $"Amount:{input.Amount} {input.Currency}",
                            ActionType.New, input.MakerName);

                logRepo.AddLog($"Checked: ID:{newTx.EdrOutId},", ActionType.Check, Settings.ApiCheckerName);

            }
            catch
            {

            }

            return newTx;
        }

        private void SendResponse (OutwardResponse response)
        {
            Response.Write (JsonConvert.SerializeObject (response));
        }

        /// <summary>
        /// Reads the form fields in a fixed order and throws on the first problem, so the error
        /// names only the first missing or bad parameter. Credentials are compared last, after
        /// every other field has passed.
        /// </summary>
        private OutwardRequestData ParseRequest (HttpRequest request)
        {
            if (string.IsNullOrWhiteSpace (request.Form["Amount"]))
                throw new Exception ("Parameter Missing: Amount");

            decimal amount;
            try
            {
                // Rounds with Math.Round's default banker's rounding, so "100.005" becomes 100.00
                // and "0.004" becomes 0, which is then rejected. The inner throw and any
                // conversion failure both land in the catch below and leave with the same message.
                amount = Math.Round (Convert.ToDecimal (request.Form["Amount"]), 2);
                if (amount <= 0)
                    throw new Exception ("Invalid Value: Amount");
            }
            catch
            {
                throw new Exception ("Invalid Value: Amount");
            }

            if (string.IsNullOrWhiteSpace (request.Form["RequestType"]))
                throw new Exception("Parameter Missing: RequestType");

            int requestType;
            try
            {
                // Non-numeric text and numbers other than 0 or 1 end in the same Invalid Value
                // message.
                requestType = Convert.ToInt32(request.Form["RequestType"]);
                if (requestType < 0 || requestType > 1)
                    throw new Exception("Invalid Value: RequestType");
            }
            catch
            {
                throw new Exception("Invalid Value: RequestType");
            }

            if (string.IsNullOrWhiteSpace (request.Form["Currency"]))
                throw new Exception ("Parameter Missing: Currency");

            // The comparison is exact and case-sensitive, so only BDT passes and bdt fails.
            if (!request.Form["Currency"].Equals("BDT"))
                throw new Exception ("Invalid Value: Currency");

            if (string.IsNullOrWhiteSpace (request.Form["ReceivingBranchRt"]))
                throw new Exception ("Parameter Missing: ReceivingBranchRt");

            if (string.IsNullOrWhiteSpace (request.Form["ReceiverAccount"]))
                throw new Exception ("Parameter Missing: ReceiverAccount");

            if (string.IsNullOrWhiteSpace (request.Form["ReceiverName"]))
                throw new Exception ("Parameter Missing: ReceiverName");

            if (string.IsNullOrWhiteSpace (request.Form["SenderAccount"]))
                throw new Exception ("Parameter Missing: SenderAccount");

            if (string.IsNullOrWhiteSpace (request.Form["SenderName"]))
                throw new Exception ("Parameter Missing: SenderName");

            if (string.IsNullOrWhiteSpace (request.Form["MakerName"]))
                throw new Exception ("Parameter Missing: MakerName");

            if (string.IsNullOrWhiteSpace (request.Form["Purpose"]))
                throw new Exception ("Parameter Missing: Purpose");

            if (string.IsNullOrWhiteSpace (request.Form["Prtry"]))
                throw new Exception ("Parameter Missing: Prtry");

            // Prtry must parse as an integer and is stored zero-padded to three characters: "7"
            // becomes "007", "45" becomes "045", and "1234" stays "1234".
            int prtryCode;
            if (!int.TryParse(request.Form["Prtry"], out prtryCode))
                throw new Exception("Invalid Value: Prtry");

            if (string.IsNullOrWhiteSpace (request.Form["Ustrd"]))
                throw new Exception ("Parameter Missing: Ustrd");

            if (string.IsNullOrWhiteSpace (request.Form["InstructionForNextAgent"]))
                throw new Exception ("Parameter Missing: InstructionForNextAgent");

            if (string.IsNullOrWhiteSpace (request.Form["CellNo"]))
                throw new Exception ("Parameter Missing: CellNo");

            // CbsFtId is required only for type 1, so dry runs may omit it.
            if (requestType == 1 && string.IsNullOrWhiteSpace(request.Form["CbsFtId"]))
                throw new Exception("Parameter Missing: CbsFtId");

            if (string.IsNullOrWhiteSpace (request.Form["ApiUserName"]))
                throw new Exception ("Parameter Missing: ApiUserName");

            if (string.IsNullOrWhiteSpace (request.Form["Password"]))
                throw new Exception ("Parameter Missing: Password");

            if (string.IsNullOrWhiteSpace(request.Form["AltitudeRequestId"]))
                throw new Exception("Parameter Missing: AltitudeRequestId");

            var reqData = new OutwardRequestData
            {
                Amount = amount,
                Currency = request.Form["Currency"],
                ReceivingBranchRt = request.Form["ReceivingBranchRt"],
                ReceiverAccount = request.Form["ReceiverAccount"],
                ReceiverName = request.Form["ReceiverName"],
                SenderAccount = request.Form["SenderAccount"],
                SenderName = request.Form["SenderName"],
                MakerName = request.Form["MakerName"],
                Password = request.Form["Password"],
                Purpose = request.Form["Purpose"],
                Prtry = prtryCode.ToString().PadLeft(3, '0'),
                Ustrd = request.Form["Ustrd"],
                InstructionForNextAgent = request.Form["InstructionForNextAgent"],
                CellNo = request.Form["CellNo"],
                CbsFtId = request.Form["CbsFtId"],
                ApiUserName = request.Form["ApiUserName"],
                AltitudeRequestId = request.Form["AltitudeRequestId"],
                RequestType = requestType
            };

            // Both values must equal Settings.ApiName and Settings.ApiPass exactly, with case
            // counted.
            if (!reqData.ApiUserName.Equals(Settings.ApiName)
                || !reqData.Password.Equals(Settings.ApiPass))
                throw new Exception ("Invalid UserName or Password");

            return reqData;
        }

        /// <summary>
        /// Runs the checks that need the database and, as a side effect, sets BranchId and BankCode
        /// on input for InsertTx. The routing number must pass its check digit before the
        /// repository lookup is tried.
        /// </summary>
        public void ValidateData (OutwardRequestData input)
        {
            if (!DALUtilities.VerifyCheckDigit(input.ReceivingBranchRt))
                throw new Exception("Invalid Receiver Routing No (check digit): " + input.ReceivingBranchRt);

            if (!outRepo.CheckRecvBranchRt(input.ReceivingBranchRt))
                throw new Exception("Invalid Receiver Routing No: " + input.ReceivingBranchRt);

            // MakerName must match an existing user, whose limit for the request currency caps the
            // amount.
            var user = userRepo.GetUserByUserName(input.MakerName);
            if (user == null)
            {
                throw new Exception("Maker Not Found");
            }

            var userLimit = user.UserLimits.FirstOrDefault(a => a.Currency == input.Currency);
            if (userLimit == null)
            {
                throw new Exception("User Limit not found");
            }

            // The amount may equal the limit: with a limit of 500000, a request of 500000 passes
            // and 500000.01 fails.
            var limit = userLimit.MakerLimit;
            if (input.Amount > limit)
            {
                throw new Exception($"Make Limit Exceeded! Limit: {limit} {input.Currency}");
            }


            input.BranchId = user.BranchID;
            // BankCode is the first three characters of the maker's branch routing number, so
            // 123456789 gives 123. It is later passed to CreateEdrOutward.
            input.BankCode = user.Branch.RoutingNumber.Substring (0, 3);

            // Patterns come from settings. IsMatch succeeds on a match anywhere in the text unless
            // the pattern itself is anchored.
            Regex reName = new Regex (Settings.RegexForName);
            if (string.IsNullOrWhiteSpace (input.SenderName) ||
                    !reName.IsMatch (input.SenderName))
                throw new Exception ("Empty or Invalid: Sender Name");

            if (string.IsNullOrWhiteSpace (input.ReceiverName) ||
                    !reName.IsMatch (input.ReceiverName))
                throw new Exception ("Empty or Invalid: Receiver Name");

            Regex rePurpose = new Regex (Settings.RegexForPurpose);
            if (string.IsNullOrWhiteSpace (input.Purpose) ||
                    !rePurpose.IsMatch (input.Purpose))
                throw new Exception ("Empty or Invalid: Purpose");

            // This lookup also runs for dry runs, so a request ID already used by a created item
            // fails even a type 0 call.
            var idCheck = outRepo.GetEdrOutByInternetBankingId(input.AltitudeRequestId);
            if (idCheck != null)
            {
                throw new Exception("Duplicate Altitude Request ID");
            }

            // Remittance info and the instruction for the next agent are both checked against
            // Settings.Regex35.
            Regex reUstrd = new Regex (Settings.Regex35);
            if (string.IsNullOrWhiteSpace(input.Ustrd) ||
                     !reUstrd.IsMatch(input.Ustrd))
                throw new Exception("Empty or Invalid: Remittance Info");

            if (string.IsNullOrWhiteSpace(input.InstructionForNextAgent) ||
                     !reUstrd.IsMatch(input.InstructionForNextAgent))
                throw new Exception("Empty or Invalid: Instruction For Next Agent");
        }
    }
}
