/*
 * Reads an uploaded .xls bulk payment sheet, checks it, and turns its rows into outward payment
 * items that are stored through the repositories and posted to the core banking system through
 * T24. Parsing reads the sender header from the second sheet row and one payment per row from the
 * fourth row on, building EdrOutExcel items. In parse mode each item is also sent to T24 with a
 * running total, and the list and file name are kept in Session under "SessionExcelTrList" and
 * "SessionExcelFileName". The insert handler reads that session list back, so a parse must come
 * first; it creates the EdrOut rows, posts one transfer per row, and on any failure deletes the
 * rows and reverses transfers already posted.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using System.Collections.Generic;

using Excel;

using Core.Utilities;
using Core.DAL.Repo;
using Core.DAL.EFTModel;
using Core.DAL.CBS;
using Core.DAL.Entities;
using Core.DAL.Utilities;
using Core.DAL.Entities.T24Entities;

using RtgsWeb.Utilities;
using System.Text.RegularExpressions;

namespace RtgsWeb.Outward
{
    public partial class NBRPaymentBulk170 : SecuredPage
    {
        private static String pathOutward = "";
        private static String pathOutReturn = "";
        private static String pathComplete = "";

        /// <summary>
        /// Static, so one value is shared by every instance of this page; it is reset from
        /// Settings.TempFolder at the start of each upload before the file is saved there.
        /// </summary>
        private static String pathExcel = "";

        /// <summary>
        /// The other four repositories are built in the constructor on this repository's DB, so all
        /// of them work through the same context object.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly BatchRepository batchRepo;
        private readonly LogRepository logRepo;
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;

        protected NBRPaymentBulk170()
        {
            this.branchRepository = new BranchRepo { DB = outRepo.DB };
            this.accRepo = new AccountRepository { DB = outRepo.DB };
            this.logRepo = new LogRepository { DB = outRepo.DB };
            this.batchRepo = new BatchRepository { DB = outRepo.DB };
        }

        /// <summary>
        /// Running credit total for the grid footer: reset before binding, raised once per data row
        /// in gridviewItems_RowDataBound, then written into the footer row.
        /// </summary>
        decimal totalCr;

        /// <summary>
        /// Setup runs only on the first GET; on postbacks the grid, labels and Session keep the
        /// parsed batch between parse and insert.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                totalCr = 0;
                ddlCurrency.DataBindWithEnumWithNameOnly<Core.Utilities.Currency>();
                showBatchMessage(false, "");
                PageStart();
                // Defaults the settlement date to today in dd/MM/yyyy, the text ValidateBatch and
                // ButtonYes_Click parse back.
                tbsettDate.Text = String.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        /// <summary>
        /// Empties both Session keys so ButtonYes_Click finds no items until a parse stores a new
        /// list.
        /// </summary>
        private void PageStart()
        {
            Session["SessionExcelTrList"] = null;
            Session["SessionExcelFileName"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
        }

        private void showBatchMessage(bool isVisible, String message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Besides blanking the sender labels, turns off both batch buttons; only
        /// btParseXlsFile_Click turns them back on.
        /// </summary>
        protected void ClearBatchData()
        {
            lbSenderName.Text = "";
            lbSenderAcc.Text = "";
            lbSenderMobNum.Text = "";
            lbSenderEmail.Text = "";
            lbSenderNameCBS.Text = "";
            lbSenderBalance.Text = "";

            BtInsertItems.Enabled = false;
            BtnCancelItems.Enabled = false;
        }

        /// <summary>
        /// Treats DateTime.MinValue from getDateFromString as "no valid date", so a blank or
        /// unparsable settlement date stops the insert before anything is created.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime settlementDate = DateTime.MinValue;
            settlementDate = settlementDate.getDateFromString(tbsettDate.Text);
            if (settlementDate == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Insert is enabled only when the parse fully succeeds; Cancel depends only on grid rows,
        /// which can be present even when some rows failed the T24 check.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            if (InsertFromOrValidateExcelFile(false) == false)
            {
                BtInsertItems.Enabled = false;
            }
            else
            {
                BtInsertItems.Enabled = true;
            }
            if (gridviewItems.Rows.Count > 0) { BtnCancelItems.Enabled = true; } else { BtnCancelItems.Enabled = false; }
        }

        /// <summary>
        /// With isValidate true only the file and rows are checked: sender labels, dropdowns, T24
        /// calls, Session and the grid are left alone. With false it also fills the sender panel,
        /// sends each item to T24, stores the list in Session and binds the grid. Any failure
        /// returns false after showing a message that carries row and col, the 1-based sheet
        /// position last reached.
        /// </summary>
        private bool InsertFromOrValidateExcelFile(bool isValidate = false)
        {
            showBatchMessage(false, "");
            string reason = "";
            int row = 0, col = 0;
            pathExcel = Settings.TempFolder;
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    List<EdrOutExcel> lstEdrExcel = new List<EdrOutExcel>();
                    // The file name is HTML-encoded because labelError shows the text as markup.
                    reason = reason + "File name: " + Server.HtmlEncode(FileUploadExcel.PostedFile.FileName) + ". ";
                    if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                        // Path.GetFileName keeps only the name part, so the file lands directly in
                        // the temp folder whatever path the browser sent.
                        string fileName = Path.Combine(pathExcel, Path.GetFileName(FileUploadExcel.FileName));
                        FileUploadExcel.SaveAs(fileName);
                        // The file is already saved when this check runs; a name logged earlier
                        // for this file type by a successful insert is rejected in both modes.
                        FileLog fileLogItem = batchRepo.GetFileLogItem(FileUploadExcel.FileName, (int)FileType.EXCEL_170);
                        if (fileLogItem != null)
                        {
                            showBatchMessage(true, "Duplicate file found!");
                            return false;
                        }
                        using (FileStream stream = new FileStream(fileName, FileMode.Open,
                            FileAccess.Read))
                        {
                            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                            // Only the first worksheet is read.
                            System.Data.DataTable dt = excelReader.AsDataSet().Tables[0];

                            // Data rows start at table index 3, which is sheet row 4; index 1
                            // holds the sender header and indexes 0 and 2 are not read.
                            int startFrom = 3;

                            System.Data.DataRow headerRow = dt.Rows[1];

                            string senderName = headerRow[0].ToString();
                            string senderAccountNumber = headerRow[1].ToString();
                            string currency = headerRow[2].ToString();
                            string priority = headerRow[3].ToString();
                            string senderEmail = headerRow[4].ToString();

                            if (String.IsNullOrWhiteSpace(senderName)) throw new Exception("Invalid Sender Name");
                            if (String.IsNullOrWhiteSpace(senderAccountNumber)) throw new Exception("Invalid Sender Account Number");
                            if (String.IsNullOrWhiteSpace(currency)) throw new Exception("Invalid Currency");
                            // The currency must match the text of an item in ddlCurrency, which
                            // Page_Load fills from the Currency enum names.
                            if (ddlCurrency.Items.FindByText(currency) == null) throw new Exception("Invalid Currency");

                            if (String.IsNullOrWhiteSpace(priority)) throw new Exception("Invalid Priority");
                            // Priority is zero-padded to four characters before lookup, e.g. "1"
                            // becomes "0001", so a sheet may give it unpadded.
                            if (ddlPriority.Items.FindByValue(priority.PadLeft(4, '0')) == null) throw new Exception("Invalid Priority");
                            if (!String.IsNullOrEmpty(senderEmail) && !senderEmail.IsValidEmail()) throw new Exception("Invalid Sender Email");
                            if (!isValidate)
                            {
                                lbSenderName.Text = senderName.Trim().subStringOurs(70);
                                lbSenderAcc.Text = senderAccountNumber.Trim().subStringOurs(34);
                                lbSenderEmail.Text = senderEmail.Trim().subStringOurs(100);

                                // Setting SelectedValue to a value not in the list throws; the
                                // catch turns that into one message for currency or priority.
                                try
                                {
                                    ddlCurrency.SelectedValue = currency;
                                    ddlPriority.SelectedValue = priority.PadLeft(4,'0');
                                }
                                catch
                                {
                                    throw new Exception("Invalid Currency or Priority");
                                }
                                // The account number used here is the trimmed, shortened text
                                // already in lbSenderAcc, not the raw cell.
                                GetAccResponse acc = T24.GetAccount(this.lbSenderAcc.Text);
                                if (acc != null && acc.Success)
                                {
                                    lbSenderNameCBS.Text = acc.Name;
                                    lbSenderBalance.Text = acc.Balance;
                                    lbSenderMobNum.Text = acc.MobileNo;
                                    // An email from the sheet wins; the CBS email fills the label
                                    // only when the sheet gave none.
                                    if (String.IsNullOrEmpty(this.lbSenderEmail.Text)) lbSenderEmail.Text = acc.Email;
                                }
                                else
                                {
                                    // If the lookup fails the batch still loads; the CBS fields
                                    // just show "N/A" and a sheet email is kept.
                                    lbSenderNameCBS.Text = lbSenderBalance.Text = lbSenderMobNum.Text = "N/A";
                                    lbSenderEmail.Text = String.IsNullOrEmpty(this.lbSenderEmail.Text) ? "N/A" : this.lbSenderEmail.Text;
                                }
                            }
                            for (int i = startFrom; i < dt.Rows.Count; i++)
                            {
                                // row is 1-based for messages: table index 3 reports as Row 4. col
                                // is likewise 1-based and is bumped before each cell is read.
                                row = i + 1;
                                System.Data.DataRow dr = dt.Rows[i];
                                // A blank routing cell ends the list, so rows after the first
                                // blank one are ignored.
                                if (String.IsNullOrWhiteSpace(dr[0].ToString()))
                                {
                                    break;
                                }

                                EdrOutExcel edrOutExcel = new EdrOutExcel();

                                col = 1;
                                // Routing numbers are left-padded to nine digits, e.g. "12345678"
                                // becomes "012345678", before the check digit test and branch
                                // lookup.
                                edrOutExcel.ReceivingBankRt = dr[0].ToString().PadLeft(9, '0');
                                if (!edrOutExcel.ReceivingBankRt.VerifyCheckDigit())
                                    throw new Exception(String.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", Server.HtmlEncode(edrOutExcel.ReceivingBankRt)));

                                // An unknown routing number stops the whole file, not just this
                                // row.
                                OtherBranch recvBranch = batchRepo.GetRecvBranchName(edrOutExcel.ReceivingBankRt);
                                if (recvBranch == null)
                                {
                                    throw new Exception(String.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", edrOutExcel.ReceivingBankRt)); 
                                }
                                edrOutExcel.ReceiverBranchName = recvBranch.BranchName;
                                edrOutExcel.ReceiverBankName = recvBranch.Bank.BankName;

                                col++;
                                string amountStr = dr[1].ToString();
                                decimal tmpAmount;
                                bool gotDec = Decimal.TryParse(amountStr, out tmpAmount);
                                // An unparsable amount becomes 0, which ValidateExcelItem later
                                // rejects as "Invalid Amount". Rounding is to even at the
                                // midpoint: 10.005 gives 10.00 and 10.015 gives 10.02.
                                edrOutExcel.Amount = gotDec ? Math.Round(tmpAmount, 2) : 0;
                                // Every row takes the header currency chosen in ddlCurrency; the
                                // sheet has no per-row currency.
                                edrOutExcel.Currency = ddlCurrency.SelectedValue;
                                col++;
                                edrOutExcel.ReceiverAcc = dr[2].ToString();
                                col++;
                                edrOutExcel.ReceiverName = dr[3].ToString();
                                col++;
                                edrOutExcel.Purpose = dr[4].ToString();
                                col++;
                                edrOutExcel.ReceiverEmail = dr[5].ToString();

                                col++;
                                String CustomOfficeCode = dr[6].ToString().Trim();

                                col++;
                                String RegistrationYear = dr[7].ToString().Trim();

                                col++;
                                String RegistrationNumber = dr[8].ToString().Trim();

                                col++;
                                String DeclarantCode = dr[9].ToString().Trim();

                                col++;
                                String CustomerMobileNumber = dr[10].ToString().Trim();

                                // Allows 1 to 3 characters with no whitespace; only length and
                                // whitespace are tested here.
                                if (CustomOfficeCode.Length > 3 || CustomOfficeCode.Length < 1 || Regex.Matches(CustomOfficeCode, @"[\s]").Count > 0)
                                {
                                    throw new Exception("Customs Office Code length must be within 3 digits without space and character.");
                                }

                                // Needs exactly four characters, all of them digits, so
                                // Convert.ToInt32 below cannot fail.
                                if (RegistrationYear.Length != 4 || Regex.Matches(RegistrationYear, @"[0-9]").Count != 4 || Regex.Matches(RegistrationYear, @"[\s]").Count > 0)
                                {
                                    throw new Exception("Registration year length must be 4 digits without space and character.");
                                }
                                else
                                {
                                    int YearNumber = Convert.ToInt32(RegistrationYear);
                                    DateTime currentdate = DateTime.Now;
                                    // Only a future year is refused; e.g. 1999 passes.
                                    if(YearNumber > currentdate.Year)
                                    {
                                        throw new Exception("Registration year can not be greater than current year.");
                                    }
                                }

                                if (RegistrationNumber.Length > 12 || RegistrationNumber.Length < 1 || Regex.Matches(RegistrationNumber, @"[\s]").Count > 0)
                                {
                                    throw new Exception("Registration Number length must be within 12 digits without space.");
                                }

                                if (DeclarantCode.Length > 18 || DeclarantCode.Length < 1 || Regex.Matches(DeclarantCode, @"[\s]").Count > 0)
                                {
                                    throw new Exception("Declarant Code length must be within 18 digits without space.");
                                }

                                // Needs 1 to 11 characters, every one a digit: the digit count
                                // must equal the length.
                                if (CustomerMobileNumber.Length > 11 || CustomerMobileNumber.Length < 1 || Regex.Matches(CustomerMobileNumber, @"[0-9]").Count != CustomerMobileNumber.Length || Regex.Matches(CustomerMobileNumber, @"[\s]").Count > 0)
                                {
                                    throw new Exception("Cutomer Mobile Number length must be within 11 digits without space and character.");
                                }

                                // The five customs fields are joined with single spaces, e.g.
                                // "301", "2023", "C1", "D2", "0123" give "301 2023 C1 D2 0123",
                                // stored as RemitInfo and later sent as RemittanceInfo.
                                string RemitInfo = CustomOfficeCode + " " + RegistrationYear + " " + RegistrationNumber + " " + DeclarantCode + " " + CustomerMobileNumber;

                                edrOutExcel.RemitInfo = RemitInfo;

                                edrOutExcel.Status = (int)EFTStatus.SprintPaymentExcelFormatAccepted;

                                lstEdrExcel.Add(edrOutExcel);
                            }
                        }

                        // Parse mode runs the item checks, then the T24 check for each item, then
                        // the item limit, in that order.
                        if (!isValidate)
                        {
                            string message = "";
                            decimal cumulativeAmount = 0;
                            for (int i = 0; i < lstEdrExcel.Count(); i++)
                            {
                                if (ValidateExcelItem(lstEdrExcel[i], out message) == false)
                                    throw new Exception("Item: " + i + ", Reason: " + message);

                                string errMessage = "";
                                // Each T24 check gets the running total, not the item amount:
                                // amounts 100 and 50 are checked as 100, then 150. A failing item
                                // does not stop the loop; it is flagged and later items are still
                                // checked.
                                cumulativeAmount += lstEdrExcel[i].Amount;
                                lstEdrExcel[i].IsValidForCBS = ManageCBSTransaction(lstEdrExcel[i], cumulativeAmount, out errMessage);
                                lstEdrExcel[i].ErrorMessage = errMessage;
                            }

                            // The limit is applied only after every item has been sent to T24; a
                            // list over the limit is not stored or shown.
                            int maxItems = Convert.ToInt32(Settings.MaxOutExcel);
                            if (lstEdrExcel.Count <= maxItems)
                            {
                                totalCr = 0;
                                // ButtonYes_Click inserts exactly this stored list, not a fresh
                                // read of the file.
                                Session["SessionExcelTrList"] = lstEdrExcel;
                                Session["SessionExcelFileName"] = FileUploadExcel.FileName;
                                gridviewItems.DataBindShortcut(lstEdrExcel);
                            }
                            else
                            {
                                showBatchMessage(true, "Maximum " + maxItems + " items allowed.");
                                return false;
                            }

                            // The list stays in Session and the grid with failing rows marked red,
                            // but false keeps the Insert button off.
                            if (lstEdrExcel.Any(x => !x.IsValidForCBS))
                                return false;
                        }
                        else
                        {
                            string message = "";
                            for (int i = 0; i < lstEdrExcel.Count(); i++)
                            {
                                if (ValidateExcelItem(lstEdrExcel[i], out message) == false)
                                    throw new Exception("Item: " + i + ", Reason: " + message);
                            }
                        }
                    }
                    else
                    {
                        showBatchMessage(true, "File type mismatch.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    reason = reason + " Error: " + ex.Message;
                    showBatchMessage(true, reason + " at Row: " + row + " Col: " + col);
                    // In parse mode the grid and Session are emptied so an earlier batch cannot be
                    // inserted after a failed upload; validate mode leaves them as they were.
                    if (!isValidate)
                    {
                        gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                        Session["SessionExcelTrList"] = new List<EdrOutExcel>();
                        Session["SessionExcelFileName"] = "";
                    }
                    return false;
                }
            }
            else
            {
                showBatchMessage(true, "No file has been selected.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true with "ok", or false with the full exception message for the first rule
        /// broken; the exception is used only to leave the checks early.
        /// </summary>
        private Boolean ValidateExcelItem(EdrOutExcel item, out string message)
        {
            try
            {
                // Catches both negative amounts and the 0 given to cells that failed to parse.
                if (item.Amount <= 0) throw new Exception("Invalid Amount");
                if (String.IsNullOrWhiteSpace(item.ReceiverAcc)) throw new Exception("Invalid Receiver Account");
                if (String.IsNullOrWhiteSpace(item.ReceiverName)) throw new Exception("Invalid Receiver Name");
                if (!String.IsNullOrEmpty(item.ReceiverEmail) && !item.ReceiverEmail.IsValidEmail()) throw new Exception("Invalid Receiver Email");
                message = "ok";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.FullMessage();
                return false;
            }
        }

        /// <summary>
        /// Commits the batch held in Session: creates the EdrOut rows, posts one T24 transfer per
        /// created row from the sender account to the head office parking account, stores the T24
        /// ids, logs each item and records the file name. Any failure during posting deletes every
        /// created row and reverses transfers already posted, so the batch goes in fully or not at
        /// all.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            if (!ValidateBatch()) return;
            // Parsed again because ValidateBatch returns only a flag; it has already shown this
            // text is a valid date.
            DateTime settlementDate = default(DateTime).getDateFromString(tbsettDate.Text);

            showBatchMessage(false, "");

            var lstEdrExcel = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (lstEdrExcel == null || lstEdrExcel.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }
            List<EdrOut> outList = new List<EdrOut>();

            foreach (var excelItem in lstEdrExcel)
            {
                // Sender name, account, email, currency and priority come from the page controls
                // filled at parse time, not from the stored items.
                outList.Add(new EdrOut
                {
                    AdviceNo = 1,
                    Amount = excelItem.Amount,
                    OwnBranch = this.BranchId,
                    OtherBranch = excelItem.ReceivingBankRt,
                    ReceiverAccount = excelItem.ReceiverAcc,
                    ReceiverName = excelItem.ReceiverName,
                    SenderAccount = lbSenderAcc.Text,
                    SenderName = this.lbSenderName.Text,
                    Purpose = excelItem.Purpose,
                    Currency = ddlCurrency.SelectedValue,
                    ItemType = (int)ItemType.Outward,
                    Status = (int)OutItemStatus.Created,
                    CategoryPurpose = TransactionCodeRtgs.NBR_PAYMENT.ToString("D").PadLeft(3, '0'),
                    ServiceLevel = ddlPriority.SelectedValue,
                    LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                    CreationDate = DateTime.Now,
                    SettlementDate = settlementDate,
                    MakerName = this.UserName,
                    SenderEmail = this.lbSenderEmail.Text,
                    ReceiverEmail = excelItem.ReceiverEmail,
                    //Excel Additional Columns added starts;
                    RemittanceInfo = excelItem.RemitInfo
                });
            }

            //======================================== INSERTING INTO CBS PARKING ==========================/
            string transactionParkingAccNo;
            bool chargeAccountApplicable;
            string bkCode;
            string recvBranchCode;

            
            // The own bank's routing prefix is the first three characters of its routing number in
            // the application-wide "bank_details" map.
            string ownBankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()].RoutingNo.Substring(
                0, 3);

            // The returned list holds the created rows, whose EdrOutId and TransactionId are used
            // by the transfers and rollback below.
            List<EdrOut> edrOutResult = outRepo.CreateEdrOutward170(outList, ownBankRt);

            if (outRepo.IsError)
            {
                showBatchMessage(true, "Item Insertion Failed: " + outRepo.Message);
                return;
            }

            bool isCBSError = false;
            string cbsErrorMessage = "";
            Dictionary<string, string> txIdDictionary = new Dictionary<string, string>();
            Branch branch = branchRepository.GetBranchById(this.BranchId);
            
            foreach (EdrOut edrOut in edrOutResult)
            {
                try
                {
                    // Looked up per item; a missing parking account ends the loop and deletes
                    // every row created above.
                    transactionParkingAccNo = Settings.GetHoParkingAcc(ddlCurrency.SelectedValue,branch.BranchIdCbs);
                    if(transactionParkingAccNo == null) 
                    {
                        outRepo.DeleteEdrOutList(edrOutResult);
                        cbsErrorMessage += "No Gl Account found for CBS:: for ItemId " + edrOut.EdrOutId + ". ";
                        isCBSError = true;
                        break;
                    }
                    chargeAccountApplicable = this.accRepo.IsChargeApplicable(this.lbSenderAcc.Text);
                    // The receiving bank's short name is keyed by the first three characters of
                    // the nine-digit routing number.
                    bkCode = ((Dictionary<string, BankDetail>)Application["bank_details"])[
                        edrOut.OtherBranch.Substring(0, 3)].ShortName;
                    recvBranchCode = this.branchRepository.GetRecvBranchName(edrOut.OtherBranch);
                    // Second argument "1" here against "0" in ManageCBSTransaction; the amount is
                    // this item's own amount, and the row's TransactionId goes in as the extra
                    // note that later keys its reversal.
                    FtResponse fundTransferResponseIb = T24.FundTransfer(
                        Settings.T_FtVersionAuth,
                        "1",
                        this.lbSenderAcc.Text,//debit account,
                        transactionParkingAccNo, //GL for 508xx,//credit account
                        DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString(),
                        branch.BranchIdCbs, //Branch
                        this.ddlCurrency.SelectedValue, //Currency,BDT
                        edrOut.Amount.ToString("0.00"), //amount,"10.00"
                        String.IsNullOrWhiteSpace(edrOut.Purpose) ? "RTGS" : edrOut.Purpose.subStringOurs(16), //purpose
                        null, //NarrativeWithCustomer,
                        true, //doCommit,
                        chargeAccountApplicable,
                        edrOut.TransactionId, //cbsExtraNotes,
                        bkCode, //receivingBankCode,
                        recvBranchCode, //receivingBranchCode,
                        edrOut.ReceiverAccount, //receiver_acc,
                        edrOut.ReceiverName,
                        false);
                    // A failed transfer deletes all created rows and stops; transfers already
                    // posted are reversed below.
                    if (!fundTransferResponseIb.Success)
                    {
                        outRepo.DeleteEdrOutList(edrOutResult);
                        cbsErrorMessage += "Acc to Ho Parking-1 Failed for ItemId " + edrOut.EdrOutId + ":: " + fundTransferResponseIb.ErrorMessage + ". ";
                        isCBSError = true;
                        break;
                    }
                    // Records our TransactionId against T24's id for the update and for any
                    // reversal; a repeated TransactionId makes Add throw, which the catch handles
                    // like a failed transfer.
                    txIdDictionary.Add(edrOut.TransactionId, fundTransferResponseIb.T24TxId);
                }
                catch (Exception exception)
                {
                    outRepo.DeleteEdrOutList(edrOutResult);
                    cbsErrorMessage += "CBS Failed::: " + exception.Message + ". ";
                    isCBSError = true;
                    break;
                }
            }

            if (isCBSError)
            {
                if (txIdDictionary.Keys.Count > 0)
                {
                    foreach (KeyValuePair<string, string> dictionaryItem in txIdDictionary)
                    {
                        // Each transfer that went through is reversed with "D"; a failed reversal
                        // is only added to the message, so the text shown lists any that were left
                        // in T24.
                        FtResponse deleteResponse = T24.DelRevAuth("D", dictionaryItem.Key, branch.BranchIdCbs, dictionaryItem.Value);
                        if (!deleteResponse.Success)
                        {
                            cbsErrorMessage += "Failed to Delete back T24 Tx for txId " + dictionaryItem.Key + ":: " + deleteResponse.ErrorMessage + ". ";
                        }
                    }
                }
                showBatchMessage(true, cbsErrorMessage);
                return;
            }

            if (txIdDictionary.Keys.Count > 0)
            {
                // Stores the T24 id of every transfer on its row in one call.
                outRepo.UpdateEdrOutCbsTxIdParkingForMultipleItems(txIdDictionary, true);
                if (outRepo.IsError)
                {
                    // As when a transfer fails: the items go, and their transfers are deleted back in T24.
                    cbsErrorMessage = "Update T24TxId Failed: " + outRepo.Message + ". ";
                    outRepo.DeleteEdrOutList(edrOutResult);
                    foreach (KeyValuePair<string, string> dictionaryItem in txIdDictionary)
                        if (!T24.DelRevAuth("D", dictionaryItem.Key, branch.BranchIdCbs, dictionaryItem.Value).Success)
                            cbsErrorMessage += "Failed to Delete back T24 Tx for txId " + dictionaryItem.Key + ". ";
                    showBatchMessage(true, cbsErrorMessage);
                    return;
                }
                // Attached only after the T24 ids are saved, so rows removed by a rollback never
                // get maker data.
                outRepo.AddMultipleEdrOutExtraDataForMaker(edrOutResult.Select(x => x.EdrOutId).ToList(), this.UserId);
            }

            //===============================================================================================/

            foreach (var item in outList)
            {
                // Log failures are swallowed so the batch, already posted to T24, is not reported
                // as failed.
                try
                {
                    logRepo.AddLog(string.Format("New: ID:{0}, Amount:{1} {2}",
                        item.EdrOutId, item.Amount, item.Currency), ActionType.OutwardTransactionNew, this.UserName);
                }
                catch { }
            }
            // The file name is logged only after a full success, so a failed batch can be uploaded
            // again under the same name.
            string excelFileName = (string)Session["SessionExcelFileName"];
            if (!String.IsNullOrEmpty(excelFileName))
                batchRepo.InsertFileLog(excelFileName, (int)FileType.EXCEL_170);

            lstEdrExcel.Clear(); // added to stop double insert from F5 key
            // With both keys cleared, a repeated click or resubmit finds "No Items" instead of
            // inserting again.
            Session["SessionExcelTrList"] = null;
            Session["SessionExcelFileName"] = null;

            ClearBatchData();
            gridviewItems.DataBindShortcut(lstEdrExcel);
            showBatchMessage(true, "Items Inserted Seccessfully.");
        }

        /// <summary>
        /// Adds each data row's amount to totalCr and marks rows that failed the T24 check in red;
        /// the footer is bound after the data rows, so it shows the full total.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel item = e.Row.DataItem as EdrOutExcel;
                totalCr += item.Amount;
                if (!item.IsValidForCBS)
                {
                    e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FE7070");
                }
            } 
            else if(e.Row.RowType == DataControlRowType.Footer)
            {
                // Format "N" gives two decimals with group separators, e.g. 1234.5 shows as
                // "1,234.50" under an English culture.
                e.Row.Cells[1].Text = totalCr.ToString("N");
                e.Row.Cells[0].Text = "Total";
            }
        }

        /// <summary>
        /// Called during parse for each item in order. It calls T24.FundTransfer from the sender
        /// account to the parking account with "0" as the second argument, "temp" as the note and
        /// the running batch total as the amount. Returns true only when T24 reports success; a
        /// missing parking account, a failed response or any exception gives false with the reason.
        /// </summary>
        private bool ManageCBSTransaction(EdrOutExcel edrOutExcel, decimal amount, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                Branch branch = branchRepository.GetBranchById(this.BranchId);
                string transactionParkingAccNo = Settings.GetHoParkingAcc(ddlCurrency.SelectedValue,branch.BranchIdCbs);
                if (transactionParkingAccNo == null)
                {
                    errorMessage = "Gl Account not found for " + ddlCurrency.SelectedValue;
                    return false;
                }
                bool chargeAccountApplicable = this.accRepo.IsChargeApplicable(this.lbSenderAcc.Text);

                Dictionary<string, BankDetail> bankDetails = (Dictionary<string, BankDetail>)Application["bank_details"];
                // Throws if the routing prefix is not in "bank_details"; the catch below turns
                // that into this item's error message.
                string bkCode = bankDetails[edrOutExcel.ReceivingBankRt.Substring(0, 3)].ShortName;
                string recvBranchCode = this.branchRepository.GetRecvBranchName(edrOutExcel.ReceivingBankRt);
                FtResponse fundTransferResponseIb = T24.FundTransfer(
                    Settings.T_FtVersionAuth,
                    "0",
                    this.lbSenderAcc.Text,//debit account,
                    transactionParkingAccNo, //GL for 508xx,//credit account
                    DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString(),
                    branch.BranchIdCbs, //Branch
                    this.ddlCurrency.SelectedValue, //Currency,BDT
                    amount.ToString("0.00"), //amount,"10.00"
                    String.IsNullOrWhiteSpace(edrOutExcel.Purpose) ? "RTGS" : edrOutExcel.Purpose.subStringOurs(16), //purpose
                    null, //NarrativeWithCustomer,
                    true, //doCommit,
                    chargeAccountApplicable,
                    "temp", //cbsExtraNotes,
                    bkCode, //receivingBankCode,
                    recvBranchCode, //receivingBranchCode,
                    edrOutExcel.ReceiverAcc, //receiver_acc,
                    edrOutExcel.ReceiverName,
                    false /* Reversal Command */
                    );

                if (!fundTransferResponseIb.Success)
                {
                    errorMessage = fundTransferResponseIb.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows only the success message; on failure the message set in
        /// InsertFromOrValidateExcelFile stays on screen.
        /// </summary>
        protected void btnValidateXlsFile_Click(object sender, EventArgs e)
        {
            if (InsertFromOrValidateExcelFile(true))
            {
                showBatchMessage(true, "Validation Success.");

            } 
        }

        /// <summary>
        /// Drops the parsed batch from Session and the page only; nothing has been created in the
        /// database at this point.
        /// </summary>
        protected void BtnCancelItems_Click(object sender, EventArgs e)
        {
            Session["SessionExcelTrList"] = null;
            Session["SessionExcelFileName"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(true, "Batch Deletion Seccessful.");
        }
    }
}
