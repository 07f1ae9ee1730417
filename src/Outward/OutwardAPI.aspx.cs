/*
 * Accepts an outward transfer request as request parameters, checks it, and either confirms that
 * validation passed or stores a ready-to-send outward item, answering with a JSON body. Page_Load
 * drives the flow: a stop-switch check, then ParseRequest (presence, format, credentials), then
 * ValidateData (routing number, maker limit, field patterns, duplicate request id), then, for
 * RequestType 1 only, the cell number store and InsertTx. Every repository is pointed at the DB of
 * outRepo, so they all work against one data context. An exception thrown anywhere on that path is
 * turned into an error response carrying its message.
 */
using Excel;
using Newtonsoft.Json;
using Core.DAL.Entities;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using RtgsWeb.Utilities;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace RtgsWeb.Outward
{
    /// <summary>
    /// Page that answers each request with a JSON OutwardResponse rather than rendered markup.
    /// </summary>
    public class OutwardApi : System.Web.UI.Page
    {
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;
        private readonly SettingsRepository settingsRepo;
        private readonly UserRepository userRepo;
        /// <summary>
        /// Created by its field initializer, which runs before the constructor body, so its DB
        /// already exists when the other repositories are attached to it.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();

        protected OutwardApi()
        {
            // Each repository shares outRepo's DB, so reads and writes from all of them go through
            // the same context.
            logRepo = new Core.DAL.Repo.LogRepository { DB = outRepo.DB };
            branchRepository = new BranchRepo { DB = outRepo.DB };
            accRepo = new AccountRepository { DB = outRepo.DB };
            settingsRepo = new SettingsRepository { DB = outRepo.DB };
            userRepo = new UserRepository { DB = outRepo.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The setting is compared ignoring case, so "yes", "YES" or "Yes" all stop every
                // request before any parsing happens.
                string stopOutward = settingsRepo.GetSettingsValue(Core.Utilities.DALSettings.StopOutward);
                if (stopOutward.Equals("yES", StringComparison.OrdinalIgnoreCase))
                    throw new Exception("Outward Operation is stopped now.");

                // Parsing must come first: ValidateData relies on the parsed values and fills
                // BranchId and BankCode, which InsertTx then uses.
                OutwardRequestData inputData = ParseRequest(Request);
                ValidateData(inputData);

                // ParseRequest only lets 0 or 1 through; 0 is a dry run that validates and stores
                // nothing.
                if (inputData.RequestType == 0)
                {
                    SendResponse(new OutwardResponse()
                    {
                        ErrorCode = (int)Core.Utilities.ApiSuccessCode.Success,
                        ErrorMessage = "Validation OK",
                        TransactionId = ""
                    });
                }
                else
                {
                    // The account repository reports failure through IsError rather than throwing,
                    // so the flag has to be checked here to stop before the transaction is
                    // created.
                    accRepo.InsertAccount(inputData.SenderAccount, inputData.CellNo);
                    if (accRepo.IsError)
                    {
                        throw new Exception("Could Not Store Cell No");
                    }
                    EdrOut outward = InsertTx(inputData);
                    SendResponse(new OutwardResponse()
                    {
                        ErrorCode = (int)Core.Utilities.ApiSuccessCode.Success,
                        ErrorMessage = "Tranasaction OK",
                        TransactionId = outward.TransactionId
                    });
                }
            }
            catch (Exception ex)
            {
                SendResponse(new OutwardResponse()
                {
                    ErrorCode = (int)Core.Utilities.ApiSuccessCode.Error,
                    ErrorMessage = ex.Message,
                    TransactionId = ""
                });
            }
        }

        private EdrOut InsertTx(OutwardRequestData input)
        {
            // Several fields are fixed for every item created here: ServiceLevel "0011", AdviceNo
            // 1, customer local instrument, ready-to-send status, and creation and settlement
            // dates both set to the current time.
            EdrOut outcomingTransaction = new EdrOut()
            {
                Amount = input.Amount,
                Currency = input.Currency,
                ItemType = (int)Core.Utilities.ItemType.Outward,
                Status = (int)Core.Utilities.OutItemStatus.ReadyToSend,
                CategoryPurpose = input.Prtry,
                ServiceLevel = "0011",
                LocalInstrument = (int)Core.Utilities.LocalInstrumentEnum.CUSTOMER,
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
                Purpose = string.IsNullOrWhiteSpace(input.Purpose) ? "RTGS" : Core.Utilities.Extensions.subStringOurs(input.Purpose, 16),
                InternetBankingId = input.AltitudeRequestId,
                RemittanceInfo = input.Ustrd,
                InstructionForNextAgent = input.InstructionForNextAgent
            };
            
            // A null result means the insert failed, and outRepo.Message holds the reason that is
            // passed back to the caller.
            EdrOut created = outRepo.CreateEdrOutward(outcomingTransaction, input.BankCode);
            if (created == null)
            {
                throw new Exception(outRepo.Message);
            }

            // Log failures are swallowed, so an item that has already been stored is still
            // reported as a success. The second entry records the check under
            // Settings.ApiCheckerName, not under the maker.
            try
            {
                logRepo.AddLog($"New through OutwardApi: ID:{created.EdrOutId}, Amount:{input.Amount} {input.Currency}", Core.Utilities.ActionType.Our_New, input.MakerName);
                logRepo.AddLog($"Checked: ID:{created.EdrOutId},", Core.Utilities.ActionType.OurChecker, Settings.ApiCheckerName);
            }
            catch { }
            
            return created;
        }

        private void SendResponse(OutwardResponse response)
        {
            // The serialized object is written to the page output. Page_Load calls this once on
            // each path.
            Response.Write(JsonConvert.SerializeObject(response));
        }

        private OutwardRequestData ParseRequest(HttpRequest request)
        {
            // Amount is rounded to two decimals before the sign check. For example, "100.456"
            // becomes 100.46, while "0.004" rounds to 0.00 and is rejected.
            if (string.IsNullOrWhiteSpace(request.Params["Amount"]))
                throw new Exception("Parameter Missing: Amount");
            decimal amount;
            try
            {
                amount = Math.Round(Convert.ToDecimal(request.Params["Amount"]), 2);
                // The catch below also catches this throw, so conversion errors and non-positive
                // values both produce the same message.
                if (amount <= 0.0m) throw new Exception("Invalid Value: Amount");
            }
            catch { throw new Exception("Invalid Value: Amount"); }

            if (string.IsNullOrWhiteSpace(request.Params["RequestType"]))
                throw new Exception("Parameter Missing: RequestType");
            int requestType;
            try
            {
                // Only 0 and 1 are accepted. "2" or "abc" both end in "Invalid Value:
                // RequestType".
                requestType = Convert.ToInt32(request.Params["RequestType"]);
                if (requestType < 0 || requestType > 1)
                    throw new Exception("Invalid Value: RequestType");
            }
            catch { throw new Exception("Invalid Value: RequestType"); }

            if (string.IsNullOrWhiteSpace(request.Params["Currency"]))
                throw new Exception("Parameter Missing: Currency");
            // Exact, case-sensitive match, so "bdt" is rejected.
            if (!request.Params["Currency"].Equals("BDT"))
                throw new Exception("Invalid Value: Currency");
            if (string.IsNullOrWhiteSpace(request.Params["ReceivingBranchRt"]))
                throw new Exception("Parameter Missing: ReceivingBranchRt");
            if (string.IsNullOrWhiteSpace(request.Params["ReceiverAccount"]))
                throw new Exception("Parameter Missing: ReceiverAccount");
            if (string.IsNullOrWhiteSpace(request.Params["ReceiverName"]))
                throw new Exception("Parameter Missing: ReceiverName");
            if (string.IsNullOrWhiteSpace(request.Params["SenderAccount"]))
                throw new Exception("Parameter Missing: SenderAccount");
            if (string.IsNullOrWhiteSpace(request.Params["SenderName"]))
                throw new Exception("Parameter Missing: SenderName");
            if (string.IsNullOrWhiteSpace(request.Params["MakerName"]))
                throw new Exception("Parameter Missing: MakerName");
            if (string.IsNullOrWhiteSpace(request.Params["Purpose"]))
                throw new Exception("Parameter Missing: Purpose");
            if (string.IsNullOrWhiteSpace(request.Params["Prtry"]))
                throw new Exception("Parameter Missing: Prtry");
            int prtry;
            // Prtry must be an integer. It is later left-padded with zeros to three characters:
            // "7" becomes "007", while "1234" stays as it is.
            if (!int.TryParse(request.Params["Prtry"], out prtry))
                throw new Exception("Invalid Value: Prtry");
            if (string.IsNullOrWhiteSpace(request.Params["Ustrd"]))
                throw new Exception("Parameter Missing: Ustrd");
            if (string.IsNullOrWhiteSpace(request.Params["InstructionForNextAgent"]))
                throw new Exception("Parameter Missing: InstructionForNextAgent");
            if (string.IsNullOrWhiteSpace(request.Params["CellNo"]))
                throw new Exception("Parameter Missing: CellNo");
            // CbsFtId is required only when a transaction will actually be stored.
            if (requestType == 1 && string.IsNullOrWhiteSpace(request.Params["CbsFtId"]))
                throw new Exception("Parameter Missing: CbsFtId");
            if (string.IsNullOrWhiteSpace(request.Params["ApiUserName"]))
                throw new Exception("Parameter Missing: ApiUserName");
            if (string.IsNullOrWhiteSpace(request.Params["Password"]))
                throw new Exception("Parameter Missing: Password");
            if (string.IsNullOrWhiteSpace(request.Params["AltitudeRequestId"]))
                throw new Exception("Parameter Missing: AltitudeRequestId");

            // Values are taken as sent, with no trimming. Only Amount and Prtry are normalized.
            OutwardRequestData inputData = new OutwardRequestData()
            {
                Amount = amount,
                Currency = request.Params["Currency"],
                ReceivingBranchRt = request.Params["ReceivingBranchRt"],
                ReceiverAccount = request.Params["ReceiverAccount"],
                ReceiverName = request.Params["ReceiverName"],
                SenderAccount = request.Params["SenderAccount"],
                SenderName = request.Params["SenderName"],
                MakerName = request.Params["MakerName"],
                Password = request.Params["Password"],
                Purpose = request.Params["Purpose"],
                Prtry = string.Format("{0}", prtry).PadLeft(3, '0'),
                Ustrd = request.Params["Ustrd"],
                InstructionForNextAgent = request.Params["InstructionForNextAgent"],
                CellNo = request.Params["CellNo"],
                CbsFtId = request.Params["CbsFtId"],
                ApiUserName = request.Params["ApiUserName"],
                AltitudeRequestId = request.Params["AltitudeRequestId"],
                RequestType = requestType
            };

            // Credentials are checked only after every required parameter is present, and the
            // comparison against the configured name and password is case-sensitive.
            if (!inputData.ApiUserName.Equals(Settings.ApiName) || !inputData.Password.Equals(Settings.ApiPass))
            {
                throw new Exception("Invalid UserName or Password");
            }

            return inputData;
        }


        #region Validation
        /// <summary>
        /// Besides checking, this fills input.BranchId and input.BankCode from the maker's user
        /// record. The checks run in order and the first failure throws, so later rules are not
        /// evaluated.
        /// </summary>
        public void ValidateData(OutwardRequestData input)
        {
            // Check Receiver RT No Validity
            if (!Core.Utilities.DALUtilities.VerifyCheckDigit(input.ReceivingBranchRt))
            {
                // A routing number that fails the check digit is rejected before any database
                // lookup.
                throw new Exception("Invalid Receiver Routing No (check digit): " + input.ReceivingBranchRt);
            }
            // It must also be a routing number the repository recognises as a receiving branch.
            if (!outRepo.CheckRecvBranchRt(input.ReceivingBranchRt))
            {
                throw new Exception("Invalid Receiver Routing No: " + input.ReceivingBranchRt);
            }

            // Maker
            UserEFT user = userRepo.GetUserByUserName(input.MakerName);
            if (user == null)
            {
                throw new Exception("Maker Not Found");
            }
            // The maker's limit is chosen by the request currency. Since ParseRequest accepts only
            // BDT, this is the BDT limit.
            UserLimit limit = user.UserLimits.FirstOrDefault(a => a.Currency == input.Currency);
            if (limit == null)
            {
                throw new Exception("User Limit not found");
            }
            decimal activeLimit = limit.MakerLimit;
            // An amount equal to the limit passes. For a limit of 500000, an amount of 500000.00
            // is accepted and 500000.01 is refused.
            if (input.Amount > activeLimit)
            {
                throw new Exception("Make Limit Exceeded! Limit: " + activeLimit + " " + input.Currency);
            }
            input.BranchId = user.BranchID;
            // BankCode is the first three characters of the maker's branch routing number, so a
            // routing number of 123456789 gives "123". A routing number shorter than three
            // characters throws and becomes an error response.
            input.BankCode = user.Branch.RoutingNumber.Substring(0, 3);

            #region Validation against rules
            // The patterns come from Settings. Regex.IsMatch succeeds if the pattern matches
            // anywhere in the text, so a pattern only limits the whole value if it is anchored.
            Regex regexForName = new Regex(Settings.RegexForName);

            if (string.IsNullOrWhiteSpace(input.SenderName) || !regexForName.IsMatch(input.SenderName))
            {
                throw new Exception("Empty or Invalid: Sender Name");
            }
            if (string.IsNullOrWhiteSpace(input.ReceiverName) || !regexForName.IsMatch(input.ReceiverName))
            {
                throw new Exception("Empty or Invalid: Receiver Name");
            }


            Regex regexForPurpose = new Regex(Settings.RegexForPurpose);
            if (string.IsNullOrWhiteSpace(input.Purpose) || !regexForPurpose.IsMatch(input.Purpose))
            {
                throw new Exception("Empty or Invalid: Purpose");
            }

            // The AltitudeRequestId is stored as InternetBankingId by InsertTx, so a request id
            // that has already been stored is refused.
            EdrOut old = outRepo.GetEdrOutByInternetBankingId(input.AltitudeRequestId);
            if (old != null)
            {
                throw new Exception("Duplicate Altitude Request ID");
            }

            // The same pattern applies to both remittance info and the instruction for the next
            // agent.
            Regex regexFor35 = new Regex(Settings.Regex35);
            if (string.IsNullOrWhiteSpace(input.Ustrd) || !regexFor35.IsMatch(input.Ustrd))
            {
                throw new Exception("Empty or Invalid: Remittance Info");
            }

            if (string.IsNullOrWhiteSpace(input.InstructionForNextAgent) || !regexFor35.IsMatch(input.InstructionForNextAgent))
            {
                throw new Exception("Empty or Invalid: Instruction For Next Agent");
            }

            #endregion
            

        }
        #endregion
    }
}
