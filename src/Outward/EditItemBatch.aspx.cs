/*
 * Lets a user upload an .xls sheet of outward payment rows, check and preview them in a grid, then
 * insert them all as outward transactions for a chosen settlement date. btParseXlsFile_Click reads
 * each row into an EdrOutExcelBatch, looks up its receiving branch, validates every item with
 * ValidateExcelItem and stores the list in session. ButtonYes_Click later reads that session list
 * back, maps each item to an EdrOut and passes the whole list to the repository in one call. A
 * failed parse clears the session list, so nothing can be inserted until an upload succeeds.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Excel;
using RtgsWeb.Utilities;

#endregion

namespace RtgsWeb.Outward
{
    public partial class EditItemBatch : SecuredPage
    {
        /// <summary>
        /// The path fields are static, so their values belong to the class and are shared by every
        /// request and user of the page. pathExcel is reassigned from Settings.TempFolder on each
        /// parse.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string pathExcel = "";
        private readonly BatchRepository batchRepo;
        private readonly LogRepository logRepo;
        private readonly OutwardTransRepo outRepo = new OutwardTransRepo();
        /// <summary>
        /// Running sum of the amounts of the data rows bound to the grid.
        /// gridviewItems_RowDataBound adds to it and writes it into the footer, so it must be zero
        /// before each bind.
        /// </summary>
        private decimal totalCr;

        protected EditItemBatch()
        {
            // Both repositories are given outRepo's DB, so logging, branch lookups and inserts all
            // go through the same DB object.
            logRepo = new LogRepository { DB = outRepo.DB };
            batchRepo = new BatchRepository { DB = outRepo.DB };
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                totalCr = 0;
                showBatchMessage(false, "");
                PageStart();
                // Defaults the settlement date to today in dd/MM/yyyy form, the text that
                // ValidateBatch and ButtonYes_Click parse back with getDateFromString.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }


        /// <summary>
        ///     Starting
        /// </summary>
        private void PageStart()
        {
            // Drops any list left in session by an earlier upload, so the insert button has no
            // stale rows to act on.
            Session["SessionExcelTrListBatch"] = null;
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

        /// <summary>
        ///     Clears all required fields
        /// </summary>
        protected void ClearBatchData()
        {
        }

        /// <summary>
        ///     Validate batch
        /// </summary>
        /// <returns></returns>
        private bool ValidateBatch()
        {
            DateTime sd = default(DateTime);
            // A result of DateTime.MinValue is treated as a failed parse.
            sd = sd.getDateFromString(tbsettDate.Text);
            if (sd == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }

            return true;
        }

        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            var itemfilename = "";
            // row and col are declared outside the try so that the catch can report where parsing
            // stopped.
            int row = 0, col = 0;
            totalCr = 0;
            pathExcel = RtgsWeb.Utilities.Settings.TempFolder;
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    List<EdrOutExcelBatch> itemList = new List<EdrOutExcelBatch>();
                    // The upload is saved under its own file name in the temp folder and then
                    // reopened from there.
                    FileUploadExcel.SaveAs(Path.Combine(pathExcel, FileUploadExcel.FileName));
                    itemfilename += "File name: " + Server.HtmlEncode(FileUploadExcel.PostedFile.FileName) + ". ";
                    // Only names ending in .xls are parsed. Any other file skips this block, so
                    // the empty itemList is still stored in session below and the grid is not
                    // rebound.
                    if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                        string folderpath = Path.Combine(pathExcel, FileUploadExcel.FileName);
                        System.Data.DataTable dt;
                        using (var fs = new FileStream(folderpath, FileMode.Open, FileAccess.Read))
                        {
                            // CreateBinaryReader reads the binary .xls format, and the first sheet
                            // becomes the first DataTable.
                            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fs);
                            dt = excelReader.AsDataSet().Tables[0];
                        }
                        // Starting at 1 skips table row 0 as a header. row = i + 1 gives the
                        // spreadsheet row, so table row 1 is reported as Row 2. A blank first cell
                        // ends the sheet, and any later rows are ignored.
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            row = i + 1;
                            var dr = dt.Rows[i];
                            if (string.IsNullOrWhiteSpace(dr[0].ToString()))
                                break;
                            var item = new EdrOutExcelBatch();
                            // col is post-incremented on every read, so after a failure it points
                            // one past the last column read. For example, a check digit error on
                            // the routing number, read from column 2, is reported as Col: 3.
                            col = 0;
                            item.SenderAcc = dr[col++].ToString();
                            item.SenderName = dr[col++].ToString();
                            // Restores leading zeros lost in the sheet, so 12345678 becomes
                            // 012345678. Values of nine or more characters are left as they are.
                            item.ReceivingBankRt = dr[col++].ToString().PadLeft(9, '0');
                            if (!DALUtilities.VerifyCheckDigit(item.ReceivingBankRt))
                            {
                                throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>",Server.HtmlEncode(item.ReceivingBankRt)));
                            }
                            // A routing number with no branch record stops the whole parse, not
                            // just this row.
                            var br = batchRepo.GetRecvBranchName(item.ReceivingBankRt);
                            if(br== null)
                                throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>",item.ReceivingBankRt));
                            item.ReceiverBranchName = br.BranchName;
                            item.ReceiverBankName = br.Bank.BankName;
                            string amtstr = dr[col++].ToString();
                            decimal amt;
                            var ok = decimal.TryParse(amtstr, out amt);
                            // An amount that does not parse becomes 0, which ValidateExcelItem
                            // then rejects as Invalid Amount. Math.Round with two digits rounds
                            // halves to even, so 10.125 becomes 10.12.
                            item.Amount = ok ? Math.Round(amt,2) : 0;
                            item.Currency = dr[col++].ToString();
                            item.ReceiverAcc = dr[col++].ToString();
                            item.ReceiverName = dr[col++].ToString();
                            item.Priority = dr[col++].ToString();
                            item.Purpose = dr[col++].ToString();
                            item.Status = (int)TransactionStatus.Created; //100 = created

                            itemList.Add(item);
                        }


                        //validate
                        string message;
                        // Validation runs only after every row has been read, and the first
                        // failing item aborts the parse with an exception. k counts from 0, so the
                        // first data row is reported as Item: 0. row and col still hold the last
                        // parsed row's values, and the catch prints these too.
                        for (int k = 0; k < itemList.Count(); k++)
                        {

                            //check each tr validity
                            bool result = ValidateExcelItem(itemList[k], out message);
                            if (!result)
                            {
                                throw new Exception("Item: " + k + ", Reason: " + message);
                            }
                        }
                        // Zeroed just before binding because RowDataBound adds into totalCr during
                        // DataBindShortcut.
                        totalCr = 0;
                        gridviewItems.DataBindShortcut(itemList);
                    }

                    // Stored for ButtonYes_Click, which inserts from this list rather than from
                    // the grid.
                    Session["SessionExcelTrListBatch"] = itemList;


                }
                catch (Exception ex)
                {
                    // Any failure, whether in parsing, branch lookup or validation, shows the file
                    // name, the message and the last row and column. It also empties the grid and
                    // clears the session list.
                    itemfilename = itemfilename + " Error: " + ex.Message;
                    showBatchMessage(true, itemfilename + " at Row: " + row + " Col: " + col);
                    gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                    Session["SessionExcelTrListBatch"] = null;
                }
            }
        }

        /// <summary>
        ///     Validates Excel rows
        /// </summary>
        /// <param name="item"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool ValidateExcelItem(EdrOutExcelBatch item, out string message)
        {
            // Each check throws on failure and the catch turns the exception into message, so
            // checks run in order and only the first failure is reported. An exception from
            // UserLimitValue is reported the same way. The amount is compared with the user's
            // maker limit for the item's currency, so an amount of 5000 against a limit of 4000
            // fails.
            try
            {
                if (item.Amount <= 0)
                    throw new Exception("Invalid Amount");
                var lim = UserLimitValue(item.Currency);
                var userLimit = lim.MakerLimit;
                if (item.Amount > userLimit)
                    throw new Exception("Make Limit Exceeded! Limit: " + userLimit + " " + Server.HtmlEncode(item.Currency));
                if (string.IsNullOrWhiteSpace(item.Currency))
                    throw new Exception("Invalid Currency");
                if (string.IsNullOrWhiteSpace(item.SenderAcc))
                    throw new Exception("Invalid Sender Account");
                if (string.IsNullOrWhiteSpace(item.SenderName))
                    throw new Exception("Invalid Sender Name");
                if (string.IsNullOrWhiteSpace(item.ReceiverAcc))
                    throw new Exception("Invalid Receiver Account");
                if (string.IsNullOrWhiteSpace(item.ReceiverName))
                    throw new Exception("Invalid Receiver Name");
                
                if (string.IsNullOrWhiteSpace(item.Priority))
                    throw new Exception("Invalid Priority");
                message = "ok";
                return true;
            }
            catch (Exception ee)
            {
                message = ee.FullMessage();
                return false;
            }
        }


        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // The settlement date is checked first, then parsed again here for use on every item.
            if (!ValidateBatch()) return;
            var sd = default(DateTime).getDateFromString(tbsettDate.Text);
            showBatchMessage(false, "");
            var itemList = (List<EdrOutExcelBatch>)Session["SessionExcelTrListBatch"];

            // A null list means no successful upload in this session, or one that has already been
            // inserted.
            if (itemList == null || itemList.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }

            var edrList = new List<EdrOut>();
            foreach (var item in itemList)
            {
                // Each EdrOut gets fixed values for advice number, item type, status Batched and
                // local instrument. Priority is padded to four digits, so 1 becomes 0001, and the
                // category purpose code is padded to three digits.
                var edr = new EdrOut
                          {
                              AdviceNo = 1,
                              Amount = item.Amount,
                              OwnBranch = BranchId,
                              OtherBranch = item.ReceivingBankRt,
                              ReceiverAccount = item.ReceiverAcc,
                              ReceiverName = item.ReceiverName,
                              SenderAccount = item.SenderAcc,
                              SenderName = item.SenderName,
                              Purpose = item.Purpose,
                              Currency = item.Currency,
                              ItemType = (int)TransactionItemType.Normal,
                              Status = (int)TransactionStatus.Batched, //1 = added to batch
                              CategoryPurpose =((int)TransactionCodeRtgs.FundTransfer).ToString("D").PadLeft(3, '0'),
                              ServiceLevel = item.Priority.PadLeft(4,'0'),
                              LocalInstrument = (int)LocalInstrumentEnum.CUSTOMER,
                              CreationDate = DateTime.Now,
                              SettlementDate = sd,
                              MakerName = UserName
                          };
                edrList.Add(edr);
            }

            // Takes the first three characters of the own bank's routing number from the
            // application-wide bank_details dictionary, keyed by the configured own bank code. If
            // that key is missing, the indexer throws KeyNotFoundException.
            var ownbank = ((Dictionary<string, Core.DAL.Entities.BankDetail>)Application["bank_details"])[Settings.GetOwnBankCode()].RoutingNo.Substring(0,3);
            // The whole list is created in one call. Success is read from outRepo.IsError and any
            // failure text from outRepo.Message.
            outRepo.CreateEdrOutward(edrList,ownbank);
            if (outRepo.IsError == false)
            {
                // Writes one log entry per inserted item. A failing log write is swallowed, so it
                // cannot turn a completed insert into an error.
                foreach (var t in edrList)
                {
                    try
                    {
                        logRepo.AddLog(string.Format("New: ID:{0}, Amount:{1} {2}", t.EdrOutId, t.Amount, t.Currency),
                           Core.Utilities.ActionType.NewItem,
                           UserName);
                    }
                    catch
                    {
                    }
                }

                // Clearing the list and the session stops a second click from inserting the same
                // items again, and binding the empty list empties the grid.
                itemList.Clear();
                Session["SessionExcelTrListBatch"] = null;
                ClearBatchData();
                gridviewItems.DataBindShortcut(itemList);
                showBatchMessage(true, "Items Inserted Seccessfully.");
                return;
            }
            showBatchMessage(true, "Item Insertion Failed: " + outRepo.Message);

        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Data rows add their amount to totalCr as they bind, and the footer is written after
            // them. The footer therefore shows the total of the rows bound in this pass, so 100.50
            // and 200 give 300.50.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var dataRowView = e.Row.DataItem as EdrOutExcelBatch;
                totalCr += dataRowView.Amount;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                // The fifth cell holds the total, formatted with the N pattern.
                e.Row.Cells[4].Text = totalCr.ToString("N");
                e.Row.Cells[0].Text = "Total";
            }
        }
    }
}
