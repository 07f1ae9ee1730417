/*
 * Loads a payment batch from an uploaded .xls sheet and posts it: one sender paying many
 * receivers. An upload can be field-checked only (btnValidateXlsFile_Click). It can also be parsed
 * (btParseXlsFile_Click): each item is tried against the core banking system, the list is kept in
 * session, and the sender details go into page labels. ButtonYes_Click then turns the session
 * items into outward records and moves each amount to the head-office parking account through
 * T24.FundTransfer. On any failure it deletes the records and reverses the transfers already made.
 * The file name is logged only after a successful insert, and later uploads of that name are
 * refused against this log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Core.Log;
using System.IO;
using Excel;
using System.Drawing;
using Core.DAL.Entities.T24Entities;
using RtgsWeb.Utilities;
using Core.DAL.Entities;


namespace RtgsWeb.Outward
{
    /// <summary>
    /// Code-behind for the batch page. ButtonYes_Click depends on a successful parse in an earlier
    /// postback, since it reads the items from session and the sender from the labels that parse
    /// filled.
    /// </summary>
    public class OneToMany170 : SecuredPage
    {

        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly BranchRepo branchRepository;
        private readonly AccountRepository accRepo;
        private readonly LogRepository logRepo;
        private readonly BatchRepository batchRepo;

        /// <summary>
        /// Controls of the page markup. ButtonYes_Click reads the sender account, name and email
        /// back from these labels, and the currency and priority from the dropdowns as they stand
        /// at that postback.
        /// </summary>
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;
        protected global::System.Web.UI.WebControls.Button btParseXlsFile;
        protected global::System.Web.UI.WebControls.Button btValidateXlsFile;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.DropDownList ddlPriority;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.Label lbSenderName;
        protected global::System.Web.UI.WebControls.Label lbSenderAcc;
        protected global::System.Web.UI.WebControls.Label lbSenderNameCBS;
        protected global::System.Web.UI.WebControls.Label lbSenderBalance;
        protected global::System.Web.UI.WebControls.Label lbSenderMobNum;
        protected global::System.Web.UI.WebControls.Label lbSenderEmail;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Image Image3;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button BtInsertItems;
        protected global::System.Web.UI.WebControls.Button BtnCancelItems;

        /// <summary>
        /// Only pathExcel is assigned here, from Settings.TempFolder at each upload; being static,
        /// it holds one value for the whole application domain.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string pathExcel = "";

        /// <summary>
        /// All four repositories share outRepo's DB object, so their reads and writes go through
        /// one data context per page instance.
        /// </summary>
        protected OneToMany170()
        {
            branchRepository = new BranchRepo() { DB = outRepo.DB };
            accRepo = new AccountRepository() { DB = outRepo.DB };
            logRepo = new LogRepository() { DB = outRepo.DB };
            batchRepo = new BatchRepository() { DB = outRepo.DB };
        }


        #region Http Handlers

        /// <summary>
        /// Running credit total for the grid footer. gridviewItems_RowDataBound adds each bound
        /// row's amount and writes the sum into the footer; being an instance field it starts at
        /// zero on each request, and it is also reset before each bind.
        /// </summary>
        decimal totalCr = 0;

        /// <summary>
        /// Setup runs only on the first request. On postbacks the dropdowns, labels and date keep
        /// their values so the button handlers can read them. The currency list is built from
        /// Currency enum names, and the sheet's currency text must match one of them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                totalCr = 0;
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                showBatchMessage(false, "");
                PageStart();
                // Defaults the settlement date to today as dd/MM/yyyy; ValidateBatch parses this
                // text back before posting.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Drops any batch held in session, empties the sender labels, disables both action buttons
        /// and binds an empty grid.
        /// </summary>
        private void PageStart()
        {
            Session["SessionExcelTrList"] = null;
            Session["SessionExcelFileName"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
           
        }

        /// <summary>
        /// Every error and success message on the page goes through this panel. Passing false with
        /// an empty string hides it and clears old text, which the handlers do before new work.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
           
        }

        #endregion

        #region Events

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Leaves Insert and Cancel disabled, so a batch must be parsed again before it can be
        /// inserted.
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
        /// Only the settlement date is checked. A result equal to DateTime.MinValue counts as
        /// failure, which shows an error and stops ButtonYes_Click before any record is made.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime settlementDate = new DateTime();
            settlementDate = settlementDate.getDateFromString(tbsettDate.Text);

            if (settlementDate == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Insert stays disabled whenever parsing returns false, including when the grid shows rows
        /// that failed the CBS check. Cancel depends only on whether the grid has rows, so such a
        /// batch can still be discarded.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            var isInserted = InsertFromOrValidateExcelFile();
            if (!isInserted)
            {
                //Failed
                BtInsertItems.Enabled = false;
            }
            else
            {
                //Success
                BtInsertItems.Enabled = true;
            }

            if (gridviewItems.Rows.Count > 0)
            {
                BtnCancelItems.Enabled = true;
            }
            else
            {
                BtnCancelItems.Enabled = false;
            }
           
        }

        /// <summary>
        /// With isValidate true, the sheet is read and each item field-checked, but no label,
        /// dropdown, session entry, grid or CBS call is touched. With false, the sender header is
        /// shown, each item is also tried against CBS, and the list is stored in session for
        /// ButtonYes_Click. Any thrown error ends in the catch below, which reports the row and
        /// column reached.
        /// </summary>
        private bool InsertFromOrValidateExcelFile(bool isValidate = false)
        {
            showBatchMessage(false, "");
            var excelMsg = "";
            // rowIndex and colIndex track the cell being read so the catch can report it; both
            // stay 0 for errors in the sender row.
            int rowIndex = 0, colIndex = 0;
            pathExcel = Settings.TempFolder;
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    List<EdrOutExcel> items = new List<EdrOutExcel>();
                    // The upload is written to the temp folder under its own name before the
                    // extension and duplicate checks, and the reader opens it from there.
                    FileUploadExcel.SaveAs(Path.Combine(pathExcel, FileUploadExcel.FileName));

                    excelMsg += "File name: " + Server.HtmlEncode(FileUploadExcel.PostedFile.FileName) + ". ";

                    // Only the binary .xls format is read. The check ignores case, so FILE.XLS
                    // passes but .xlsx does not.
                    if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                       // A name already logged for EXCEL_170 by ButtonYes_Click counts as a
                       // duplicate, whatever the file's contents.
                       var ifExistsFile = batchRepo.GetFileLogItem(FileUploadExcel.FileName, (int)FileType.EXCEL_170);
                        if (ifExistsFile != null)
                        {
                            showBatchMessage(true, "Duplicate file found!");
                            return false;
                        }

                        string orgFileName = Path.Combine(pathExcel, FileUploadExcel.FileName);

                        using (var stream = new FileStream(orgFileName, FileMode.Open, FileAccess.Read))
                        {
                            //1. Reading from a binary Excel file ('97-2003 format; *.xls)
                            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);

                            //2. DataSet - The result of each spreadsheet will be created in the result.Tables
                            DataSet result = excelReader.AsDataSet();

                            // Only the first worksheet is read.
                            DataTable dt = result.Tables[0];

                            // The sheet's second row (index 1) holds the sender, and items start
                            // at the fourth row (index 3); rows at index 0 and 2 are not read.
                            int startIndex = 3;


                            var row = dt.Rows[1];

                            // Sender columns A to E hold name, account, currency, priority and
                            // email.
                            var TempSenderName = row[0].ToString();
                            var TempSenderAccNo = row[1].ToString();
                            var TempCurrency = row[2].ToString();
                            var TempPriority = row[3].ToString();
                            var TempSenderEmail = row[4].ToString();

                            if (String.IsNullOrWhiteSpace(TempSenderName)) throw new Exception("Invalid Sender Name"); ;
                            if (String.IsNullOrWhiteSpace(TempSenderAccNo)) throw new Exception("Invalid Sender Account Number"); ;
                            if (String.IsNullOrWhiteSpace(TempCurrency)) throw new Exception("Invalid Currency"); ;
                            // The currency must equal the text of a dropdown item, that is a
                            // Currency enum name.
                            if (ddlCurrency.Items.FindByText(TempCurrency) == null) throw new Exception("Invalid Currency"); ;
                            if (String.IsNullOrWhiteSpace(TempPriority)) throw new Exception("Invalid Priority"); ;
                            // Priority is zero-padded to four characters before lookup, so a cell
                            // of 10 matches the value 0010, as does a cell of 0010.
                            if (ddlPriority.Items.FindByValue(TempPriority.PadLeft(4, '0')) == null) throw new Exception("Invalid Priority");
                            // An empty email is allowed; only a non-empty one must be valid.
                            if (!string.IsNullOrEmpty(TempSenderEmail) && !TempSenderEmail.IsValidEmail()) throw new Exception("Invalid Sender Email");


                            if (!isValidate)
                            {
                                // Sender name, account and email go through subStringOurs with 70,
                                // 34 and 100. ButtonYes_Click later reads the sender from these
                                // labels, not from the sheet.
                                lbSenderName.Text = TempSenderName.Trim().subStringOurs(70);
                                lbSenderAcc.Text = TempSenderAccNo.Trim().subStringOurs(34);
                                lbSenderEmail.Text = TempSenderEmail.Trim().subStringOurs(100);

                                try
                                {
                                    // Setting SelectedValue throws when no item has that value,
                                    // hence the catch. The item loop copies
                                    // ddlCurrency.SelectedValue into each item, so in validate
                                    // mode items take whatever currency is already selected.
                                    ddlCurrency.SelectedValue = TempCurrency;
                                    ddlPriority.SelectedValue = TempPriority.PadLeft(4, '0');
                                }
                                catch { throw new Exception("Invalid Currency or Priority"); }

                                // The core-system lookup fills only the displayed name, balance
                                // and mobile. A null or failed result shows N/A and does not stop
                                // the parse, and the account's email is used only when the sheet
                                // gave none.
                                var get_account = T24.GetAccount(lbSenderAcc.Text);
                                if (get_account != null && get_account.Success)
                                {
                                    lbSenderNameCBS.Text = get_account.Name;
                                    lbSenderBalance.Text = get_account.Balance;
                                    lbSenderMobNum.Text = get_account.MobileNo;
                                    if (string.IsNullOrEmpty(lbSenderEmail.Text))
                                    {
                                        lbSenderEmail.Text = get_account.Email;
                                    }
                                }
                                else
                                {
                                    lbSenderNameCBS.Text = lbSenderBalance.Text = lbSenderMobNum.Text = "N/A";
                                    lbSenderEmail.Text = string.IsNullOrEmpty(lbSenderEmail.Text) ? "N/A" : lbSenderEmail.Text;
                                }
                            }


                            // Items are read until the last row or the first row whose column A is
                            // blank, whichever comes first; rows after a blank one are ignored.
                            for (int i = startIndex; i < dt.Rows.Count; i++)
                            {
                                // rowIndex is the 1-based sheet row: dt index 3 reports as Row 4,
                                // so a bad routing number in the first item reads Row: 4 Col: 1.
                                rowIndex = (i + 1);
                                var dataRow = dt.Rows[i];

                                if (string.IsNullOrWhiteSpace(dataRow[0].ToString()))
                                    break;

                                EdrOutExcel item = new EdrOutExcel();
                                colIndex = 1;
                                // Column A is the receiving routing number, left-padded with zeros
                                // to nine characters, so 12345678 becomes 012345678 before the
                                // check digit is verified.
                                item.ReceivingBankRt = dataRow[0].ToString().PadLeft(9, '0');
                                if(!DALUtilities.VerifyCheckDigit(item.ReceivingBankRt))
                                    throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>",Server.HtmlEncode(item.ReceivingBankRt)));

                                //Get Additional Details
                                OtherBranch recvBranch = batchRepo.GetRecvBranchName(item.ReceivingBankRt);
                                // The receiving branch must exist; its branch and bank names are
                                // copied to the item for the grid.
                                if(recvBranch == null)
                                    throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", item.ReceivingBankRt));
                                
                                item.ReceiverBranchName = recvBranch.BranchName;
                                item.ReceiverBankName = recvBranch.Bank.BankName;

                                colIndex++;
                                var amtString = dataRow[1].ToString();
                                decimal amt;
                                // A non-numeric amount becomes 0 here, and ValidateExcelItem then
                                // rejects it as Invalid Amount. Numeric amounts are rounded to two
                                // places with Math.Round's default to-even rule, so 10.005 becomes
                                // 10.00 and 10.015 becomes 10.02.
                                var isNumeric = decimal.TryParse(amtString, out amt);
                                item.Amount = isNumeric ? Math.Round(amt, 2) : 0;
                                item.Currency = ddlCurrency.SelectedValue;

                                colIndex++;
                                item.ReceiverAcc = dataRow[2].ToString();

                                colIndex++;
                                item.ReceiverName = dataRow[3].ToString();

                                colIndex++;
                                item.Purpose = dataRow[4].ToString();
                                
                                colIndex++;
                                item.ReceiverEmail = dataRow[5].ToString();

                                // Each parsed item starts with this status. The EdrOut records
                                // built in ButtonYes_Click do not take it; they use
                                // EFTStatus.Created.
                                item.Status = (int)EFTStatus.SprintPaymentExcelFormatAccepted;

                                items.Add(item);
                            }
                        }

                        if (!isValidate)
                        {
                            //If both validation and excel reading is complemented
                            string validationMessage = "";

                            // totalAmount is a running sum, and that sum, not the item's own
                            // amount, is passed to ManageCBSTransaction. For amounts 100 and 250
                            // the checks are made with 100.00 and then 350.00.
                            decimal totalAmount = 0;
                            for (int i = 0; i < items.Count(); i++)
                            {
                                // The first item failing the field checks aborts the whole parse.
                                // The index in the message is zero-based, and the row in the catch
                                // message is the last row the read loop reached, not this item's
                                // row.
                                if (!ValidateExcelItem(items[i], out validationMessage))
                                {
                                    throw new Exception("Item: " + i + ", Reason: " + validationMessage);
                                }

                                string cbsErrorMessage = "";
                                totalAmount += items[i].Amount;
                                // A CBS failure does not stop the loop. The item is kept with
                                // IsValidForCBS false and the error text, so every row is shown
                                // and failures are coloured in gridviewItems_RowDataBound.
                                items[i].IsValidForCBS = ManageCBSTransaction(items[i], totalAmount, out cbsErrorMessage);
                                items[i].ErrorMessage = cbsErrorMessage;
                            }
                            // The item limit is checked only after all CBS checks have run; over
                            // the limit, nothing is stored in session or bound.
                            var maxLoad = Convert.ToInt32(Settings.MaxOutExcel);
                            if (items.Count <= maxLoad)
                            {
                                totalCr = 0;
                                // Session holds the list and file name until ButtonYes_Click or
                                // Cancel; a later parse overwrites them.
                                Session["SessionExcelTrList"] = items;
                                Session["SessionExcelFileName"] = FileUploadExcel.FileName;
                                gridviewItems.DataBindShortcut(items);
                            }
                            else
                            {
                                showBatchMessage(true, string.Format("Maximum {0} items allowed.", maxLoad));
                                return false;
                            }

                            // With any CBS failure the batch is still shown and stored, but
                            // returning false keeps Insert disabled.
                            if (items.Any(x => !x.IsValidForCBS))
                            {
                                return false;
                            }
                        }
                        else
                        {

                            string validationMessage = "";

                            // Validate mode runs only the field checks, never CBS, and stores
                            // nothing.
                            for (int i = 0; i < items.Count(); i++)
                            {
                                if (!ValidateExcelItem(items[i], out validationMessage))
                                {
                                    throw new Exception("Item: " + i + ", Reason: " + validationMessage);
                                }

                            }

                        }

                    }
                    else
                    {
                        // Any other extension is rejected, though the file was already saved to
                        // the temp folder.
                        showBatchMessage(true, "File type mismatch.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // The message keeps the file name, the error and the sheet position last
                    // reached. In insert mode the grid and session are emptied so no part of a
                    // failed batch can be inserted; validate mode leaves an earlier parse as it
                    // was.
                    excelMsg += " Error: " + ex.Message;
                    showBatchMessage(true, excelMsg + " at Row: " + rowIndex + " Col: " + colIndex);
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
        /// Checks run in order and the first failure wins: amount above zero, non-blank receiver
        /// account and name, and a valid receiver email if one is given. Each failure is thrown and
        /// caught here only to turn it into the out message through FullMessage; success gives ok.
        /// </summary>
        private bool ValidateExcelItem(EdrOutExcel item, out string message)
        {
            try
            {
                if (item.Amount <= 0)
                    throw new Exception("Invalid Amount");

                if (String.IsNullOrWhiteSpace(item.ReceiverAcc))
                    throw new Exception("Invalid Receiver Account");

                if (String.IsNullOrWhiteSpace(item.ReceiverName))
                    throw new Exception("Invalid Receiver Name");

                if (!string.IsNullOrEmpty(item.ReceiverEmail) && !item.ReceiverEmail.IsValidEmail())
                    throw new Exception("Invalid Receiver Email");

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
        /// Posts the session batch in three steps: create the outward records, move each amount to
        /// the head-office parking account, then store the core transaction ids. A failure in the
        /// second or third step deletes every created record and tries to reverse the transfers
        /// already done, adding any failed reversal to the message.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            if (!ValidateBatch()) return;
            //Getting Date

            var settlementDate = new DateTime().getDateFromString(tbsettDate.Text);

            showBatchMessage(false, "");

            // Items come from the last successful parse in this session; a missing or empty list
            // stops here.
            List<EdrOutExcel> items = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (items == null || items.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }
            List<EdrOut> allItem = new List<EdrOut>();

            foreach (var item in items)
            {
                // CategoryPurpose is the enum's integer in decimal, padded to three digits, so a
                // value of 5 would give 005. ServiceLevel takes the four-character priority value,
                // and every record gets AdviceNo 1 and the user as maker.
                allItem.Add(new EdrOut
                {
                    AdviceNo = 1,
                   
                    Amount = item.Amount,
                    OwnBranch = BranchId,
                    OtherBranch = item.ReceivingBankRt,
                   
                    ReceiverAccount = item.ReceiverAcc,
                    ReceiverName = item.ReceiverName,

                    SenderAccount = lbSenderAcc.Text,
                    SenderName = lbSenderName.Text,

                    Purpose = item.Purpose,
                  
                    Currency = ddlCurrency.SelectedValue,
                    ItemType = (int)MsgType.TYPE_202, // 0
                    Status = (int)EFTStatus.Created,
                  
                    CategoryPurpose = ((int)TransactionCodeRtgs.CUSTOMER_CURR_TRANSFER_INSIDE_NEPAL).ToString("D").PadLeft(3, '0'),
                    ServiceLevel = ddlPriority.SelectedValue,
                    LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                    CreationDate = DateTime.Now,
                    SettlementDate = settlementDate,
                    MakerName = UserName,

                    SenderEmail = lbSenderEmail.Text,
                    ReceiverEmail = item.ReceiverEmail
                });
            }

            #region Act to Head Office Parking-1

            // The own bank's routing prefix is the first three characters of its routing number in
            // the application-wide bank_details dictionary. CreateEdrOutward170 receives it with
            // the records and returns the created records used below.
            var ownBankRt = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);
            var createdEdrs = outRepo.CreateEdrOutward170(allItem, ownBankRt);
            // Nothing has been sent to the core system yet, so a creation failure only shows the
            // message.
            if (outRepo.IsError)
            {
                showBatchMessage(true, "Item Insertion Failed: " + outRepo.Message);
                return;
            }

            #region CBS Transacation

            bool errorExist = false;
            string cbsMessage = "";
            // Maps each record's TransactionId to the id the core system returned. It holds
            // exactly the transfers made so far: the ones to reverse on failure or to store on
            // success.
            var transactionIdCBSDict = new Dictionary<string, string>();

            var ownBranch = branchRepository.GetBranchById(BranchId);

            foreach (var item in createdEdrs)
            {
                try
                {


                    // The parking account depends on currency and the own branch's CBS id. Without
                    // it, all created records are deleted and the loop stops.
                    var hoParkingAcc = Settings.GetHoParkingAcc(ddlCurrency.SelectedValue, ownBranch.BranchIdCbs);
                    if (hoParkingAcc == null)
                    {
                        outRepo.DeleteEdrOutList(createdEdrs);
                        cbsMessage += $"No Gl Account found for CBS:: for ItemId {item.EdrOutId}. ";
                        errorExist = true;
                        break;
                    }

                    var ifComChargeApplicable = accRepo.IsChargeApplicable(lbSenderAcc.Text);

                    var banks = (Dictionary<string, BankDetail>)Application["bank_details"];
                    // The credit party short name is looked up by the first three characters of
                    // the receiving routing number, so 012345678 uses key 012.
                    string creditParty = banks[item.OtherBranch.Substring(0, 3)].ShortName;

                    string beneficiaryBranch = branchRepository.GetRecvBranchName(item.OtherBranch);
                    // Unlike the check in ManageCBSTransaction, this call passes 1, the record's
                    // own amount and its TransactionId as document number. The customer reference
                    // is a 14-digit timestamp followed by four random digits, since digits in a
                    // custom date format are copied literally. The purpose falls back to RTGS when
                    // blank.
                    var cbsResult = T24.FundTransfer(
                        Settings.T_FtVersionAuth,
                        "1",
                        lbSenderAcc.Text, // fromaccount
                        hoParkingAcc, // toaccount
                        DateTime.Now.ToString("yyyyMMddHHmmss" + new Random().Next(1000, 9999)), // customerref
                        ownBranch.BranchIdCbs, // companyCode
                        ddlCurrency.SelectedValue, // currency
                        item.Amount.ToString("0.00"), // amount
                        String.IsNullOrWhiteSpace(item.Purpose) ? "RTGS" : item.Purpose.subStringOurs(16), // prupose
                        null, // appdate
                        true, // isValid
                        ifComChargeApplicable,
                        item.TransactionId, // extDocNumber
                        creditParty, // creditParty
                        beneficiaryBranch, // creditBranchInfo
                        item.ReceiverAccount, // creditpartyaccount
                        item.ReceiverName // creditpartyname
                        , false
                    );
                    // The first failed transfer deletes all created records and ends the loop;
                    // transfers already made stay in the dictionary for reversal below.
                    if (!cbsResult.Success)
                    {
                        outRepo.DeleteEdrOutList(createdEdrs);
                        cbsMessage += $"Acc to Ho Parking-1 Failed for ItemId {item.EdrOutId}:: {cbsResult.ErrorMessage}. ";
                        errorExist = true;
                        break;
                    }

                    transactionIdCBSDict.Add(item.TransactionId, cbsResult.T24TxId);
                    
                }
                catch (Exception ex)
                {
                    // Any exception, such as a KeyNotFoundException from bank_details, is handled
                    // like a failed transfer.
                    outRepo.DeleteEdrOutList(createdEdrs);
                    cbsMessage += "CBS Failed::: " + ex.Message + ". ";
                    errorExist = true;
                    break;
                }
            }

            if (errorExist == true)
            {
                // Each transfer made before the failure is deleted back with DelRevAuth in mode D.
                // A failed reversal is added to the message, and the rest still run.
                if (transactionIdCBSDict.Keys.Count > 0)
                {
                    foreach (var transId in transactionIdCBSDict)
                    {
                        var delResult = T24.DelRevAuth("D", transId.Key, ownBranch.BranchIdCbs, transId.Value);
                        if (!delResult.Success)
                            cbsMessage += "Failed to Delete back T24 Tx for txId " + transId.Key + ":: " + delResult.ErrorMessage + ". ";
                    }
                }

                showBatchMessage(true, cbsMessage);
                return;
            }
            else
            {
                if (transactionIdCBSDict.Keys.Count > 0)
                {
                    // Stores each core transaction id against its record, matched by
                    // TransactionId.
                    outRepo.UpdateEdrOutCbsTxIdParkingForMultipleItems(transactionIdCBSDict, true);
                    if (outRepo.IsError)
                    {
                        // As when a transfer fails: the items go, and their transfers are deleted back in T24.
                        cbsMessage = "Update T24TxId Failed: " + outRepo.Message + ". ";
                        outRepo.DeleteEdrOutList(createdEdrs);
                        foreach (var transId in transactionIdCBSDict)
                            if (!T24.DelRevAuth("D", transId.Key, ownBranch.BranchIdCbs, transId.Value).Success)
                                cbsMessage += "Failed to Delete back T24 Tx for txId " + transId.Key + ". ";
                        showBatchMessage(true, cbsMessage);
                        return;
                    }
                    // Maker data is added only when at least one transfer was recorded, for all
                    // created record ids and the current user.
                    outRepo.AddMultipleEdrOutExtraDataForMaker(
                        createdEdrs.Select(x => x.EdrOutId).ToList(),
                        UserId
                    );
                }
            }
            #endregion



            #endregion

            #region  Logging
            // One log entry per record. A failing log call is ignored, so it cannot stop a batch
            // that is already posted.
            foreach (var item in allItem)
            {
                try
                {
                    logRepo.AddLog(
                            $"New: ID:{item.EdrOutId}, Amount:{item.Amount} {item.Currency}",
                            ActionType.Created,
                            UserName
                    );
                }
                catch
                {
                }

            }


            // Logging the file name here makes a later upload with the same name fail the
            // duplicate check.
            var ExcelFileName = (string)Session["SessionExcelFileName"];
            if (!string.IsNullOrEmpty(ExcelFileName))
                batchRepo.InsertFileLog(ExcelFileName, (int)FileType.EXCEL_170);
            #endregion

            // Clears the list object as well as the session keys, then resets labels, buttons and
            // grid for the next batch.
            items.Clear();
            Session["SessionExcelTrList"] = null;
            Session["SessionExcelFileName"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(items);
            showBatchMessage(true, "Items Inserted Seccessfully.");

        }

        /// <summary>
        /// Adds each data row's amount to totalCr and paints rows that failed the CBS check red.
        /// The footer is bound after the data rows, so it shows their sum in N format, such as
        /// 350.00 for amounts 100 and 250.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel data = e.Row.DataItem as EdrOutExcel;
                totalCr += data.Amount;
                if (!data.IsValidForCBS)
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[1].Text = totalCr.ToString("N");
                e.Row.Cells[0].Text = "Total";
            }
        }

        /// <summary>
        /// Tries a transfer from the sender to the parking account for one parsed item and reports
        /// only success and the error text; no transaction id is kept. It passes 0 where the
        /// posting call passes 1, temp as document number, and the caller's running total as
        /// amount. A missing parking account, a missing bank key or any exception returns false
        /// with a message.
        /// </summary>
        private bool ManageCBSTransaction(EdrOutExcel edrOutExcel, decimal amount, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                var ownBranch = branchRepository.GetBranchById(BranchId);

                string hoParkingAcc = Settings.GetHoParkingAcc(ddlCurrency.SelectedValue, ownBranch.BranchIdCbs);
                if (hoParkingAcc == null)
                {
                    errorMessage = "Gl Account not found for " + ddlCurrency.SelectedValue;
                    return false;
                }

                var ifComChargeApplicable = accRepo.IsChargeApplicable(lbSenderAcc.Text);

                var banks = Application["bank_details"] as Dictionary<string, BankDetail>;
                // dfi is the receiving bank's short name, keyed by the routing number's first
                // three characters.
                var dfi = banks[edrOutExcel.ReceivingBankRt.Substring(0, 3)].ShortName;
                string beneficiaryBranch = branchRepository.GetRecvBranchName(edrOutExcel.ReceivingBankRt);
                var cbsResult = T24.FundTransfer(
                            Settings.T_FtVersionAuth,
                            "0",
                            lbSenderAcc.Text, // fromaccount
                            hoParkingAcc, // toaccount
                            DateTime.Now.ToString("yyyyMMddHHmmss" + new Random().Next(1000, 9999)), // customerref
                            ownBranch.BranchIdCbs, // companyCode
                            ddlCurrency.SelectedValue, // currency
                            amount.ToString("0.00"), // amount
                            String.IsNullOrWhiteSpace(edrOutExcel.Purpose) ? "RTGS" : edrOutExcel.Purpose.subStringOurs(16), // prupose
                            null, // appdate
                            true, // isValid
                    ifComChargeApplicable,
                            "temp", // extDocNumber
                            dfi, // creditParty
                            beneficiaryBranch, // creditBranchInfo
                            edrOutExcel.ReceiverAcc, // creditpartyaccount
                            edrOutExcel.ReceiverName // creditpartyname
                            , false
            );
                if (!cbsResult.Success)
                {
                    errorMessage = cbsResult.ErrorMessage;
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
        #endregion

        /// <summary>
        /// Failure messages are already shown by InsertFromOrValidateExcelFile, so only success
        /// needs one here.
        /// </summary>
        protected void btnValidateXlsFile_Click(object sender, EventArgs e)
        {
            var isValidated = InsertFromOrValidateExcelFile(true);
            if (isValidated)
                showBatchMessage(true, "Validation Success.");
        }

        /// <summary>
        /// Discards the parsed batch without touching the file log, so the same file can be
        /// uploaded again.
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
