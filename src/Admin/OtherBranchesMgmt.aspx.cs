/*
 * Code-behind for an admin page that lists banks, shows the other-bank branches or settlement
 * accounts of the bank picked in a drop-down, adds single branches and banks from form fields, and
 * bulk-loads branches, account numbers and branch types from an uploaded spreadsheet. All data
 * access goes through one BranchRepo, whose DB context is also handed to the AccountRepository, so
 * both repositories read and write through the same context. Handlers that write branches, banks
 * or accounts call WebUtilities.ReloadAppSettings afterwards. Each upload handler saves the posted
 * file to the temp folder, reads the first sheet from row index 1 on, and reports counts or the
 * exception text in the all-branch message panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using System.IO;
using Excel;
using Core.Int.ISOModel;
using Core.Controller;
using System.Data.Objects;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;

using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class OtherBranchesMgmt : SecuredPage
    {
        /// <summary>
        /// Single repository for the page; its DB context is shared with accRepo and used directly
        /// by the upload handlers for queries, adds and SaveChanges.
        /// </summary>
        BranchRepo branchRepository = new BranchRepo();

        /// <summary>
        /// Built in the constructor on branchRepository's context rather than its own.
        /// </summary>
        AccountRepository accRepo;
        
        #region Utility & Events
        protected OtherBranchesMgmt()
        {
            BypassChecking = true;

            // Reusing the branch repository's DB means account queries and branch changes go
            // through one context instead of two.
            accRepo = new AccountRepository { DB = branchRepository.DB };
        }
        private void Page_Load(object sender, EventArgs e)
        {
            
            // Only on first load: on postback, Items.Clear in loadBanks would reset the user's
            // bank selection and the panels would lose the state set by the button handlers.
            if (!IsPostBack)
            {
                // Both result panels stay hidden until ButtonGetBranches or ButtonGetAcc makes one
                // of them visible.
                panelAcc.Visible = panelBranches.Visible = false;
                loadBanks();
                showMessage(false, "");
                showMessageNewBank(false, "");
                showMessageAllBranch(false, "");
            }



        }

        /// <summary>
        /// Item text is 'name - code' and value is the bank code; that value is what
        /// GetBranchesByBank and GetAccByBank later receive as SelectedValue.
        /// </summary>
        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            // Placeholder value "0" is what the list handlers test to show 'Select A Bank' instead
            // of a count.
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));

            foreach (Bank bank in branchRepository.GetAllBanks())
            {
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }
            DropDownListBank.DataBind();

        }
        /// <summary>
        /// Each message helper toggles one panel and sets its label: this one serves the
        /// single-branch form, showMessageNewBank the new-bank form, and showMessageAllBranch every
        /// upload handler.
        /// </summary>
        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;

        }
        private void showMessageNewBank(bool isVisible, string message)
        {
            PanelNewBank.Visible = isVisible;
            labelNewBank.Text = message;

        }

        private void showMessageAllBranch(bool isVisible, string message)
        {
            PanelErrorAllBr.Visible = isVisible;
            labelErrorAllBr.Text = message;

        }
        #endregion

        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {

        }
        /// <summary>
        /// Shows only the branch panel, then fills it for the selected bank.
        /// </summary>
        protected void ButtonGetBranches_Click(object sender, EventArgs e)
        {
            panelBranches.Visible = true;
            panelAcc.Visible = false;
            loadBranches();
        }
        protected void ButtonGetAcc_Click(object sender, EventArgs e)
        {
            panelBranches.Visible = false;
            panelAcc.Visible = true;

            // The repository is queried even for the placeholder "0"; the grid binds whatever
            // comes back while the label below asks for a bank.
            var accs = accRepo.GetAccByBank(DropDownListBank.SelectedValue);

            gvSettAcc.DataSource = accs;
            gvSettAcc.DataBind();
            if (DropDownListBank.SelectedValue == "0")
            {
                LabelAcc.Text = "Select A Bank";
            }
            else
            {
                // e.g. selecting 'Alpha - 010' with two accounts gives 'Accounts of Alpha - 010 :
                // 010 (2)'.
                LabelAcc.Text = "Accounts of " + DropDownListBank.SelectedItem.Text + " : " + DropDownListBank.SelectedValue + " (" + accs.Count() + ")";
            }
        }

        /// <summary>
        /// Binds the selected bank's branches to gridviewActive and sets the header label; btnAddRt
        /// also calls it so the grid shows the new branch.
        /// </summary>
        void loadBranches()
        {
            var branches = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);
            gridviewActive.DataSource = branches;
            gridviewActive.DataBind();
            if (DropDownListBank.SelectedValue == "0")
            {
                LabelBank.Text = "Select A Bank";
            }
            else
            {
                LabelBank.Text = "Branches of " + DropDownListBank.SelectedItem.Text
                    + " : " + DropDownListBank.SelectedValue
                    + " (" + branches.Count() + ")";
            }
        }
        /// <summary>
        /// Adds one branch from the name and routing fields, passing the first three characters of
        /// the routing number as the bank code.
        /// </summary>
        protected void btnAddRt_Click(object sender, EventArgs e)
        {
            string routingNo = txtRoutingNo.Text.Trim();

            // The trimmed routing number must be exactly 9 characters, e.g. '12345678' fails; its
            // content is tested only by the optional check-digit step below.
            if (string.IsNullOrEmpty(routingNo)
                || string.IsNullOrEmpty(txtName.Text.Trim())
                 || routingNo.Length != 9)
            {
                showMessage(true, "Invalid Name or Routing Number.");
                return;
            }

            // Check-digit verification runs only when CheckBoxValidate is ticked.
            if (CheckBoxValidate.Checked && !routingNo.VerifyCheckDigit())
            {
                showMessage(true, "Routing Number Verification Failed.");

                return;
            }

            // Substring(0, 3) cannot go out of range because length 9 was enforced above; e.g.
            // '010203045' gives bank code '010'.
            var status = branchRepository.AddOtherBranch(txtName.Text.Trim(), txtRoutingNo.Text.Trim(), txtRoutingNo.Text.Trim().Substring(0, 3));

            // The repository's status string is shown as returned, whether it reports success or
            // failure.
            showMessage(true, status);
            loadBranches();
            txtRoutingNo.Text = "";
            txtName.Text = "";

            // Application settings are reloaded after the insert, as in each other handler here
            // that writes branches.
            RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);

        }

        /// <summary>
        /// Passes the trimmed text through subStringOurs(8), appends CalculateCheckDigit of that
        /// same result, and writes the combined value back into the same box.
        /// </summary>
        protected void ButtonCalculate_Click(object sender, EventArgs e)
        {
            TextBoxCalculate.Text = TextBoxCalculate.Text.Trim().subStringOurs(8)
                + TextBoxCalculate.Text.Trim().subStringOurs(8).CalculateCheckDigit();
        }
        /// <summary>
        /// All four fields are required; the routing number is checked only when CheckBoxNewBank is
        /// ticked, and unlike btnAddRt there is no length test.
        /// </summary>
        protected void ButtonNewBank_Click(object sender, EventArgs e)
        {
            var bankName = txtNewBankName.Text.Trim();
            var bankShort = txtNewBankShort.Text.Trim();
            var bankRT = txtNewBankRTNo.Text.Trim();
            var bankSwift = txtSwiftCode.Text.Trim();

            if (string.IsNullOrEmpty(bankName)
                || string.IsNullOrEmpty(bankShort)
                || string.IsNullOrEmpty(bankRT)
                || string.IsNullOrEmpty(bankSwift))
            {
                showMessageNewBank(true, "Field Blank");
                return;
            }

            if (CheckBoxNewBank.Checked && !bankRT.VerifyCheckDigit())
            {
                showMessageNewBank(true, "Routing Number Verification Failed.");
                return;
            }

            var status = branchRepository.AddNewBank(bankName, bankShort, bankRT, bankSwift);

            showMessageNewBank(true, status);

            RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);

            // Rebuilding the list makes the new bank selectable; because the items are cleared,
            // the selection goes back to the placeholder.
            loadBanks();
        }

        /// <summary>
        /// Upload folder, read from Settings.TempFolder when the page instance is created; every
        /// upload handler saves the posted file here under its client file name.
        /// </summary>
        private readonly string _pathUpload = Settings.TempFolder;

        /// <summary>
        /// Imports other-bank branches from the first sheet of an .xls file, with the name at
        /// column index 1 and the routing number at index 2. Rows whose routing number is already
        /// stored are skipped. Each new branch is saved by its own SaveChanges, so an error stops
        /// the loop with earlier rows already committed.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            // Path.Combine with a single argument returns that path unchanged, so filepath is just
            // the upload folder.
            string filepath = Path.Combine(_pathUpload);
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(Path.Combine(filepath, FileUploadExcel.FileName));
                    string filename = Path.Combine(filepath, FileUploadExcel.FileName);

                    // A name ending in mdb is saved but not parsed here, and no message is shown.
                    if (!filename.ToLower().EndsWith("mdb"))
                    {
                        using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                        IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                        DataTable dt = reader.AsDataSet().Tables[0];

                        List<OtherBranch> result = new List<OtherBranch>();
                        // Existing branches are loaded once so the duplicate test runs in memory
                        // rather than as a query per row.
                        List<OtherBranch> brs = branchRepository.DB.OtherBranches.ToList();

                        // Row index 0 is treated as the header and skipped.
                        int row = 1;
                        int nameColumn = 1;
                        string start = "";

                        for (int r = row; r < dt.Rows.Count; r++)
                        {
                            DataRow dr = dt.Rows[r];
                            if (!string.IsNullOrWhiteSpace(dr[nameColumn].ToString()))
                            {
                                // Left-padding to 9 characters turns a value read without leading
                                // zeros, e.g. 10203045, into '010203045' so it can match stored
                                // RoutingNo values.
                                string RT = dr[nameColumn + 1].ToString().Trim().PadLeft(9, '0');

                                // start records the first data row as 'name - RT' for the summary;
                                // it stays empty if that row's name cell is blank.
                                if (r == row)
                                {
                                    start = dr[nameColumn].ToString() + " - " + RT;
                                }

                                // Only routing numbers already in the database are tested, so two
                                // sheet rows with the same new routing number both go into result.
                                bool rtExists = brs.Any(b => b.RoutingNo == RT);

                                if (!rtExists && !string.IsNullOrWhiteSpace(RT))
                                {
                                    // The padded routing number has at least 9 characters, so
                                    // Substring(0, 3) is in range; the name is passed through
                                    // subStringOurs(80).
                                    result.Add(new OtherBranch()
                                    {
                                        BankCodeFK = RT.Substring(0, 3),
                                        BranchName = dr[nameColumn].ToString().Trim().subStringOurs(80),
                                        RoutingNo = RT
                                    });
                                }
                            }
                        }

                        // On the first failed insert, the routing number and exception text are
                        // shown and the handler returns, leaving earlier inserts saved and
                        // skipping the settings reload.
                        foreach (OtherBranch b in result)
                        {
                            try
                            {
                                branchRepository.DB.AddToOtherBranches(b);
                                branchRepository.DB.SaveChanges();
                            }
                            catch (Exception ex)
                            {
                                showMessageAllBranch(true, b.RoutingNo + ": " + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                                return;
                            }
                        }

                        // The total counts the header row too; e.g. a header plus 50 rows, 3 of
                        // them new, reports '3 Branches Added out of 51'.
                        showMessageAllBranch(true, (result.Count) + " Branches Added out of " + dt.Rows.Count + " Start: " + start);
                        RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);
                    }
                }
                catch (Exception ex)
                {
                    showMessageAllBranch(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                }
            }
        }
        /// <summary>
        /// Read-only check of the same sheet layout: builds 'name - RT' strings and counts how many
        /// equal, ignoring case, the BranchName of a Branches row; nothing is written.
        /// </summary>
        protected void btReadXlsFile_Click(object sender, EventArgs e)
        {
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(Path.Combine(_pathUpload, FileUploadExcel.FileName));
                    string filename = Path.Combine(_pathUpload, FileUploadExcel.FileName);

                    using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = reader.AsDataSet().Tables[0];

                    List<Branch> branches = branchRepository.DB.Branches.ToList();

                    int row = 1;
                    int nameColumn = 1;
                    List<string> branchCodesInDb = new List<string>();

                    for (int r = row; r < dt.Rows.Count; r++)
                    {
                        DataRow dr = dt.Rows[r];
                        if (!string.IsNullOrWhiteSpace(dr[nameColumn].ToString()))
                        {
                            // e.g. name 'Main' with routing cell 10203045 gives 'Main -
                            // 010203045'.
                            branchCodesInDb.Add(dr[nameColumn] + " - " + dr[nameColumn + 1].ToString().PadLeft(9, '0'));
                        }
                    }

                    int countFound = 0;
                    foreach (var s in branchCodesInDb)
                    {
                        if (branches.Any(b => b.BranchName.ToLower().Equals(s.ToLower())))
                        {
                            countFound++;
                        }
                    }

                    // Shows the number of non-blank sheet rows, a line break, then the number of
                    // matches.
                    showMessageAllBranch(true, (branchCodesInDb.Count) + " Branches " + "\r\n" + countFound);
                }
                catch (Exception ex)
                {
                    showMessageAllBranch(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                }
            }
        }

        /// <summary>
        /// Reads Ac_Branch and Branch_Name from table BANK_BRANCH of an Access file through the Jet
        /// OLE DB provider and collects routing numbers not yet in OtherBranches. The candidates
        /// are only listed in the message as 'code,name,RT' entries joined by '::'; nothing is
        /// added to the context or saved.
        /// </summary>
        void LoadBranchesFromMDB(string filename)
        {
            string cn = "Provider=Microsoft.JET.OLEDB.4.0;data source=" + filename;
            OleDbConnection conn1 = new OleDbConnection(cn);
            conn1.Open();
            DataSet ds = new DataSet();
            OleDbDataAdapter da = new OleDbDataAdapter("SELECT Ac_Branch, Branch_Name" + " FROM BANK_BRANCH", conn1);
            // Fill completes before Close, so the whole table is in memory once the connection is
            // released.
            da.Fill(ds);
            conn1.Close();

            List<OtherBranch> result = new List<OtherBranch>();
            List<OtherBranch> brs = branchRepository.DB.OtherBranches.ToList();

            DataTable dt = ds.Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                // Unlike the spreadsheet import, the routing number is used as stored, with no
                // trimming or padding.
                var RT = dr["Ac_Branch"].ToString();

                var rtExists = brs.Where(b => b.RoutingNo == RT).FirstOrDefault();
                if (rtExists == null && !string.IsNullOrWhiteSpace(RT))
                {
                    result.Add(new OtherBranch()
                    {
                        BankCodeFK = RT.Substring(0, 3),
                        BranchName = dr["Branch_Name"].ToString(),
                        RoutingNo = RT
                    });
                }
            }

            string sResult = "";
            foreach (var b in result)
            {
                sResult += b.BankCodeFK + "," + b.BranchName + "," + b.RoutingNo + "::";
            }

            // e.g. 120 stored branches, 130 file rows and 10 candidates give 'DB: 120 File: 130 >
            // 10 Branches Added.', followed by the candidate list after two HTML line breaks.
            showMessageAllBranch(true, "DB: " + brs.Count() + " File: " + dt.Rows.Count + " > " + result.Count() + " Branches Added." +
                "<br><br>" + sResult);
        }

        #region MDB DB Branches
        protected void ButtonMDB_Click(object sender, EventArgs e)
        {
            // Reads a fixed file under the temp folder; no upload is involved.
            LoadBranchesFromMDB(Settings.TempFolder + "/media/BankDB.mdb");
        }
        #endregion

        #region Excel DB Branches
        protected void ButtonExcel_Click(object sender, EventArgs e)
        {
        }


        void LoadBranchesFromExcel(string filename)
        {
        }
        #endregion


        /// <summary>
        /// Account import with bank code at column index 0, currency at 1 and account number at 2.
        /// Besides updating or staging BankAccountOthers rows, it also sets the number of the Main
        /// BankAccounts row for that currency when the row's bank code equals GetOwnBankCode.
        /// </summary>
        protected void btParseAccXlsFile_ClickOld(object sender, EventArgs e)
        { //---------------Fill Account

            string filepath = Path.Combine(_pathUpload);
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(Path.Combine(filepath, FileUploadExcel.FileName));
                    string filename = Path.Combine(filepath, FileUploadExcel.FileName);

                    using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = reader.AsDataSet().Tables[0];

                    List<BankAccountOther> result = new List<BankAccountOther>();
                    List<BankAccountOther> accList = branchRepository.DB.BankAccountOthers.ToList();
                    List<BankAccount> BankAccountTable = branchRepository.DB.BankAccounts.ToList();

                    string ownBankCode = Settings.GetOwnBankCode();

                    int row = 1;
                    int newC = 0;
                    int updatedC = 0;
                    int bankColumn = 0;
                    int currColumn = 1;
                    int accColumn = 2;
                    string start = "";
                    for (int r = row; r < dt.Rows.Count; r++)
                    {
                        DataRow dr = dt.Rows[r];
                        if (!string.IsNullOrWhiteSpace(dr[bankColumn].ToString()))
                        {
                            // Bank codes are left-padded to 3 characters, e.g. 7 becomes '007';
                            // here they are not trimmed first.
                            string bankCode = dr[bankColumn].ToString().PadLeft(3, '0');
                            string curr = dr[currColumn].ToString().ToUpper();
                            string AC = dr[accColumn].ToString();
                            if (r == row)
                            {
                                start = bankCode + " - " + curr + " - " + AC;
                            }

                            Currency currency;
                            // Rows whose currency text does not parse as a Currency member,
                            // ignoring case, are skipped entirely.
                            bool convertToCurr = Enum.TryParse(curr, true, out currency);
                            if (convertToCurr)
                            {
                                // Matches on bank code and the uppercased currency text; a new row
                                // below stores currency.ToString(), the enum member's own name.
                                BankAccountOther existingAcc = accList.Where(b => b.BankCode == bankCode && b.Currency == curr).FirstOrDefault();

                                if (!string.IsNullOrWhiteSpace(AC))
                                {
                                    if (existingAcc != null)
                                    {
                                        // Only a changed number counts as an update; an equal
                                        // number leaves the entity untouched.
                                        if (existingAcc.Number != AC)
                                        {
                                            existingAcc.Number = AC;
                                            updatedC++;
                                        }
                                    }
                                    else
                                    {
                                        // New accounts are staged with AcType 0 and the current
                                        // time, and are committed together by the SaveChanges
                                        // after the loop.
                                        branchRepository.DB.AddToBankAccountOthers(new BankAccountOther
                                        {
                                            BankCode = bankCode,
                                            Currency = currency.ToString(),
                                            AcType = 0,
                                            Number = AC,
                                            LastUpdate = DateTime.Now,
                                        });
                                        newC++;
                                    }
                                }

                                if (bankCode == ownBankCode)
                                {
                                    // Takes the first BankAccounts row whose AcType is the Main
                                    // name and whose Currency equals the sheet text.
                                    var bnkAccOWN = BankAccountTable
                                        .Where(b => b.AcType == SettAccType.Main.ToString() && b.Currency == curr)
                                        .FirstOrDefault();
                                    if (!string.IsNullOrWhiteSpace(AC) && bnkAccOWN != null)
                                    {
                                        bnkAccOWN.Number = AC;
                                    }
                                }
                            }
                        }
                    }

                    // A single SaveChanges commits every staged insert and update, so a failure
                    // here is reported by the catch below.
                    branchRepository.DB.SaveChanges();

                    showMessageAllBranch(true, (result.Count) + " Added "
                        + newC + " Updated " + updatedC + " Start: " + start);
                    RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);
                }
                catch (Exception ex)
                {
                    showMessageAllBranch(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                }
            }
        }
        /// <summary>
        /// Current account import, with account number at column index 0, bank code at 1 and
        /// currency at 2; bank codes are trimmed before padding. It updates or stages
        /// BankAccountOthers rows as btParseAccXlsFile_ClickOld does, but leaves the own-bank
        /// BankAccounts row alone. It also lists every bank code with no stored account for that
        /// currency, including rows whose account cell is blank.
        /// </summary>
        protected void btParseAccXlsFile_Click(object sender, EventArgs e)
        {
            string filepath = Path.Combine(_pathUpload);
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(Path.Combine(filepath, FileUploadExcel.FileName));
                    string filename = Path.Combine(filepath, FileUploadExcel.FileName);

                    using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = reader.AsDataSet().Tables[0];

                    List<BankAccountOther> result = new List<BankAccountOther>();
                    List<BankAccountOther> accList = branchRepository.DB.BankAccountOthers.ToList();
                    List<BankAccount> BankAccountTable = branchRepository.DB.BankAccounts.ToList();

                    string ownBankCode = Settings.GetOwnBankCode();

                    int row = 1;
                    int newC = 0;
                    int updatedC = 0;
                    // Accumulates 'code, ' entries; since accList is not refreshed during the
                    // loop, two unmatched rows for bank 007 give '007, 007, '.
                    String newAcc = "";
                    int bankColumn = 1;
                    int currColumn = 2;
                    int accColumn = 0;

                    string start = "";
                    for (int r = row; r < dt.Rows.Count; r++)
                    {
                        DataRow dr = dt.Rows[r];
                        if (!string.IsNullOrWhiteSpace(dr[bankColumn].ToString()))
                        {
                            string bankCode = dr[bankColumn].ToString().Trim().PadLeft(3, '0');
                            string curr = dr[currColumn].ToString().ToUpper();
                            string AC = dr[accColumn].ToString();
                            if (r == row)
                            {
                                start = bankCode + " - " + curr + " - " + AC;
                            }

                            Currency currency;
                            bool convertToCurr = Enum.TryParse(curr, true, out currency);
                            if (convertToCurr)
                            {
                                BankAccountOther existingAcc = accList.Where(b => b.BankCode.Equals(bankCode) && b.Currency == curr).FirstOrDefault();

                                if (existingAcc == null)
                                {
                                    newAcc = newAcc + bankCode + ", ";
                                }

                                // A blank account number leaves any stored number as it is and
                                // stages nothing.
                                if (!string.IsNullOrWhiteSpace(AC))
                                {
                                    if (existingAcc != null)
                                    {
                                        if (existingAcc.Number != AC)
                                        {
                                            existingAcc.Number = AC;
                                            updatedC++;
                                        }
                                    }
                                    else
                                    {
                                        branchRepository.DB.AddToBankAccountOthers(new BankAccountOther
                                        {
                                            BankCode = bankCode,
                                            Currency = currency.ToString(),
                                            AcType = 0,
                                            Number = AC,
                                            LastUpdate = DateTime.Now,
                                        });
                                        newC++;
                                    }
                                }
                            }
                        }
                    }

                    // Every change from the loop is committed here in one call.
                    branchRepository.DB.SaveChanges();

                    showMessageAllBranch(true, (result.Count) + " Added " + newC + " Updated " + updatedC + " Start: " + start + " New: " + newAcc);
                    RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);
                }
                catch (Exception ex)
                {
                    showMessageAllBranch(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                }
            }
        }

        /// <summary>
        /// Sets the Type of other-bank branches from a sheet with type text at column index 4 and
        /// the routing number at index 6. The text is tested for MISCELLANEOUS, then FOREX, then
        /// LOCAL, so a cell containing both FOREX and LOCAL gets FOREX; any other text gets type 0.
        /// A routing number not yet stored is inserted with a fixed name for its type.
        /// </summary>
        protected void btMarkRtXlsFile_Click(object sender, EventArgs e)
        { //Mark each RT as Local or Forex or Misc.

            string filepath = Path.Combine(_pathUpload);
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(Path.Combine(filepath, FileUploadExcel.FileName));
                    string filename = Path.Combine(filepath, FileUploadExcel.FileName);

                    using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = reader.AsDataSet().Tables[0];

                    List<BankAccountOther> result = new List<BankAccountOther>();
                    var branchesInDb = branchRepository.DB.OtherBranches.ToList();

                    int row = 1;
                    int updatedC = 0;
                    int newC = 0;
                    int typeColumn = 4;
                    int rtColumn = 6;
                    string start = "";
                    for (int r = row; r < dt.Rows.Count; r++)
                    {
                        DataRow dr = dt.Rows[r];
                        if (!string.IsNullOrWhiteSpace(dr[typeColumn].ToString()) && !string.IsNullOrWhiteSpace(dr[rtColumn].ToString()))
                        {
                            string typeText = dr[typeColumn].ToString().Trim();
                            // RT is trimmed but, unlike btParseXlsFile, not padded to 9
                            // characters.
                            string RT = dr[rtColumn].ToString().Trim();

                            if (r == row)
                            {
                                start = RT;
                            }

                            // Contains is case-sensitive, so lowercase 'forex' falls through to
                            // type 0 and the name 'Invalid'.
                            short rtype = 0;
                            string message = "";
                            if (typeText.Contains("MISCELLANEOUS"))
                            {
                                rtype = (short)RTGSType.MISC;
                                message = "RTGS-BANKS MISCELLANEOUS";
                            }
                            else if (typeText.Contains("FOREX"))
                            {
                                rtype = (short)RTGSType.FOREX;
                                message = "RTGS-INTERBANK FOREX";
                            }
                            else if (typeText.Contains("LOCAL"))
                            {
                                rtype = (short)RTGSType.LOCAL;
                                message = "RTGS-INTERBANK LOCAL CURRENCY";
                            }
                            else
                            {
                                rtype = 0;
                                message = "Invalid";
                            }

                            // Matched against the list loaded before the loop; rows inserted
                            // during this run are not in it, so a repeated new routing number is
                            // inserted again.
                            var existingBranch = branchesInDb.Where(b => b.RoutingNo.Equals(RT)).FirstOrDefault();
                            {
                                if (existingBranch == null)
                                {
                                    branchRepository.DB.OtherBranches.AddObject(new OtherBranch()
                                    {
                                        BankCodeFK = RT.Substring(0, 3),
                                        RoutingNo = RT,
                                        BranchName = message,
                                        Type = rtype
                                    });

                                    // Saved per row, so a failure part-way leaves earlier rows
                                    // committed and the catch reports the exception.
                                    branchRepository.DB.SaveChanges();

                                    newC++;
                                }
                                else if (existingBranch.Type != rtype)
                                {
                                    // Only a differing Type is written and counted as updated.
                                    existingBranch.Type = rtype;
                                    branchRepository.DB.SaveChanges();

                                    updatedC++;
                                }
                            }
                        }
                    }

                    showMessageAllBranch(true, (result.Count) + " Updated " + updatedC + " Start: " + start + " Added: " + newC);
                    RtgsWeb.Utilities.WebUtilities.ReloadAppSettings(Application, Server);
                }
                catch (Exception ex)
                {
                    showMessageAllBranch(true, ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                }
            }
        }
    }
}
