/*
 * Lets a user upload a legacy .xls sheet of credit items that all share one sender, then turns it
 * into outward transfer records. The parse click reads the sheet, checks each item and its
 * receiving branch, and keeps the resulting list in session under "SessionExcelTrList" while a
 * grid shows it. The grid shows a footer total built up row by row as it binds. The confirm click
 * needs that session list from an earlier successful parse. It builds one outward entry per item,
 * using the sender and batch fields on the page, saves them through the repository and logs each
 * one. All three repositories share one database context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Core.DAL.Repo;
using Core.Entities;
using Core.DAL.EFTModel;
using Core.DAL.Entities;
using Core.Utilities;
using RtgsWeb.Utilities;
using Excel;

namespace RtgsWeb.Outward
{
    public partial class OneToMany : SecuredPage
    {
        /// <summary>
        /// The repository that owns the database context; the constructor hands its DB to the log
        /// and batch repositories so all three work on the same context.
        /// </summary>
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        private readonly LogRepository logRepo;
        private readonly BatchRepository batchRepo;
        /// <summary>
        /// Running credit total, summed by gridviewItems_RowDataBound during each grid bind; it
        /// must be zero before binding or the footer would add onto an older sum.
        /// </summary>
        private decimal totalCr;
        /// <summary>
        /// These static fields are shared by every page instance; of them only pathExcel is
        /// assigned, to Settings.TempFolder on every parse.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string pathExcel = "";

        protected OneToMany()
        {
            logRepo = new LogRepository()
            {
                DB = outRepo.DB
            };
            batchRepo = new BatchRepository()
            {
                DB = outRepo.DB
            };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on the first request only; postbacks keep the control state that this setup
            // would otherwise overwrite.
            if (!IsPostBack)
            {
                totalCr = 0;
                ddlCurrency.DataBindWithEnumWithNameOnly<Currency>();
                showBatchMessage(false, "");
                PageStart();
                // Defaults the settlement date to today in dd/MM/yyyy, the form read back by
                // ValidateBatch and ButtonYes_Click.
                tbsettDate.Text = String.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        private void PageStart()
        {
            // Dropping the session list means a fresh visit cannot submit items parsed during an
            // earlier one.
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
        }

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
        }

        protected void ClearBatchData()
        {
            tbSenderName.Text = "";
            tbSenderAcc.Text = "";
        }

        private bool ValidateBatch()
        {
            DateTime settlementDate = default(DateTime);
            settlementDate = CommonExtensions.getDateFromString(
                settlementDate, tbsettDate.Text);
            // A result of DateTime.MinValue is treated as an unparseable date.
            if (settlementDate == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expected layout: the second row (index 1) holds sender name, account, currency and
        /// priority in columns 0 to 3. Items start at index 3 and run until the first row whose
        /// first cell is blank. Any exception rejects the whole file. The catch shows the message
        /// with the last row and column reached, then empties the grid and the session list.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            var ret = "";
            int rowNo = 0, columnNo = 0;
            totalCr = 0;
            pathExcel = Settings.TempFolder;
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    List<EdrOutExcel> edrOutList = new List<EdrOutExcel>();
                    // The upload is saved under its own name in the temp folder and reopened by
                    // path. A file not ending in .xls is saved but not parsed, and the session
                    // receives an empty list.
                    FileUploadExcel.SaveAs(Path.Combine(pathExcel, FileUploadExcel.FileName));
                    ret += "File name: " + Server.HtmlEncode(FileUploadExcel.PostedFile.FileName) +
                        ". ";
                    if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                        string fileNameXls = Path.Combine(pathExcel,
                                    FileUploadExcel.FileName);
                        DataTable dataTable;
                        using (FileStream stream = new FileStream(fileNameXls, FileMode.Open,
                                FileAccess.Read))
                        {
                            IExcelDataReader excelReader = ExcelReaderFactory
                                    .CreateBinaryReader(stream);
                            // Only the first worksheet is read.
                            dataTable = excelReader.AsDataSet().Tables[0];
                        }

                        int mainData = 3;
                        var row = dataTable.Rows[1];
                        var senderName = row[0].ToString();
                        var senderAcc = row[1].ToString();
                        var currency = row[2].ToString();
                        var priority = row[3].ToString();

                        if (string.IsNullOrWhiteSpace(senderName) ||
                            string.IsNullOrWhiteSpace(senderAcc) ||
                            string.IsNullOrWhiteSpace(currency) ||
                            string.IsNullOrWhiteSpace(priority))
                        {
                            throw new Exception("Invalid Sender Information");
                        }
                        tbSenderName.Text = senderName.subStringOurs(70);
                        tbSenderAcc.Text = senderAcc.subStringOurs(34);
                        try
                        {
                            // Assigning a SelectedValue that is not in the list throws, which
                            // becomes the currency/priority error. Priority is padded to four
                            // digits, so "1" becomes "0001".
                            ddlCurrency.SelectedValue = currency;
                            ddlPriority.SelectedValue = priority.PadLeft(4, '0');
                        }
                        catch
                        {
                            throw new Exception("Invalid Currency or Priority");
                        }

                        for (int i = mainData; i < dataTable.Rows.Count; i++)
                        {
                            // rowNo is the 1-based sheet row (index 3 is row 4). columnNo marks
                            // the last column read and is used only in the error message.
                            rowNo = i + 1;
                            row = dataTable.Rows[i];
                            if (string.IsNullOrWhiteSpace(row[0].ToString()))
                            {
                                break;
                            }

                            var edrOutItem = new EdrOutExcel();
                            columnNo = 1;
                            // Leading zeros restore a 9-digit routing number before the
                            // check-digit test, so "1234567" becomes "001234567".
                            edrOutItem.ReceivingBankRt = row[0].ToString().PadLeft(9, '0');
                            if (!DALUtilities.VerifyCheckDigit(edrOutItem.ReceivingBankRt))
                            {
                                throw new Exception(string.Format(
                                    "Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>",
                                    Server.HtmlEncode(edrOutItem.ReceivingBankRt)));
                            }
                            var branch = batchRepo.GetRecvBranchName(edrOutItem.ReceivingBankRt);
                            // A null branch means the routing number is not known to the batch
                            // repository.
                            if (branch is null)
                            {
                                throw new Exception(string.Format(
                                    "Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>",
                                    edrOutItem.ReceivingBankRt));
                            }
                            edrOutItem.ReceiverBranchName = branch.BranchName;
                            edrOutItem.ReceiverBankName = branch.Bank.BankName;
                            columnNo++;
                            var amount = row[1].ToString();
                            // An unparseable amount becomes 0 instead of throwing and is later
                            // rejected by ValidateExcelItem. Rounding to two places uses the
                            // default to-even rule, so 10.005 becomes 10.00.
                            var succAmt = decimal.TryParse(amount, out decimal amt);
                            edrOutItem.Amount = succAmt ? Math.Round(amt, 2) : 0;
                            // Every item takes the currency already selected from the header row.
                            edrOutItem.Currency = ddlCurrency.SelectedValue;
                            columnNo++;
                            edrOutItem.ReceiverAcc = row[2].ToString();
                            columnNo++;
                            edrOutItem.ReceiverName = row[3].ToString();
                            columnNo++;
                            edrOutItem.Purpose = row[4].ToString();

                            edrOutItem.Status = (int)EftStatus.WaitingForModify;
                            edrOutList.Add(edrOutItem);
                        }

                        var message = "";
                        // Validation runs only after all rows are read. i is the zero-based list
                        // position, not the sheet row, and rowNo in any error still holds the last
                        // row read.
                        for (int i = 0; i < edrOutList.Count(); i++)
                        {
                            var valid = ValidateExcelItem(edrOutList[i], out message);
                            if (!valid)
                            {
                                throw new Exception("Item: " + i + ", Reason: " + message);
                            }
                        }
                        // Reset so the upcoming bind sums this list from zero.
                        totalCr = 0;
                        gridviewItems.DataBindShortcut(edrOutList);
                    }
                    Session["SessionExcelTrList"] = edrOutList;
                }
                catch (Exception ex)
                {
                    ret += " Error: " + ex.Message;
                    showBatchMessage(true, ret + " at Row: " + rowNo + " Col: " + columnNo);
                    gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                    Session["SessionExcelTrList"] = null;
                }
            }
        }

        /// <summary>
        /// Checks in order: a positive amount, then a non-blank receiver account, then a non-blank
        /// name. The first failure is thrown and caught here, so the caller gets false and that
        /// message.
        /// </summary>
        private bool ValidateExcelItem(EdrOutExcel item, out string message)
        {
            try
            {
                if (item.Amount <= 0)
                {
                    throw new Exception("Invalid Amount");
                }
                if (string.IsNullOrWhiteSpace(item.ReceiverAcc))
                {
                    throw new Exception("Invalid Receiver Account");
                }
                if (string.IsNullOrWhiteSpace(item.ReceiverName))
                {
                    throw new Exception("Invalid Receiver Name");
                }
                message = "ok";
                return true;
            }
            catch (Exception e)
            {
                message = e.FullMessage();
                return false;
            }
        }

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // The date is parsed again after ValidateBatch has confirmed it parses.
            if (!ValidateBatch()) return;
            DateTime settlementDate = default(DateTime);
            settlementDate = CommonExtensions.getDateFromString(
                settlementDate, tbsettDate.Text);
            showBatchMessage(false, "");
            List<EdrOutExcel> edrOutExclist = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            // An empty or absent list means no successful parse has happened since the last reset
            // or insert.
            if (edrOutExclist is null || edrOutExclist.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }

            List<EdrOut> edrOutlist = new List<EdrOut>();
            foreach (var currEdrOutItem in edrOutExclist)
            {
                EdrOut edrOutItem = new EdrOut();
                // Sender fields come from the page text boxes, which the parse filled and the user
                // may have edited. Item type, status, instrument and advice number are the same
                // for every entry.
                edrOutItem.AdviceNo = 1;
                edrOutItem.Amount = currEdrOutItem.Amount;
                edrOutItem.OwnBranch = BranchId;
                edrOutItem.OtherBranch = currEdrOutItem.ReceivingBankRt;
                edrOutItem.ReceiverAccount = currEdrOutItem.ReceiverAcc;
                edrOutItem.ReceiverName = currEdrOutItem.ReceiverName;
                edrOutItem.SenderAccount = tbSenderAcc.TrimmedText();
                edrOutItem.SenderName = tbSenderName.TrimmedText();
                edrOutItem.Purpose = currEdrOutItem.Purpose;
                edrOutItem.Currency = ddlCurrency.SelectedValue;
                edrOutItem.ItemType = (int)ItemTypeRtgs.CreditWithDebitRequest;
                edrOutItem.Status = (int)EftStatus.WaitingForValidate;
                // The enum's integer is formatted and padded to three digits; a value of 1 would
                // give "001".
                edrOutItem.CategoryPurpose = ((int)TransactionCodeRtgs.CustomerCreditTransfer).ToString("D").PadLeft(3, '0');
                edrOutItem.ServiceLevel = ddlPriority.SelectedValue;
                edrOutItem.LocalInstrument = (int)LocalInstrumentRtgs.Salary;
                edrOutItem.CreationDate = DateTime.Now;
                edrOutItem.SettlementDate = settlementDate;
                edrOutItem.MakerName = UserName; 
                edrOutlist.Add(edrOutItem);
            }
            // Bank details come from application state keyed by the own bank code; a missing key
            // throws here. The first three characters of that bank's routing number go to
            // CreateEdrOutward.
            var bankDetailDict = (Dictionary<string, BankDetail>)Application["bank_details"];
            string ownBankCode = Settings.GetOwnBankCode();
            var bankRtPre = (bankDetailDict[ownBankCode]).RoutingNo.Substring(0, 3);
            
            outRepo.CreateEdrOutward(edrOutlist, bankRtPre);
            // The repository reports failure through IsError and Message instead of throwing.
            if (!outRepo.IsError)
            {
                foreach (var edrOut in edrOutlist)
                {
                    // A failed log write is ignored per item, so it neither stops the other logs
                    // nor the success message.
                    try
                    {
                        logRepo.AddLog(String.Format("New: ID:{0}, Amount:{1} {2}",
                                            edrOut.EdrOutId, edrOut.Amount, edrOut.Currency),
                                        ActionType.OutwardCreation, UserName);
                    }
                    catch
                    {
                    }
                }
                // Clearing the list and rebinding it empties the grid, and the null session stops
                // a second submit of the same items.
                edrOutExclist.Clear();
                Session["SessionExcelTrList"] = null;
                ClearBatchData();
                gridviewItems.DataBindShortcut(edrOutExclist);
                showBatchMessage(true, "Items Inserted Seccessfully.");
            }
            else
            {
                showBatchMessage(true, "Item Insertion Failed: " + outRepo.Message);
            }
        }

        /// <summary>
        /// Data rows are bound before the footer, so by the time the footer binds totalCr holds the
        /// sum of every amount shown. The footer writes it with the "N" format in the second cell
        /// and "Total" in the first.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel current = e.Row.DataItem as EdrOutExcel;
                totalCr += current.Amount;
            }
            if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[1].Text = totalCr.ToString("N");
                e.Row.Cells[0].Text = "Total";
            }
        }
    }
}
