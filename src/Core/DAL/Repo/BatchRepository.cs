/*
 * Reads and writes the routing directory, the log of uploaded files, and the inward and outward
 * item views used by the batch and search pages. Each public method calls Begin from
 * RepositoryBase before it touches DB. The two search methods build one IQueryable by stacking
 * optional Where clauses, each added only when its filter is set, then run it once with the newest
 * id first. Both take their day bounds from OutwardTransRepo.DayStart and DayEnd.
 */
namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.Utilities;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Batch uploads (receiving branches, the log of uploaded files) and the transaction search.
    /// </summary>
    public class BatchRepository : RepositoryBase
    {
        /// <summary>The branch (with its bank) of this routing number, or null.</summary>
        public OtherBranch GetRecvBranchName(string routingNo)
        {
            Begin();
            // A null routing number becomes "" so Trim cannot throw, and spaces around an uploaded
            // cell value do not spoil the exact match.
            var rt = (routingNo ?? "").Trim();
            // Include loads Bank in the same query, so callers can read the bank without a second
            // lookup.
            return DB.OtherBranches.Include(a => a.Bank).FirstOrDefault(a => a.RoutingNo == rt);
        }

        /// <summary>The log entry of a file of this name and type already uploaded, or null.</summary>
        public FileLog GetFileLogItem(string fileName, int fileType)
        {
            Begin();
            return DB.FileLogs.FirstOrDefault(a => a.FileName == fileName && a.FileType == fileType);
        }

        public void InsertFileLog(string fileName, int fileType)
        {
            Begin();
            try
            {
                var log = new FileLog { FileName = fileName, FileType = fileType, CreationTime = DateTime.Now };
                DB.FileLogs.Add(log);
                try
                {
                    DB.SaveChanges();
                }
                catch
                {
                    // If the insert fails, detaching the new row keeps this context from trying to
                    // insert it again on a later SaveChanges.
                    DB.Entry(log).State = EntityState.Detached;
                    // The rethrow sends the error to the outer catch, so Done is skipped and Fail
                    // gets the exception.
                    throw;
                }
                Done("File Logged");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Inward items of the type (10 or 11; -1: any), as a list (the grid pages it). A filter is left out when it is empty: from = MinValue (no date;
        /// else the days from..to of SettlementDate), amounts both 0, bankCode "0" (the sending bank), text "".
        /// Names and accounts match in part, names ignoring case.
        /// </summary>
        public List<EdrBatchIn> SearchInwardItems(DateTime from, DateTime to, decimal amountFrom,
            decimal amountTo, string receiverName, string bankCode, string receiverAcc, int type, string senderAcc,
            string senderName)
        {
            Begin();
            // The view rows are only read, so they are not tracked.
            IQueryable<EdrBatchIn> query = DB.EdrBatchIns.AsNoTracking();
            if (type != (int)ItemType.All)
                query = query.Where(a => a.ItemType == type);
            if (from != DateTime.MinValue)
            {
                var start = OutwardTransRepo.DayStart(from);
                // When to is before from, the range becomes the single day of from. For example,
                // from 5 March and to 3 March give DayStart(5 March) to DayEnd(5 March).
                var end = OutwardTransRepo.DayEnd(to < from ? from : to);
                // The lower bound is inclusive and the upper bound is exclusive.
                query = query.Where(a => a.SettlementDate >= start && a.SettlementDate < end);
            }
            // Both bounds apply as soon as either is non-zero, and each is inclusive. For example,
            // 100 and 500 keep items of exactly 100 and exactly 500.
            if (amountFrom != 0 || amountTo != 0)
                query = query.Where(a => a.Amount >= amountFrom && a.Amount <= amountTo);
            if (!string.IsNullOrEmpty(bankCode) && bankCode != "0")
                query = query.Where(a => a.OtherBankCode == bankCode);
            if (!string.IsNullOrEmpty(receiverName))
            {
                var name = receiverName.Trim().ToLower();
                // Both sides are lowered, so the part match ignores case inside the database
                // query.
                query = query.Where(a => a.ReceiverName.ToLower().Contains(name));
            }
            if (!string.IsNullOrEmpty(receiverAcc))
            {
                var acc = receiverAcc.Trim();
                // Accounts are trimmed but not lowered before the part match.
                query = query.Where(a => a.ReceiverAccount.Contains(acc));
            }
            if (!string.IsNullOrEmpty(senderName))
            {
                var name = senderName.Trim().ToLower();
                query = query.Where(a => a.SenderName.ToLower().Contains(name));
            }
            if (!string.IsNullOrEmpty(senderAcc))
            {
                var acc = senderAcc.Trim();
                query = query.Where(a => a.SenderAccount.Contains(acc));
            }
            // Ordering by id puts the most recently stored item first.
            return query.OrderByDescending(a => a.EdrInId).ToList();
        }

        /// <summary>Outward items of the type (-1: any), as a list; the filters as for SearchInwardItems (bankCode: the receiving bank).</summary>
        public List<EdrBatchOut> SearchOutwardItems(DateTime from, DateTime to, decimal amountFrom,
            decimal amountTo, string receiverName, string bankCode, string receiverAcc, int type, string senderAcc,
            string senderName)
        {
            Begin();
            // The filters repeat those of SearchInwardItems, but OtherBankCode here holds the
            // receiving bank.
            IQueryable<EdrBatchOut> query = DB.EdrBatchOuts.AsNoTracking();
            if (type != (int)ItemType.All)
                query = query.Where(a => a.ItemType == type);
            if (from != DateTime.MinValue)
            {
                var start = OutwardTransRepo.DayStart(from);
                var end = OutwardTransRepo.DayEnd(to < from ? from : to);
                // When to is before from, the range again becomes the single day of from.
                query = query.Where(a => a.SettlementDate >= start && a.SettlementDate < end);
            }
            if (amountFrom != 0 || amountTo != 0)
                query = query.Where(a => a.Amount >= amountFrom && a.Amount <= amountTo);
            if (!string.IsNullOrEmpty(bankCode) && bankCode != "0")
                query = query.Where(a => a.OtherBankCode == bankCode);
            if (!string.IsNullOrEmpty(receiverName))
            {
                var name = receiverName.Trim().ToLower();
                query = query.Where(a => a.ReceiverName.ToLower().Contains(name));
            }
            if (!string.IsNullOrEmpty(receiverAcc))
            {
                var acc = receiverAcc.Trim();
                query = query.Where(a => a.ReceiverAccount.Contains(acc));
            }
            if (!string.IsNullOrEmpty(senderName))
            {
                var name = senderName.Trim().ToLower();
                query = query.Where(a => a.SenderName.ToLower().Contains(name));
            }
            if (!string.IsNullOrEmpty(senderAcc))
            {
                var acc = senderAcc.Trim();
                query = query.Where(a => a.SenderAccount.Contains(acc));
            }
            // Ordering by id puts the most recently stored outward item first.
            return query.OrderByDescending(a => a.EdrOutId).ToList();
        }
    }
}
