/*
 * Generates test RTGS traffic. All but one of the button handlers build XML messages with random
 * identifiers and amounts through builder classes and write them as files under file/Inward in the
 * site root. idOut instead inserts one random outward item through the repository. Page_Load fills
 * ddlOutId with today's created and sent outward batch items, and idOutStatus_OnClick reads that
 * drop-down to write a response file for the chosen item. Every handler draws from one Random per
 * page instance and from the static bank tables, where OtherBanks and OtherBanksRt are paired by
 * index.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using Core.i20022.pacs00200105;
using RtgsWeb.Builder;
using RtgsWeb.Utilities;
using Constants = Core.Utilities.Constants;
using Extensions = Core.Utilities.Extensions;

namespace RtgsWeb.Outward
{
    public partial class Sample : SecuredPage
    {
        /// <summary>
        /// Shared by every handler; its DB context is also read directly for BankAccounts.
        /// </summary>
        private readonly OutwardTransRepo _outRepo = new OutwardTransRepo();

        /// <summary>
        /// Resolved when the page instance is constructed, so it relies on HttpContext.Current for
        /// the running request; File.WriteAllText throws if this folder does not exist.
        /// </summary>
        private readonly string _pathInwardSample = Path.Combine(System.Web.HttpContext.Current.Server.MapPath("~"), "file/Inward");

        #region SAMPLE DATA

        /// <summary>
        /// Seeding from a new Guid's hash gives each page instance its own seed, where the
        /// parameterless constructor on .NET Framework seeds from the tick count and can repeat
        /// across instances built close together.
        /// </summary>
        private readonly Random rand = new Random(Guid.NewGuid().GetHashCode());
        private static readonly string[] OtherBanks;
        private static readonly string[] OtherBanksRt;
        private static readonly string[] Senders;
        private static readonly string[] Recvers;
        private static readonly string[] OwrBranch;
        private static readonly long[] OwrBranchId;

        static Sample()
        {
            // OtherBanks[i] and OtherBanksRt[i] describe the same bank, and each routing number
            // starts with its bank code, so both arrays must keep the same length and order.
            OtherBanks = new[] { "025", "010", "015", "020", "035", "065" };
            OtherBanksRt = new[] { "025272684", "010157398", "015150132", "020262981", "035510581", "065261721" };
            Senders = new[] { "Alan Porter", "Brian Keller", "Carl Danton", "Derek Fulton", "Evan Morrow" };
            Recvers = new[] { "Frank Lowell", "Gary Whitman", "Henry Collins", "Ian Stroud" };
            // OwrBranch and OwrBranchId are paired by index; only index 0 is read, by
            // idOut_OnClick.
            OwrBranch = new[] { "0020" };
            OwrBranchId = new[] { 2L };
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on first load, so the drop-down keeps the user's selection across
            // postbacks.
            if (!IsPostBack)
            {
                ShowMessage(false, "");

                // Start and end dates are both today, so only today's items in Created or Sent
                // status are offered.
                var outwards = _outRepo.GetOutwardBatchItemsByStatusAndDate((int)ItemType.All, (int)OutItemStatus.Created, DateTime.Now, DateTime.Now, 0L);
                var outwardssent = _outRepo.GetOutwardBatchItemsByStatusAndDate((int)ItemType.All, (int)OutItemStatus.Sent, DateTime.Now, DateTime.Now, 0L);

                // Union also drops any item that appears in both lists under the items' default
                // equality.
                var result = outwards.Union(outwardssent);

                // The status button stays disabled when there is nothing to respond to.
                idOutStatus.Enabled = result.Any();
                
                // EdrOutId serves as both text and value; idOutStatus_OnClick parses the value
                // back as a long.
                ddlOutId.DataBindShortcut(result, "EdrOutId", "EdrOutId");
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void idtest_OnClick(object sender, EventArgs e)
        {
            // Loads every account into memory, then takes the first BDT settlement account with
            // LINQ to Objects.
            var accounts = _outRepo.DB.BankAccounts.ToList();
            var settlementAccount = accounts.FirstOrDefault(a => a.AcType == Constants.Settlement && a.Currency == Currency.BDT.ToString());

            // Thrown outside any try, so the error leaves the handler instead of showing in
            // PanelError.
            if (settlementAccount == null)
                throw new Exception("Settlement A/C not found");

            // Next(6) yields an index from 0 to 5; a pick equal to the own bank code is replaced
            // by index 0.
            int bankIndex = rand.Next(OtherBanks.Count());
            if (OtherBanks[bankIndex] == Settings.GetOwnBankCode())
                bankIndex = 0;

            var bank = OtherBanks[bankIndex];
            var bankRt = OtherBanksRt[bankIndex];

            // The upper bound is exclusive, so values run from 1000 to 99998; for example, 4521
            // pads to "0004521".
            var orginatorIn = rand.Next(1000, 99999).ToString().PadLeft(7, '0');
            var tuConf = rand.Next(1000, 99999).ToString().PadLeft(7, '0');
            // For example, a draw of 842 gives "100200000842", always 12 characters.
            var receiverIn = "100200" + rand.Next(100, 99999).ToString().PadLeft(6, '0');

            // Gives whole hundreds from 5,000 to 97,900.
            int amount = rand.Next(50, 980) * 100;

            // A single pass; i is 0 and only adds a trailing 0 to the file suffix.
            for (int i = 0; i < 1; i++)
            {
                string cr = XmlBuilderCamt054.GenerateInCreditConf(bank, orginatorIn, amount, settlementAccount.Number, DateTime.Now, tuConf);
                string inwardXml = XMLBuilder008.GenerateXmlInward(bank, orginatorIn, amount, receiverIn, DateTime.Now, "055272683", bankRt, Application);
                // D and T are not date format specifiers, so they are copied literally: D, date
                // digits, -T, time digits and an underscore, then a number from 1000 to 9989 and
                // i.
                string inCount = DateTime.Now.ToString("DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + i;

                // Both files share inCount, so a credit confirmation and its inward message can be
                // matched by name.
                File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_InCrConf_" + inCount + ".xml"), cr);
                File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_Inward_" + inCount + ".xml"), inwardXml);
            }

            ShowMessage(true, "Sample Inward message generated");
        }

        protected void idBank_OnClick(object sender, EventArgs e)
        {
            var accounts = _outRepo.DB.BankAccounts.ToList();
            var settlementAccount = accounts.FirstOrDefault(a => a.AcType == Constants.Settlement && a.Currency == Currency.BDT.ToString());

            if (settlementAccount == null)
                throw new Exception("Settlement A/C not found");

            int bankIndex = rand.Next(OtherBanks.Count());
            if (OtherBanks[bankIndex] == Settings.GetOwnBankCode())
                bankIndex = 0;

            var bank = OtherBanks[bankIndex];
            var bankRt = OtherBanksRt[bankIndex];

            // Padded to 8 here rather than 7, so 4521 becomes "00004521".
            var orginatorIn = rand.Next(1000, 99999).ToString().PadLeft(8, '0');
            var tuConf = rand.Next(1000, 99999).ToString().PadLeft(8, '0');
            // The bank code plus a fixed suffix, for example "010BDT000000123".
            var receiverIn = bank + "BDT000000123";

            // Whole thousands from 50,000 to 979,000.
            int amount = rand.Next(50, 980) * 1000;

            for (int i = 0; i < 1; i++)
            {
                string cr = XmlBuilderCamt054.GenerateInCreditConf(bank, orginatorIn, amount, settlementAccount.Number, DateTime.Now, tuConf);
                // Unlike the customer inward message, this one also takes the settlement account
                // number.
                string inwardBankXml = XMLBuilder009.GenerateXmlInward(bank, orginatorIn, settlementAccount.Number, receiverIn, amount, "055272683", bankRt, Application);
                string inCount = DateTime.Now.ToString("DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + i;

                File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_InBankCrConf_" + inCount + ".xml"), cr);
                File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_InwardBank_" + inCount + ".xml"), inwardBankXml);
            }

            ShowMessage(true, "Sample Inward message (Bank) generated");
        }

        protected void idOut_OnClick(object sender, EventArgs e)
        {
            for (var i = 0; i < 1; i++)
            {
                var item = new EdrOut();

                var bankDetails = Application["bank_details"];
                // The application-level dictionary is keyed by bank code; a missing own code
                // throws KeyNotFoundException outside any try, and the routing number must be at
                // least three characters for Substring.
                var ownBank = ((System.Collections.Generic.Dictionary<string, Core.DAL.Entities.BankDetail>)bankDetails)[Settings.GetOwnBankCode()].RoutingNo.Substring(0, 3);

                var serviceLevel = "0011";
                // Customer, so the names below come from the sample lists whenever the enum
                // comparison holds.
                var localInstrument = LocalInstrumentEnum.Customer;

                item.ItemType = (int)ItemType.Outward;
                item.Status = (int)TransactionStatus.Submitted;
                // Any of the six routing numbers, drawn independently of the own bank.
                item.OtherBranch = OtherBanksRt[rand.Next(OtherBanksRt.Count())]; // contain 9 digit sort code
                // Whole hundreds from 1,000 to 8,900.
                item.Amount = rand.Next(10, 90) * 100;
                item.Currency = Currency.BDT.ToString();
                item.CreationDate = DateTime.Now;
                item.SettlementDate = DateTime.Now;
                // Both enum values are formatted as four-digit strings, so the comparison holds
                // when their numeric values are equal; otherwise the name is "N/A".
                item.ReceiverName = ((int)localInstrument).ToString("D4") == ((int)TransactionTypeRtgs.Customer).ToString("D4") ? Recvers[rand.Next(Recvers.Count())] : "N/A";

                // "D" gives the enum's numeric value, padded to three digits; a value of 5 would
                // become "005".
                item.CategoryPurpose = TransactionCodeRtgs.Commercial.ToString("D").PadLeft(3, '0');
                item.ServiceLevel = serviceLevel;
                item.LocalInstrument = (int)localInstrument;

                item.OwnBranch = OwrBranchId[0];
                // For example, a draw of 4821 gives "00120004821".
                item.ReceiverAccount = "0012000" + rand.Next(1000, 9999).ToString("D4");

                item.SenderName = ((int)localInstrument).ToString("D4") == ((int)TransactionTypeRtgs.Customer).ToString("D4") ? Senders[rand.Next(Senders.Count())] : "N/A";
                // The branch code, "000" and four digits, for example "00200004821".
                item.SenderAccount = OwrBranch[0] + "000" + rand.Next(1000, 9999).ToString("D4");

                item.AdviceNo = 1;
                item.MakerName = UserName;
                item.Purpose = "Test";

                // A null result means the repository did not create the item, which is turned into
                // an exception.
                var edrOut = _outRepo.CreateEdrOutward(item, ownBank);

                if (edrOut == null)
                    throw new Exception("Item Creation Failed.");
            }

            ShowMessage(true, "One Outward Item Generated.");
        }

        protected void idOutStatus_OnClick(object sender, EventArgs e)
        {
            try
            {
                // An empty selection makes Convert.ToInt64 throw FormatException, which the catch
                // below shows in the panel.
                var edrBatchOut = _outRepo.GetEdrBatchOutById(Convert.ToInt64(ddlOutId.SelectedValue));

                // The drop-down also lists Created items, but only an item in Sent status gets a
                // response.
                if (edrBatchOut == null || edrBatchOut.Status != (int)TransactionStatus.Sent)
                    throw new Exception("'Sent' Item Not Found with Id:" + ddlOutId.SelectedValue);

                var msg = "";
                var ilfCreditConf = "";

                // Kept as a query, so each FirstOrDefault below runs its own database lookup.
                var accounts = _outRepo.DB.BankAccounts;

                // ERRC is matched as a literal; the other branches compare against
                // TransactionGroupStatus3Code names. A value matching no branch leaves msg empty.
                if (ddlOutStatus.SelectedValue == "ERRC")
                {
                    msg = XmlBuilderCamt025.GenerateXmlForOut(edrBatchOut, rand.Next(10, 99999));
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.ACSP.ToString())
                {
                    var settlementAccount = accounts.FirstOrDefault(a => a.AcType == Constants.Settlement && a.Currency == edrBatchOut.Currency);
                    if (settlementAccount == null)
                        throw new Exception("Settlement A/C not found");
                    msg = XmlBuilderCamt054.GenerateOutResponse(edrBatchOut, rand.Next(10, 99999), settlementAccount.Number);

                    var ilfAccount = accounts.FirstOrDefault(a => a.AcType == Constants.ILF && a.Currency == edrBatchOut.Currency);

                    // A second, ILF credit confirmation is built only when the batch was paid into
                    // the ILF account.
                    if (ilfAccount != null && edrBatchOut.ReceiverAccount == ilfAccount.Number)
                    {
                        ilfCreditConf = XmlBuilderCamt054.GenerateIlfCrConf(edrBatchOut, rand.Next(10, 99999), ilfAccount.Number);
                    }
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.PART.ToString())
                {
                    // Each group status is paired with one individual status code for the
                    // generated message.
                    msg = XmlBuilder002.GenerateXml(edrBatchOut, rand.Next(10, 99999), TransactionGroupStatus3Code.PART,
                        TransactionIndividualStatus3Code.NorChc);
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.RJCT.ToString())
                {
                    msg = XmlBuilder002.GenerateXml(edrBatchOut, rand.Next(10, 99999), TransactionGroupStatus3Code.RJCT,
                        TransactionIndividualStatus3Code.Rsnd);
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.ACWP.ToString())
                {
                    msg = XmlBuilder002.GenerateXml(edrBatchOut, rand.Next(10, 99999), TransactionGroupStatus3Code.ACWP,
                        TransactionIndividualStatus3Code.CanReq);
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.ACWC.ToString())
                {
                    msg = XmlBuilder002.GenerateXml(edrBatchOut, rand.Next(10, 99999), TransactionGroupStatus3Code.ACWC,
                        TransactionIndividualStatus3Code.CanCom);
                }
                else if (ddlOutStatus.SelectedValue == TransactionGroupStatus3Code.CANC.ToString())
                {
                    msg = XmlBuilder002.GenerateXml(edrBatchOut, rand.Next(10, 99999), TransactionGroupStatus3Code.CANC,
                        TransactionIndividualStatus3Code.OthRsn);
                }


                // The leading underscore in the format gives a double underscore after the prefix;
                // the EdrOutId at the end ties the file to its item.
                var timex = DateTime.Now.ToString("_DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + "_" + edrBatchOut.EdrOutId;
                var xmlFile1 = "RTGS_OutResp_" + timex + ".xml";
                File.WriteAllText(Path.Combine(_pathInwardSample, xmlFile1), msg);
                // Only the ACSP path can fill ilfCreditConf; both files share timex.
                if (!string.IsNullOrWhiteSpace(ilfCreditConf))
                {
                    var xmlFile2 = "RTGS_ILF_Cr_Conf_" + timex + ".xml";
                    File.WriteAllText(Path.Combine(_pathInwardSample, xmlFile2), ilfCreditConf);
                }

                ShowMessage(true, "Response generated: " + xmlFile1);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void idInRet_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Takes the first item settled today that has no EdrOutReturn yet.
                var item = _outRepo.GetOutwardItemsByStatusAndDate((int)TransactionStatus.Settled, DateTime.Now, DateTime.Now, 0)
                    .FirstOrDefault(a => a.EdrOutReturn == null);

                if (item == null)
                    throw new Exception("No 'Completed but Not Returned' Item Found for Today");

                // Application is passed through to the builder.
                var msg = XmlBuilder004.GenerateXmlInRet(item, Application);
                var file = "RTGS_InRet_" + DateTime.Now.ToString("_DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + "_" + item.EdrOutId + ".xml";
                File.WriteAllText(Path.Combine(_pathInwardSample, file), msg);

                ShowMessage(true, "Inward Return Generated generated: " + file);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void btnDitectDebit_OnClick(object sender, EventArgs e)
        {
            try
            {
                var accounts = _outRepo.DB.BankAccounts;

                var settlementAccount = accounts.FirstOrDefault(a => a.AcType == Constants.Settlement && a.Currency == Currency.BDT.ToString());

                if (settlementAccount == null)
                    throw new Exception("Settlement A/C not found");
                
                var orginatorIn = rand.Next(1000, 99999).ToString().PadLeft(8, '0');
                int amount = rand.Next(50, 980) * 1000;

                for (int i = 0; i < 1; i++)
                {
                    // Only a debit confirmation on the settlement account is written; no matching
                    // credit file is produced.
                    var ccr = XmlBuilderCamt054.GenerateInDebitConf(orginatorIn, amount, settlementAccount.Number, DateTime.Now);
                    var inCount = DateTime.Now.ToString("DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + i;

                    File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_DirDrConf_" + inCount + ".xml"), ccr);
                }

                ShowMessage(true, "Sample Direct Debit generated");
            }
            catch (Exception ex)
            {
                // FullMessage is used here rather than Message as in the handlers above.
                ShowMessage(true, ex.FullMessage());
            }
        }

        protected void btnIlfIn_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Fixed institution code used for the credit side.
                var inst = "025";

                var orginatorIn = rand.Next(1000, 99999).ToString().PadLeft(8, '0');
                var tuConf = rand.Next(1000, 99999).ToString().PadLeft(8, '0');

                var accounts = _outRepo.DB.BankAccounts;

                var ilfAccount = accounts.FirstOrDefault(a => a.AcType == Constants.ILF && a.Currency == Currency.BDT.ToString());
                
                var settlementAccount = accounts.FirstOrDefault(a => a.AcType == Constants.Settlement && a.Currency == Currency.BDT.ToString());

                if (ilfAccount == null || settlementAccount == null)
                    throw new Exception("ILF or Settlement account not found");

                int amount = rand.Next(50, 980) * 1000;

                for (int i = 0; i < 1; i++)
                {
                    // The debit on the ILF account and the credit on the settlement account share
                    // the originator and amount, so the two files form a pair.
                    var dr = XmlBuilderCamt054.GenerateInDebitConf(orginatorIn, amount, ilfAccount.Number, DateTime.Now);
                    var cr = XmlBuilderCamt054.GenerateInCreditConf(inst, orginatorIn, amount, settlementAccount.Number, DateTime.Now, tuConf);
                    var inCount = DateTime.Now.ToString("DyyyyMMdd-THHmmss_") + rand.Next(1000, 9990) + i;

                    File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_ILFDrConf_" + inCount + ".xml"), dr);
                    File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_ILFCrConf_" + inCount + ".xml"), cr);
                }

                ShowMessage(true, "Sample ILF message generated");
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.FullMessage());
            }
        }

        protected void btnMessage_OnClick(object sender, EventArgs e)
        {
            // Chosen before the try, and unlike idtest and idBank this pick is not checked against
            // the own bank code.
            var bank = OtherBanks[rand.Next(OtherBanks.Count())];

            try
            {
                // Looks the bank up in the application's bank list; an unknown code gives null and
                // the message below.
                var ledger = WebUtilities.GetBankDetailFromAppBankList(System.Web.HttpContext.Current.Application, bank);

                if (ledger == null)
                    throw new Exception("Receiver Bank Info Not Found");

                // The same sequence number goes into the transaction id and the file name.
                var seq = _outRepo.GetNextSeq();
                var txid = DALUtilities.GetTxId(ledger, DateTime.Now, seq.ToString());
                var xmlMsg = XmlBuilderCamt998.GenerateMessage(true, txid, bank, "Incoming Test Message from " + bank, Application);

                File.WriteAllText(Path.Combine(_pathInwardSample, "RTGS_In_Mess_" + seq + ".xml"), xmlMsg);

                ShowMessage(true, "Sample Inward Message generated");
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.FullMessage());
            }
        }
    }
}
