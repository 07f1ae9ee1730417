namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.DAL.EFTModel;
    using Core.DAL.Entities;
    using Core.Utilities;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Outward items: EdrOut (the table written here), EdrBatchOut (the read-only view with the bank and branch
    /// names), the extra data of an item and the sequence numbers.
    /// Dates: a query "from .. to" takes whole days of SettlementDate, from the start of the first day to the end
    /// of the last one; a "to" of DateTime.MaxValue means no end. Branch 0 means all branches of the user's bank.
    /// Rows of the view are read without tracking, so they always show the rows as stored now.
    /// </summary>
    public class OutwardTransRepo : RepositoryBase
    {
        /// <summary>Name of the counter behind transaction ids and message sequence numbers.</summary>
        private const string SequenceName = "Transaction";

        #region Create / update

        /// <summary>
        /// Stores a new item (the caller's object) with a new TransactionId: the 3 digits of the own bank's
        /// routing number, ddMMyy and a 7-digit sequence number. Returns the item, or null on failure.
        /// </summary>
        public EdrOut CreateEdrOutward(EdrOut item, string ownBankRt)
        {
            Begin();
            try
            {
                item.TransactionId = NewTransactionIds(ownBankRt, 1)[0];
                DB.EdrOuts.Add(item);
                Save(item);
                Done("Item Created: " + item.TransactionId);
                return item;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return null;
            }
        }

        /// <summary>Stores the caller's items together (all or none); their EdrOutId is filled in.</summary>
        public void CreateEdrOutward(List<EdrOut> items, string ownBankRt)
        {
            CreateEdrOutward170(items, ownBankRt);
        }

        /// <summary>
        /// Stores the caller's items together (all or none), with their e-mail addresses, and returns the same
        /// objects with EdrOutId and TransactionId filled in; null on failure.
        /// </summary>
        public List<EdrOut> CreateEdrOutward170(List<EdrOut> items, string ownBankRt)
        {
            Begin();
            try
            {
                if (items == null || items.Count == 0)
                {
                    Fail("No Item to Create");
                    return null;
                }

                var ids = NewTransactionIds(ownBankRt, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    items[i].TransactionId = ids[i];
                }
                DB.EdrOuts.AddRange(items);
                Save(items.ToArray());
                Done(items.Count + " Item(s) Created");
                return items;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return null;
            }
        }

        public void UpdateEdrOut(long id, decimal amount, string currency, int itemType, int status,
            string categoryPurpose, string serviceLevel, int localInstrument, DateTime creationDate,
            DateTime settlementDate, string otherBranch, string receiverAccount, string receiverName, long ownBranch,
            string senderName, string senderAccount, string makerName, string purpose, string remittanceInfo = null)
        {
            Begin();
            try
            {
                var item = Find(id);
                if (item == null) return;

                item.Amount = amount;
                item.Currency = currency;
                item.ItemType = itemType;
                item.Status = status;
                item.CategoryPurpose = categoryPurpose;
                item.ServiceLevel = serviceLevel;
                item.LocalInstrument = localInstrument;
                item.CreationDate = creationDate;
                item.SettlementDate = settlementDate;
                item.OtherBranch = otherBranch;
                item.ReceiverAccount = receiverAccount;
                item.ReceiverName = receiverName;
                item.OwnBranch = ownBranch;
                item.SenderName = senderName;
                item.SenderAccount = senderAccount;
                item.MakerName = makerName;
                item.Purpose = purpose;
                item.RemittanceInfo = remittanceInfo;
                DB.SaveChanges();
                Done("Item Updated");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Changes an ILF return (amount, currency, status, dates, maker).</summary>
        public void UpdateEdrOutIlfReturn(long id, decimal amount, string currency, int status, DateTime creationDate,
            DateTime settlementDate, string makerName)
        {
            Begin();
            try
            {
                var item = Find(id);
                if (item == null) return;

                item.Amount = amount;
                item.Currency = currency;
                item.Status = status;
                item.CreationDate = creationDate;
                item.SettlementDate = settlementDate;
                item.MakerName = makerName;
                DB.SaveChanges();
                Done("Item Updated");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Stores the e-mail addresses of an item. Throws on failure.</summary>
        public void AddOrUpdateEdrOutExtraData(long edrOutId, string senderEmail, string receiverEmail)
        {
            Begin();
            try
            {
                var extra = DB.EdrOutExtras.FirstOrDefault(a => a.EdrOutId == edrOutId);
                if (extra == null)
                {
                    extra = new EdrOutExtra { EdrOutId = edrOutId };
                    DB.EdrOutExtras.Add(extra);
                }
                extra.SenderEmail = senderEmail;
                extra.ReceiverEmail = receiverEmail;
                Save(extra);
                Done("Extra Data Saved");
            }
            catch (Exception ex)
            {
                Fail(ex);
                throw;
            }
        }

        public EdrOutExtra GetEdrOutExtraItemById(long edrOutId)
        {
            Begin();
            return DB.EdrOutExtras.FirstOrDefault(a => a.EdrOutId == edrOutId);
        }

        /// <summary>
        /// Records the maker of each item in its extra data, with the e-mail addresses stored on the item.
        /// </summary>
        public void AddMultipleEdrOutExtraDataForMaker(List<long> edrOutIds, long makerUserId)
        {
            Begin();
            try
            {
                var items = DB.EdrOuts.Where(a => edrOutIds.Contains(a.EdrOutId)).ToList();
                var extras = DB.EdrOutExtras.Where(a => edrOutIds.Contains(a.EdrOutId)).ToList();
                foreach (var item in items)
                {
                    var extra = extras.FirstOrDefault(a => a.EdrOutId == item.EdrOutId);
                    if (extra == null)
                    {
                        extra = new EdrOutExtra { EdrOutId = item.EdrOutId };
                        DB.EdrOutExtras.Add(extra);
                    }
                    extra.MakerUserId = makerUserId;
                    extra.SenderEmail = extra.SenderEmail ?? item.SenderEmail;
                    extra.ReceiverEmail = extra.ReceiverEmail ?? item.ReceiverEmail;
                }
                DB.SaveChanges();
                Done("Extra Data Saved");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Stores the T24 id of the item's parking transfer.</summary>
        public void UpdateEdrOutCbsTxIdParking(long edrOutId, string t24TxId)
        {
            Begin();
            try
            {
                var item = Find(edrOutId);
                if (item == null) return;

                item.CbsTxIdParking = t24TxId;
                DB.SaveChanges();
                Done("T24 Id Saved");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Stores the T24 parking ids of several items (key = TransactionId, value = T24 id). With
        /// saveChanges false the changes wait for the next save of the shared context.
        /// </summary>
        public void UpdateEdrOutCbsTxIdParkingForMultipleItems(Dictionary<string, string> transactionIdToT24Id,
            bool saveChanges)
        {
            Begin();
            try
            {
                var txIds = transactionIdToT24Id.Keys.ToList();
                var items = DB.EdrOuts.Where(a => txIds.Contains(a.TransactionId)).ToList();
                foreach (var item in items)
                {
                    item.CbsTxIdParking = transactionIdToT24Id[item.TransactionId];
                }
                if (saveChanges) DB.SaveChanges();
                Done(items.Count + " T24 Id(s) Saved");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        public void UpdateEdrOutStatusById(long id, OutItemStatus status)
        {
            Begin();
            try
            {
                var item = Find(id);
                if (item == null) return;

                item.Status = (int)status;
                DB.SaveChanges();
                Done("Status Changed to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        public void UpdateEdrOutStatusWithSettDateById(long id, OutItemStatus status, DateTime settlementDate)
        {
            Begin();
            try
            {
                var item = Find(id);
                if (item == null) return;

                item.Status = (int)status;
                item.SettlementDate = settlementDate;
                DB.SaveChanges();
                Done("Status Changed to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        public void UpdateEdrOutStatusOfList(List<long> ids, OutItemStatus status)
        {
            Begin();
            try
            {
                var items = FindAll(ids);
                if (items == null) return;

                foreach (var item in items)
                {
                    item.Status = (int)status;
                }
                DB.SaveChanges();
                Done("Status Changed to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Sets the status and the priority (ServiceLevel, 4 digits).</summary>
        public void UpdateEdrOutStatusNPriorityById(long id, OutItemStatus status, string priority)
        {
            UpdateEdrOutStatusNPriorityByIds(new List<long> { id }, status, new List<string> { priority });
        }

        /// <summary>Sets the status of the items and each one's priority (the lists are parallel).</summary>
        public void UpdateEdrOutStatusNPriorityByIds(List<long> ids, OutItemStatus status, List<string> priorities)
        {
            Begin();
            try
            {
                var items = FindAll(ids);
                if (items == null) return;

                for (var i = 0; i < ids.Count; i++)
                {
                    var item = items.First(a => a.EdrOutId == ids[i]);
                    item.Status = (int)status;
                    var priority = priorities != null && i < priorities.Count ? priorities[i] : null;
                    if (!string.IsNullOrWhiteSpace(priority))
                        item.ServiceLevel = priority.Trim().PadLeft(4, '0');
                }
                DB.SaveChanges();
                Done("Status Changed to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Removes the item (and its extra data) from the database.</summary>
        public void DeleteEdrOutItem(long id)
        {
            Begin();
            try
            {
                var item = Find(id);
                if (item == null) return;

                DB.EdrOutExtras.RemoveRange(DB.EdrOutExtras.Where(a => a.EdrOutId == id));
                DB.EdrOuts.Remove(item);
                DB.SaveChanges();
                Done("Item Deleted");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Removes the items (and their extra data) from the database.</summary>
        public void DeleteEdrOutList(List<EdrOut> items)
        {
            Begin();
            try
            {
                var ids = items.Select(a => a.EdrOutId).ToList();
                DB.EdrOutExtras.RemoveRange(DB.EdrOutExtras.Where(a => ids.Contains(a.EdrOutId)));
                DB.EdrOuts.RemoveRange(DB.EdrOuts.Where(a => ids.Contains(a.EdrOutId)));
                DB.SaveChanges();
                Done(ids.Count + " Item(s) Deleted");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        #endregion

        #region Reads

        public EdrBatchOut GetEdrBatchOutById(long id)
        {
            Begin();
            return DB.EdrBatchOuts.AsNoTracking().FirstOrDefault(a => a.EdrOutId == id);
        }

        public List<EdrBatchOut> GetEdrBatchOutByIds(List<long> ids)
        {
            Begin();
            return DB.EdrBatchOuts.AsNoTracking().Where(a => ids.Contains(a.EdrOutId)).OrderBy(a => a.EdrOutId).ToList();
        }

        /// <summary>The item with its own branch.</summary>
        public EdrOut GetEdrOutById(long id)
        {
            Begin();
            return DB.EdrOuts.Include(a => a.Branch).FirstOrDefault(a => a.EdrOutId == id);
        }

        public EdrOut GetEdrOutByInternetBankingId(string id)
        {
            Begin();
            return DB.EdrOuts.FirstOrDefault(a => a.InternetBankingId == id);
        }

        public IQueryable<EdrOut> GetEdrOuts()
        {
            Begin();
            return DB.EdrOuts;
        }

        /// <summary>Items of one type (-1: all) and status, settled in the days from..to, of one branch (0: all).</summary>
        public IQueryable<EdrBatchOut> GetOutwardBatchItemsByStatusAndDate(int type, int status, DateTime from,
            DateTime to, long branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), type).Where(a => a.Status == status);
        }

        public IQueryable<EdrBatchOut> GetOutwardBatchItemsByStatusAndDate(ItemType type, int status, DateTime from,
            DateTime to, long branchId)
        {
            return GetOutwardBatchItemsByStatusAndDate((int)type, status, from, to, branchId);
        }

        public IQueryable<EdrBatchOut> GetOutwardBatchItemsByTypeAndDate(int type, DateTime from, DateTime to,
            long branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), type);
        }

        /// <summary>Items (with their return and own branch) in one status, settled in the days from..to.</summary>
        public IQueryable<EdrOut> GetOutwardItemsByStatusAndDate(int status, DateTime from, DateTime to, int branch)
        {
            Begin();
            var start = DayStart(from);
            var end = DayEnd(to);
            var query = DB.EdrOuts.Include(a => a.EdrOutReturn).Include(a => a.Branch)
                .Where(a => a.Status == status && a.SettlementDate >= start && a.SettlementDate < end);
            var bank = OwnBank;
            if (branch != 0)
                query = query.Where(a => a.OwnBranch == branch);
            else if (bank != null)
                query = query.Where(a => a.Branch.BankCode == bank);
            return query;
        }

        /// <summary>Items of one type sent from this account, settled in the days from..to.</summary>
        public IQueryable<EdrBatchOut> GetOutwardItemsByAccAndDate(int type, DateTime from, DateTime to,
            string account)
        {
            Begin();
            return ByType(BatchItems(from, to, 0), type).Where(a => a.SenderAccount == account);
        }

        /// <summary>
        /// Items in one status settled on the day of date, of one branch (0: all), at most limit of them (0: no
        /// limit), the highest priority first.
        /// </summary>
        public IQueryable<EdrBatchOut> GetOutItemsByBrStatusLimit(DateTime date, long branchId, int status, int limit)
        {
            Begin();
            return Limit(BatchItems(date, date, branchId).Where(a => a.Status == status), limit);
        }

        /// <summary>As above, of one local instrument only.</summary>
        public IQueryable<EdrBatchOut> GetOutItemsByBrStatusLimit(DateTime date, long branchId, int status, int limit,
            LocalInstrumentEnum instrument)
        {
            Begin();
            var localInstrument = (int)instrument;
            return Limit(BatchItems(date, date, branchId)
                .Where(a => a.Status == status && a.LocalInstrument == localInstrument), limit);
        }

        /// <summary>Items of any date in one status, of one branch (0: all), at most limit of them (0: no limit).</summary>
        public IQueryable<EdrBatchOut> GetOutItemsByBrStatusLimit(long branchId, int status, int limit)
        {
            Begin();
            return Limit(OfBranch(DB.EdrBatchOuts.AsNoTracking(), branchId).Where(a => a.Status == status), limit);
        }

        /// <summary>Number of items per priority (ServiceLevel) in one status, settled on the day of date.</summary>
        public List<KeyCount> GetOutwardPrioritySummary(DateTime date, int status)
        {
            Begin();
            return PrioritySummary(BatchItems(date, date, 0).Where(a => a.Status == status));
        }

        public List<KeyCount> GetOutwardPrioritySummary(DateTime date, int status, LocalInstrumentEnum instrument)
        {
            Begin();
            var localInstrument = (int)instrument;
            return PrioritySummary(BatchItems(date, date, 0)
                .Where(a => a.Status == status && a.LocalInstrument == localInstrument));
        }

        /// <summary>Number of outward items (type 0) per status, settled in the days from..to.</summary>
        public List<StatusCount> GetOutwardStatusSummary(DateTime from, DateTime to, long branchId)
        {
            Begin();
            var type = (int)ItemType.Outward;
            return BatchItems(from, to, branchId)
                .Where(a => a.ItemType == type)
                .GroupBy(a => a.Status)
                .Select(g => new { Status = g.Key, Count = g.Count() })
                .ToList()
                .Select(a => new StatusCount { status = a.Status, count = a.Count })
                .ToList();
        }

        /// <summary>Returns received for outward items (type Return), settled in the days from..to.</summary>
        public IQueryable<EdrBatchOut> GetEdrReturnView(DateTime from, DateTime to, long branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), (int)ItemType.Return);
        }

        /// <summary>Whether the routing number belongs to a branch of that name.</summary>
        public bool CheckRecvBranch(string routingNo, string branchName)
        {
            Begin();
            var rt = (routingNo ?? "").Trim();
            var name = (branchName ?? "").Trim();
            return DB.OtherBranches.Any(a => a.RoutingNo == rt && a.BranchName.Trim() == name);
        }

        /// <summary>Whether a branch with this routing number exists.</summary>
        public bool CheckRecvBranchRt(string routingNo)
        {
            Begin();
            var rt = (routingNo ?? "").Trim();
            return DB.OtherBranches.Any(a => a.RoutingNo == rt);
        }

        /// <summary>A new sequence number (the same counter as the transaction ids).</summary>
        public string GetNextSeq()
        {
            Begin();
            return Core.Utilities.Extensions.GetSequenceNumber(DB, SequenceName, 1).ToString();
        }

        #endregion

        #region Helpers

        /// <summary>Start of the day of from.</summary>
        internal static DateTime DayStart(DateTime from)
        {
            return from.Date;
        }

        /// <summary>Start of the day after to; DateTime.MaxValue when to is on the last day there is.</summary>
        internal static DateTime DayEnd(DateTime to)
        {
            return to.Date >= DateTime.MaxValue.Date ? DateTime.MaxValue : to.Date.AddDays(1);
        }

        private IQueryable<EdrBatchOut> BatchItems(DateTime from, DateTime to, long branchId)
        {
            var start = DayStart(from);
            var end = DayEnd(to);
            return OfBranch(DB.EdrBatchOuts.AsNoTracking().Where(a => a.SettlementDate >= start && a.SettlementDate < end), branchId);
        }

        /// <summary>The items of one branch, or of all branches of the user's bank (branch 0).</summary>
        private IQueryable<EdrBatchOut> OfBranch(IQueryable<EdrBatchOut> query, long branchId)
        {
            var bank = OwnBank;
            if (branchId != 0)
                return query.Where(a => a.BranchId == branchId);
            return bank == null ? query : query.Where(a => a.BankCode == bank);
        }

        private static IQueryable<EdrBatchOut> ByType(IQueryable<EdrBatchOut> query, int type)
        {
            return type == (int)ItemType.All ? query : query.Where(a => a.ItemType == type);
        }

        private static IQueryable<EdrBatchOut> Limit(IQueryable<EdrBatchOut> query, int limit)
        {
            query = query.OrderBy(a => a.ServiceLevel).ThenBy(a => a.EdrOutId);
            return limit > 0 ? query.Take(limit) : query;
        }

        private static List<KeyCount> PrioritySummary(IQueryable<EdrBatchOut> query)
        {
            return query
                .GroupBy(a => a.ServiceLevel)
                .Select(g => new { Key = g.Key, Count = g.Count() })
                .ToList()
                .Select(a => new KeyCount { keyStr = a.Key, count = a.Count })
                .ToList();
        }

        /// <summary>The item, or null with "Item Not Found" as the failure.</summary>
        private EdrOut Find(long id)
        {
            var item = DB.EdrOuts.FirstOrDefault(a => a.EdrOutId == id);
            if (item == null)
                Fail("Item Not Found. ID:" + id);
            return item;
        }

        /// <summary>All the items, or null with "Item Not Found" as the failure when one is missing.</summary>
        private List<EdrOut> FindAll(List<long> ids)
        {
            var items = DB.EdrOuts.Where(a => ids.Contains(a.EdrOutId)).ToList();
            var missing = ids.Where(id => items.All(a => a.EdrOutId != id)).ToList();
            if (missing.Count > 0)
            {
                Fail("Item Not Found. ID:" + string.Join(",", missing));
                return null;
            }
            return items;
        }

        /// <summary>count new transaction ids: bank code (3) + ddMMyy + sequence number (7 digits).</summary>
        private List<string> NewTransactionIds(string ownBankRt, int count)
        {
            var last = Core.Utilities.Extensions.GetSequenceNumber(DB, SequenceName, count);
            var prefix = (ownBankRt ?? "").subStringOurs(3) + DateTime.Now.ToString("ddMMyy");
            var ids = new List<string>();
            for (var seq = last - count + 1; seq <= last; seq++)
            {
                ids.Add(prefix + (seq % 10000000).ToString().PadLeft(7, '0'));
            }
            return ids;
        }

        /// <summary>Saves; on failure the new objects are taken out of the shared context again.</summary>
        private void Save(params object[] added)
        {
            try
            {
                DB.SaveChanges();
            }
            catch
            {
                foreach (var entity in added)
                {
                    var entry = DB.Entry(entity);
                    if (entry.State == EntityState.Added)
                        entry.State = EntityState.Detached;
                }
                throw;
            }
        }

        #endregion
    }
}
