namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.Utilities;

    /// <summary>
    /// Messages: head office to branches (BranchMessages), bank to bank (RtgsMessages), requests to
    /// the RTGS system (ReqResponses) and the settlement (balance) reports.
    /// A message to "All" branches is stored for the default (head-office) branch of the bank; every
    /// branch sees those.
    /// </summary>
    public class MessageRepository : RepositoryBase
    {
        /// <summary>Branch messages from from (inclusive) to toExclusive; branch 0 = all branches.</summary>
        public int GetMessageCount(long branchId, DateTime from, DateTime toExclusive, string ownBankCode)
        {
            Begin();
            return BranchMessagesFor(branchId, from, toExclusive, ownBankCode).Count();
        }

        /// <summary>
        /// Reads the STP log parsing output: a text file whose first line is the count and second
        /// line the time. Both stay as they are when the file is missing.
        /// </summary>
        public void GetStpParseOutput(string path, ref string count, ref string time)
        {
            Begin();
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    Fail("STP output not found.");
                    return;
                }
                var lines = File.ReadAllLines(path);
                if (lines.Length > 0) count = lines[0].Trim();
                time = lines.Length > 1 ? lines[1].Trim() : File.GetLastWriteTime(path).ToString("dd-MM-yyyy HH:mm:ss");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Bank-to-bank messages created from from up to to (exclusive; to == from means that whole
        /// day), newest first. inward / outward choose the received and the sent ones.
        /// </summary>
        public List<RtgsMessage> GetMessages(DateTime from, DateTime to, bool inward, bool outward)
        {
            Begin();
            var end = to > from ? to : from.Date.AddDays(1);
            return DB.RtgsMessages
                .Where(a => a.CreationTime >= from && a.CreationTime < end)
                .Where(a => (inward && a.IsInward) || (outward && !a.IsInward))
                .OrderByDescending(a => a.CreationTime)
                .ToList();
        }

        /// <summary>Stores a bank-to-bank message (receiver = first 4 letters of its BIC).</summary>
        public void InsertMessage(string receiverSwift4, string text, string txId, bool isInward, DateTime time)
        {
            Begin();
            try
            {
                DB.RtgsMessages.Add(new RtgsMessage
                {
                    OtherBank = receiverSwift4,
                    Text = text,
                    TransactionId = txId,
                    IsInward = isInward,
                    CreationTime = time
                });
                DB.SaveChanges();
                Done("Message Saved.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Records a request sent to the RTGS system (its response comes later).</summary>
        public void AddReqResponse(string msgId, short type)
        {
            Begin();
            try
            {
                DB.ReqResponses.Add(new ReqResponse { MessageId = msgId, ReqType = type, CreationTime = DateTime.Now });
                DB.SaveChanges();
                Done("Request Saved.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Business day requests of the day that have a response, newest first; of the user's bank (the message id begins with its code).</summary>
        public List<ReqResponse> GetLastSettResponse(DateTime date)
        {
            Begin();
            var start = date.Date;
            var end = start.AddDays(1);
            var type = (short)DALUtilities.OutwardReqType.BusinessDay;
            var bank = OwnBank ?? "";
            return DB.ReqResponses
                .Where(a => a.ReqType == type && a.CreationTime >= start && a.CreationTime < end && a.Response != null
                            && a.MessageId.StartsWith(bank))
                .OrderByDescending(a => a.CreationTime)
                .ToList();
        }

        /// <summary>
        /// The latest balance report of each own account for the day, with the account's currency and
        /// number (Id is the report's id, for GetBankAccEntries).
        /// </summary>
        public IEnumerable<object> GetBankAccBalance(DateTime date)
        {
            Begin();
            var day = date.Date;
            var balances = DB.BankAccountBalance052.Where(a => a.DateBalance == day).ToList()
                .GroupBy(a => a.AccId)
                .Select(g => g.OrderByDescending(a => a.CreationTime).First())
                .ToList();
            var accounts = DB.BankAccounts.ToList();
            return (from b in balances
                    join acc in accounts on b.AccId equals acc.Id
                    orderby acc.Currency, acc.Number
                    select new
                    {
                        b.Id,
                        b.AccId,
                        acc.Currency,
                        acc.Number,
                        acc.AcType,
                        b.DateBalance,
                        b.CreationTime,
                        AmountOPBD = b.AmountOPBD ?? 0,
                        AmountCLBD = b.AmountCLBD ?? 0,
                        CrAmount = b.CrAmount ?? 0,
                        b.CrCount,
                        DrAmount = b.DrAmount ?? 0,
                        b.DrCount
                    }).ToList<object>();
        }

        /// <summary>Entries of a balance report.</summary>
        public List<BankAccountEntry052> GetBankAccEntries(long id)
        {
            Begin();
            return DB.BankAccountEntry052.Where(a => a.BalanceId == id).OrderBy(a => a.EntryTime).ToList();
        }

        /// <summary>Sends a message to each of the branches (the default branch = all branches).</summary>
        public bool addNewMessage(string subject, string body, List<long> branchIds)
        {
            Begin();
            try
            {
                var branches = DB.Branches.Where(a => branchIds.Contains(a.BranchId)).ToList();
                if (branches.Count == 0)
                {
                    Fail("No branch selected.");
                    return false;
                }
                foreach (var branch in branches)
                {
                    DB.BranchMessages.Add(new BranchMessage
                    {
                        BranchId = branch.BranchId,
                        BankCode = branch.BankCode,
                        Subject = subject,
                        Message = body,
                        CreationDate = DateTime.Now
                    });
                }
                DB.SaveChanges();
                Done("Message sent.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        /// <summary>Branch messages of the period, newest first; branch 0 = all branches.</summary>
        public List<BranchMessage> readAllCurrentMessage(long branchId, DateTime from, DateTime toExclusive, string ownBankCode)
        {
            Begin();
            return BranchMessagesFor(branchId, from, toExclusive, ownBankCode)
                .OrderByDescending(a => a.CreationDate).ToList();
        }

        /// <summary>Nothing to upgrade: the message tables are made by db/schema.sql.</summary>
        public void upgradeTable(long branchId, string ownBankCode)
        {
            Begin();
            Done("done");
        }

        private IQueryable<BranchMessage> BranchMessagesFor(long branchId, DateTime from, DateTime toExclusive, string ownBankCode)
        {
            var defaultBranch = GetNew<BranchRepo>(DB).GetDefaultBranch(ownBankCode);
            var allId = defaultBranch == null ? 0 : defaultBranch.BranchId;
            return DB.BranchMessages.Where(a => a.BankCode == ownBankCode
                                                && a.CreationDate >= from && a.CreationDate < toExclusive
                                                && (branchId == 0 || a.BranchId == branchId || a.BranchId == allId));
        }
    }
}
