/*
 * Renders a dashboard for the own bank and handles one postback action. On every request it builds
 * the status links from the own bank code, then fills counts, net summaries, last-received times
 * and per-currency settlement balances through a fixed series of Load helpers. The four
 * repositories created in the constructor all share the message repository's DB, so every query in
 * a request goes through that one context. SendCamt060 runs after Page_Load when a per-currency
 * button is clicked: it builds a message id and a camt.060 XML request, records the request,
 * writes the file to the outward folder and, when enabled, uploads it over FTP.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Core.Builder;
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb
{
    public class About : SecuredPage
    {
        /// <summary>
        /// ASP.NET fills these fields from the markup controls with matching IDs, so renaming a
        /// field needs the same change to the control ID in the .aspx, or the helpers that set it
        /// will fail on null.
        /// </summary>
        protected Label lblHeader;
        protected Label lbMessage;
        protected GridView gvBalance;
        protected Label LabelNetDate;
        protected Label LabelNetAmount;
        protected GridView gridviewItems;
        protected Label LabelNetIlfDate;
        protected Label LabelNetIlf;
        protected Label LabelNetIlfU;
        protected Label LabelNetIlfE;
        protected Label LabelNetIlfJ;
        protected Label LabelNetIlfG;
        protected HyperLink linkReadySend;
        protected HyperLink linkSent;
        protected HyperLink linkSentFailed;
        protected HyperLink linkSentAck;
        protected HyperLink linkSentNak;
        protected HyperLink linkFutureDated;
        protected HyperLink linkPending;
        protected HyperLink linkProcessing;
        protected HyperLink linkCancelled;
        protected HyperLink linkRejected;
        protected HyperLink linkORNotComp;
        protected HyperLink linkIlfNotComp;
        protected Label lbInRecvTime;
        protected Label lbInRetRecvTime;
        protected Label lbInDirDr;
        protected Label lbTxtMessage;
        protected Label lblStpCount;
        protected Label lblStpTime;
        protected Label Label1;
        protected HyperLink linkSendOutward;
        protected HyperLink linkSendReturn;
        protected HyperLink linkOutStatus;
        protected HyperLink linkInStatus;
        protected Panel panelBach;
        protected Label Label2;
        protected Label lbEftNet;

        /// <summary>
        /// Created in a field initializer, which runs before the constructor body, so its DB
        /// already exists when the other repositories are given it.
        /// </summary>
        private MessageRepository messageRepository = new MessageRepository();

        private ReportRepository reportRepository;

        private InwardTransRepo inwardTransRepo;

        private OutwardTransRepo outwardTransRepo;

        private BranchRepo branchRepo;

        /// <summary>
        /// Hands the one DB instance to each repository, so all queries on this page share a single
        /// context.
        /// </summary>
        protected About()
        {
            reportRepository = new ReportRepository { DB = messageRepository.DB };
            inwardTransRepo = new InwardTransRepo { DB = messageRepository.DB };
            outwardTransRepo = new OutwardTransRepo { DB = messageRepository.DB };
            branchRepo = new BranchRepo { DB = messageRepository.DB };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each outward status link targets an ItemStatus page whose name ends with the own
            // bank code. With code "ABC" and Sent, for example, this gives
            // "/Outward/ItemStatusABC.aspx?type=<Financial as int>&status=<Sent as int>".
            // LoadOutwardSummary sets the link texts later.
            linkSent.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.Sent);

            linkSentFailed.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.SentFailed);

            linkSentAck.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.SentAcknowledged);

            linkSentNak.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.SentNotAcknowledged);

            linkRejected.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.Rejected);

            linkReadySend.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.ReadyToSend);

            linkProcessing.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.InProcess);

            linkPending.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.Pending);

            linkFutureDated.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.InActive);

            linkCancelled.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx?type={1}&status={2}", Settings.GetOwnBankCode(), (int)ItemType.Financial, (int)OutItemStatus.Cancelled);

            // The placeholders are used out of order: {1}, the ILF type number, fills type, and
            // {0}, Constants.NotCompleted, fills status. Unlike the outward links, this page name
            // carries no bank code.
            linkIlfNotComp.NavigateUrl = String.Format("/Inward/IlfStatus.aspx?type={1}&status={0}", Constants.NotCompleted, (int)ItemType.ILF);

            // Counts messages for the page's BranchId from the start of the day seven days ago up
            // to the start of tomorrow. Appending "" turns the count into text.
            lbMessage.Text = messageRepository.GetMessageCount(BranchId, DateTime.Now.Date.AddDays(-7), DateTime.Now.Date.AddDays(1), Settings.GetOwnBankCode()) + "";

            // When no STP output setting is configured, both STP labels keep their markup text.
            if (Settings.StpLogParsingOutput != String.Empty)
            {
                String stpTime = "", stpCount = "";
                // Both ref strings start empty and are filled by the repository from the
                // configured output.
                messageRepository.GetStpParseOutput(Settings.StpLogParsingOutput, ref stpCount, ref stpTime);

                lblStpCount.Text = stpCount;
                lblStpTime.Text = stpTime;
            }

            // No IsPostBack check is made, so these queries run on every request, including the
            // postback that ASP.NET dispatches to SendCamt060 after Page_Load. LoadSummary sets
            // linkSendOutward's text and LoadOutRetSummary sets linkORNotComp's text; the URLs for
            // both are assigned below.
            LoadSummary();
            LoadOutwardSummary(0);
            LoadIlfSummary(0);
            LoadOutRetSummary(0);
            LoadBalances();
            linkSendOutward.NavigateUrl = String.Format("/Outward/SendItem{0}.aspx", Settings.GetOwnBankCode());
            linkORNotComp.NavigateUrl = String.Format("/Inward/ItemStatus{0}.aspx?type={1}&status=not", Settings.GetOwnBankCode(), (int)ItemType.OR);
            linkOutStatus.NavigateUrl = String.Format("/Outward/ItemStatus{0}.aspx", Settings.GetOwnBankCode());
            linkInStatus.NavigateUrl = String.Format("/Inward/ItemStatus{0}.aspx", Settings.GetOwnBankCode());

            LoadBachSummary();
        }

        /// <summary>
        /// The panel is hidden unless Settings.ShowBachSummary is set. When shown, it displays the
        /// EFT settlement text for the own bank at the current time.
        /// </summary>
        private void LoadBachSummary()
        {
            if (Settings.ShowBachSummary)
            {
                panelBach.Visible = true;
                // This repository is created on its own rather than with the shared DB used by the
                // other repositories.
                BachRepo repo = new BachRepo();
                lbEftNet.Text = repo.GetEftSettlement(Settings.GetOwnBankCode(), DateTime.Now);
            }
            else
            {
                panelBach.Visible = false;
            }
        }

        private void LoadBalances()
        {
            // ToList loads every bank account. Each currency's account is then picked in memory as
            // the first one of type S, so if two settlement accounts share a currency only the
            // first in list order counts.
            var accounts = messageRepository.DB.BankAccounts.ToList();

            var bdtAcc = accounts.FirstOrDefault(a => a.Currency == Currency.BDT.ToString() && a.AcType == SettAccType.S.ToString());
            var usdAcc = accounts.FirstOrDefault(a => a.Currency == Currency.USD.ToString() && a.AcType == SettAccType.S.ToString());
            var eurAcc = accounts.FirstOrDefault(a => a.Currency == Currency.EUR.ToString() && a.AcType == SettAccType.S.ToString());
            var jpyAcc = accounts.FirstOrDefault(a => a.Currency == Currency.JPY.ToString() && a.AcType == SettAccType.S.ToString());
            var gbpAcc = accounts.FirstOrDefault(a => a.Currency == Currency.GBP.ToString() && a.AcType == SettAccType.S.ToString());

            DateTime today = DateTime.Now.Date;

            // A missing account makes the filter use 0 as the account id. Only rows whose
            // DateBalance equals today's midnight value match, and among those the row with the
            // latest CreationTime is used.
            var bdtBalance = messageRepository.DB.BankAccountBalance052
                .Where(a => a.AccId == (bdtAcc == null ? 0 : bdtAcc.Id) && a.DateBalance == today)
                .OrderByDescending(a => a.CreationTime).FirstOrDefault();

            var usdBalance = messageRepository.DB.BankAccountBalance052
                .Where(a => a.AccId == (usdAcc == null ? 0 : usdAcc.Id) && a.DateBalance == today)
                .OrderByDescending(a => a.CreationTime).FirstOrDefault();

            var eurBalance = messageRepository.DB.BankAccountBalance052
                .Where(a => a.AccId == (eurAcc == null ? 0 : eurAcc.Id) && a.DateBalance == today)
                .OrderByDescending(a => a.CreationTime).FirstOrDefault();

            var jpyBalance = messageRepository.DB.BankAccountBalance052
                .Where(a => a.AccId == (jpyAcc == null ? 0 : jpyAcc.Id) && a.DateBalance == today)
                .OrderByDescending(a => a.CreationTime).FirstOrDefault();

            var gbpBalance = messageRepository.DB.BankAccountBalance052
                .Where(a => a.AccId == (gbpAcc == null ? 0 : gbpAcc.Id) && a.DateBalance == today)
                .OrderByDescending(a => a.CreationTime).FirstOrDefault();

            var balances = new System.Collections.Generic.List<Core.DAL.Entities.BalanceRow>();

            // ?? binds tighter than ?:, so each amount reads "no row gives 0, otherwise the
            // nullable value or 0". For example, a row with AmountOPBD null and AmountCLBD 500
            // gives OpBl 0 and CurrBl 500. Counts are copied without ??, and a currency with no
            // data still gets a row of zeros, so the grid gets five rows in BDT, USD, EUR, JPY,
            // GBP order.
            balances.Add(new Core.DAL.Entities.BalanceRow { Currency = Currency.BDT.ToString(), OpBl = bdtBalance == null ? 0 : bdtBalance.AmountOPBD ?? 0, CurrBl = bdtBalance == null ? 0 : bdtBalance.AmountCLBD ?? 0, CrAmount = bdtBalance == null ? 0 : bdtBalance.CrAmount ?? 0, CrCount = bdtBalance == null ? 0 : bdtBalance.CrCount, DrAmount = bdtBalance == null ? 0 : bdtBalance.DrAmount ?? 0, DrCount = bdtBalance == null ? 0 : bdtBalance.DrCount});

            balances.Add(new Core.DAL.Entities.BalanceRow { Currency = Currency.USD.ToString(), OpBl = usdBalance == null ? 0 : usdBalance.AmountOPBD ?? 0, CurrBl = usdBalance == null ? 0 : usdBalance.AmountCLBD ?? 0, CrAmount = usdBalance == null ? 0 : usdBalance.CrAmount ?? 0, CrCount = usdBalance == null ? 0 : usdBalance.CrCount, DrAmount = usdBalance == null ? 0 : usdBalance.DrAmount ?? 0, DrCount = usdBalance == null ? 0 : usdBalance.DrCount});

            balances.Add(new Core.DAL.Entities.BalanceRow { Currency = Currency.EUR.ToString(), OpBl = eurBalance == null ? 0 : eurBalance.AmountOPBD ?? 0, CurrBl = eurBalance == null ? 0 : eurBalance.AmountCLBD ?? 0, CrAmount = eurBalance == null ? 0 : eurBalance.CrAmount ?? 0, CrCount = eurBalance == null ? 0 : eurBalance.CrCount, DrAmount = eurBalance == null ? 0 : eurBalance.DrAmount ?? 0, DrCount = eurBalance == null ? 0 : eurBalance.DrCount});

            balances.Add(new Core.DAL.Entities.BalanceRow { Currency = Currency.JPY.ToString(), OpBl = jpyBalance == null ? 0 : jpyBalance.AmountOPBD ?? 0, CurrBl = jpyBalance == null ? 0 : jpyBalance.AmountCLBD ?? 0, CrAmount = jpyBalance == null ? 0 : jpyBalance.CrAmount ?? 0, CrCount = jpyBalance == null ? 0 : jpyBalance.CrCount, DrAmount = jpyBalance == null ? 0 : jpyBalance.DrAmount ?? 0, DrCount = jpyBalance == null ? 0 : jpyBalance.DrCount});


            balances.Add(new Core.DAL.Entities.BalanceRow { Currency = Currency.GBP.ToString(), OpBl = gbpBalance == null ? 0 : gbpBalance.AmountOPBD ?? 0, CurrBl = gbpBalance == null ? 0 : gbpBalance.AmountCLBD ?? 0, CrAmount = gbpBalance == null ? 0 : gbpBalance.CrAmount ?? 0, CrCount = gbpBalance == null ? 0 : gbpBalance.CrCount, DrAmount = gbpBalance == null ? 0 : gbpBalance.DrAmount ?? 0, DrCount = gbpBalance == null ? 0 : gbpBalance.DrCount});

            gvBalance.DataBindShortcut(balances);
        }

        /// <summary>
        /// Counts today's inward return batches for the branch and shows how many are not both of
        /// type Return and Completed.
        /// </summary>
        private void LoadOutRetSummary(long branchId)
        {
            var inwardItems = inwardTransRepo.GetEdrBatchInReturnByDate(DateTime.Now.Date, branchId);
            int status = (int)InItemStatus.Completed;
            int type = (int)ItemType.Return;
            int complete = inwardItems.Count(a => a.ItemType == type && a.Status == status);
            // Anything not counted as complete is counted here, including items of another type.
            // For example, 5 items with 2 completed returns and 1 completed financial item give 3.
            int notcomplete = inwardItems.Count() - complete;
            linkORNotComp.Text = "Not Completed (" + notcomplete + ")";
        }

        /// <summary>
        /// Shows today's outward items of type ILF that are not completed.
        /// </summary>
        private void LoadIlfSummary(long branchId)
        {
            // DateTime.MaxValue serves as an open upper bound, so items dated from today onward
            // are included.
            var outwardItems = outwardTransRepo.GetOutwardBatchItemsByTypeAndDate((int)ItemType.ILF, DateTime.Now.Date, DateTime.MaxValue, branchId);
            int complete = outwardItems.Count(a => a.Status == (int)OutItemStatus.Completed);
            int notcomplete = outwardItems.Count(a => a.Status != (int)OutItemStatus.Completed);

            linkIlfNotComp.Text = "Not Completed (" + notcomplete + ")";
        }

        /// <summary>
        /// Sets each status link's text to its name and count, using the grouped status counts from
        /// now onward for the branch.
        /// </summary>
        private void LoadOutwardSummary(long branchId)
        {
            var result = outwardTransRepo.GetOutwardStatusSummary(DateTime.Now, DateTime.MaxValue, branchId);

            foreach (var e in result)
            {
                HyperLink cur = null;
                string name = "";
                OutItemStatus status = (OutItemStatus)e.status;
                // Each known status maps to one link. InActive is shown as "Inactive" and
                // InProcess as "In Process", and every other status uses its enum name.
                switch (status)
                {
                    case OutItemStatus.Cancelled:
                        cur = linkCancelled;
                        name = status.ToString();
                        break;
                    case OutItemStatus.InActive:
                        cur = linkFutureDated;
                        name = "Inactive";
                        break;
                    case OutItemStatus.Pending:
                        cur = linkPending;
                        name = status.ToString();
                        break;
                    case OutItemStatus.InProcess:
                        cur = linkProcessing;
                        name = "In Process";
                        break;
                    case OutItemStatus.Rejected:
                        cur = linkRejected;
                        name = status.ToString();
                        break;
                    case OutItemStatus.SentFailed:
                        cur = linkSentFailed;
                        name = status.ToString();
                        break;
                    case OutItemStatus.SentAcknowledged:
                        cur = linkSentAck;
                        name = status.ToString();
                        break;
                    case OutItemStatus.SentNotAcknowledged:
                        cur = linkSentNak;
                        name = status.ToString();
                        break;
                    case OutItemStatus.Sent:
                        cur = linkSent;
                        name = status.ToString();
                        break;
                    case OutItemStatus.ReadyToSend:
                        cur = linkReadySend;
                        name = status.ToString();
                        break;
                }

                // Statuses with no case, such as Completed, leave cur null and are skipped. Links
                // for statuses absent from the result keep their markup text, and if a status
                // appeared twice, the last count would win.
                if (cur != null)
                    cur.Text = name + " (" + e.count + ")";
            }
        }

        /// <summary>
        /// Fills the net financial and ILF figures, the combined summary grid, the latest receive
        /// times and the ready and waiting counts for the present moment.
        /// </summary>
        private void LoadSummary()
        {
            DateTime date = DateTime.Now;
            decimal netAmount;
            var result = reportRepository.GetSummary(date, Settings.GetOwnBankCode(), 0, out netAmount);
            // "N" uses the current culture with two decimals, so under en-US 1234567.5 shows as
            // "1,234,567.50".
            LabelNetAmount.Text = netAmount.ToString("N");
            LabelNetDate.Text = string.Format("Summary on {0}", date.ToString("dd-MM-yyyy"));

            decimal netIlf, netIlfU, netIlfE, netIlfJ, netIlfG;
            // One net figure is returned per currency, and each is shown with its currency code
            // appended.
            var ilfResult = reportRepository.GetSummaryIlf(date, Settings.GetOwnBankCode(), 0, out netIlf, out netIlfU, out netIlfE, out netIlfJ, out netIlfG);

            LabelNetIlf.Text = netIlf.ToString("N") + " BDT";
            LabelNetIlfU.Text = netIlfU.ToString("N") + " USD";
            LabelNetIlfE.Text = netIlfE.ToString("N") + " EUR";
            LabelNetIlfJ.Text = netIlfJ.ToString("N") + " JPY";
            LabelNetIlfG.Text = netIlfG.ToString("N") + " GBP";

            LabelNetIlfDate.Text = "Net ILF";

            // Each set is sorted by Order before Union joins them, and Union drops elements that
            // are equal under the element type's default equality.
            gridviewItems.DataBindShortcut(result.OrderBy(a => a.Order).Union(ilfResult.OrderBy(a => a.Order)));

            var today = date.Date;
            var tomorrow = today.AddDays(1);
            // The range from today inclusive to tomorrow exclusive matches any settlement time
            // during today. Of those batches, only the most recently created one is used.
            var fin = inwardTransRepo.GetEdrBatchIns().Where(a => a.ItemType == (int)ItemType.Financial && a.SettlementDate >= today && a.SettlementDate < tomorrow).OrderByDescending(a => a.CreationDate).FirstOrDefault();
            var ilf = inwardTransRepo.GetEdrBatchIns().Where(a => a.ItemType == (int)ItemType.ILF && a.SettlementDate >= today && a.SettlementDate < tomorrow).OrderByDescending(a => a.CreationDate).FirstOrDefault();
            // This lookup reads outward items of type Return and fills the label for received returns.
            var edrOut = outwardTransRepo.GetEdrOuts().Where(a => a.ItemType == (int)ItemType.Return && a.SettlementDate >= today && a.SettlementDate < tomorrow).OrderByDescending(a => a.CreationDate).FirstOrDefault();

            // Only the first message returned for today is read, and only for its CreationTime.
            var textMessage = messageRepository.GetMessages(today, today, true, false).FirstOrDefault();

            // Each label shows "Never" when its lookup found nothing, and otherwise the creation
            // time with seconds.
            lbInRecvTime.Text = fin == null ? "Never" : fin.CreationDate.ToString("dd-MM-yyyy HH:mm:ss");
            lbInRetRecvTime.Text = edrOut == null ? "Never" : edrOut.CreationDate.ToString("dd-MM-yyyy HH:mm:ss");
            lbInDirDr.Text = ilf == null ? "Never" : ilf.CreationDate.ToString("dd-MM-yyyy HH:mm:ss");
            lbTxtMessage.Text = textMessage == null ? "Never" : textMessage.CreationTime.ToString("dd-MM-yyyy HH:mm:ss");

            // Counts today's financial outward items in the ReadyToSend status, with 0 passed as
            // the branch argument.
            var readyItems = outwardTransRepo.GetOutItemsByBrStatusLimit(DateTime.Now.Date, 0, (short)OutItemStatus.ReadyToSend, (short)ItemType.Financial);
            int count = readyItems.Count();
            linkSendOutward.Text = "Send Outward & ILF (" + count + ")";

            // Counts inward financial items in the WaitingToSend status, with 0 passed as the
            // branch argument.
            count = inwardTransRepo.InwardItemsByTypeStatusBranch(0, ItemType.Financial, InItemStatus.WaitingToSend).Count();
            linkSendReturn.Text = "Send Outward Reverse (" + count + ")";
        }

        /// <summary>
        /// The sender is a LinkButton whose parent also holds a HiddenField named hdCurrency. That
        /// field's value picks the currency for the request.
        /// </summary>
        protected void SendCamt060(object sender, EventArgs e)
        {
            var lb = (LinkButton)sender;

            var currencyStr = ((HiddenField)lb.Parent.FindControl("hdCurrency")).Value;

            // Bank details come from the application-level bank list, and a missing entry for
            // either bank stops the request with an exception before anything is written.
            var boBank = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.BangladeshBank);

            if (boBank == null)
            {
                throw new Exception("Bangladesh Bank Info Not Found");
            }

            var ownBank = WebUtilities.GetBankDetailFromAppBankList(HttpContext.Current.Application, Settings.GetOwnBankCode());

            if (ownBank == null)
            {
                throw new Exception("Own Bank Info Not Found");
            }

            var seq = outwardTransRepo.GetNextSeq();
            // Substring(0, 3) needs a routing number of at least three characters and throws
            // otherwise.
            var head = ownBank.RoutingNo.Substring(0, 3);

            // The id is three routing digits, then the six-digit date, then the sequence padded to
            // seven characters. For example, routing "123…" with sequence "42" gives "123" +
            // ddMMyy + "0000042", which is 16 characters. PadLeft never truncates, so a longer
            // sequence makes the id longer.
            var msgId = head + DateTime.Now.ToString("ddMMyy") +
                        seq.PadLeft(7, '0');

            // select own settlement account by currency
            var dseAcNum = branchRepo.GetOwnAccounts().FirstOrDefault(a => a.Currency == currencyStr && a.AcType == Constants.Settlement && a.BankCode == Settings.GetOwnBankCode()).Number;

            // The certificate is passed only when Settings.SignMessage is on; otherwise null is
            // passed.
            var data = XmlBuilderCamt060.GenerateXml(msgId, currencyStr, dseAcNum, boBank, ownBank, Settings.SignMessage ? WebUtilities.GetOwnCertificate(Application) : null);

            // The request is recorded before the file is written, so a later failure in writing or
            // uploading leaves the record in place.
            messageRepository.AddReqResponse(msgId, (short)FileType.Sent);

            if (messageRepository.IsError)
            {
                throw new Exception(messageRepository.Message);
            }

            const string prefix = "Camt060_";
            // With USD, for example, the name is "Camt060_USD_" plus the yyyyMMddHHmmss timestamp
            // plus ".xml". A second request for the same currency within the same second gets the
            // same name, and WriteAllText replaces that file.
            var fileName = prefix + currencyStr + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml";

            System.IO.File.WriteAllText(System.IO.Path.Combine(Settings.OutwardPath, fileName),
                data);

            // The upload runs only when FtpOn is exactly "1".
            if (Settings.FtpOn.Equals("1"))
            {
                string error;

                // The FTP target joins Settings.Ip and Settings.OutFtp. A null helper means the
                // connection test failed, and its error text is raised.
                var ftpHelper = DALUtilities.TestFtp(System.IO.Path.Combine(Settings.Ip, Settings.OutFtp), Settings.Name,
                    Settings.Pass, out error);

                if (ftpHelper == null)
                {
                    throw new Exception(error);
                }

                if (!FileUtil.UploadFile(ftpHelper, fileName, out error))
                {
                    throw new Exception(error);
                }
            }
        }
    }
}
