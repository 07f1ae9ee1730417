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
    /// Inward items: EdrIn (the table written here), EdrBatchIn (the read-only view with the bank and branch
    /// names) and EdrInReturn (the return of an inward item). When a return is sent, AddEdrInReturn stores the
    /// return itself as an EdrIn row of type Return (EdrInReturn.EdrIn1), a copy of the returned item with its own
    /// TransactionId; the "return" lists below are those rows.
    /// Dates: a query "from .. to" takes whole days of SettlementDate, from the start of the first day to the end
    /// of the last one; a "to" of DateTime.MaxValue means no end. Branch 0 means all branches of the user's bank.
    /// Rows of the view are read without tracking, so they always show the rows as stored now.
    /// </summary>
    public class InwardTransRepo : RepositoryBase
    {
        #region Reads

        public EdrBatchIn GetEdrBatchInById(long id)
        {
            Begin();
            return DB.EdrBatchIns.AsNoTracking().FirstOrDefault(a => a.EdrInId == id);
        }

        /// <summary>The return of the inward item, or null.</summary>
        public EdrInReturn GetReturnByParent(long edrInId)
        {
            Begin();
            return DB.EdrInReturns.FirstOrDefault(a => a.EdrInId == edrInId);
        }

        /// <summary>Inward items with their own branch and the sending bank.</summary>
        public IQueryable<EdrIn> GetEdrIns()
        {
            Begin();
            return DB.EdrIns.Include(a => a.Branch).Include(a => a.Bank);
        }

        public IQueryable<EdrBatchIn> GetEdrBatchIns()
        {
            Begin();
            return DB.EdrBatchIns.AsNoTracking();
        }

        /// <summary>The returns (type Return) settled on the day of date.</summary>
        public IQueryable<EdrBatchIn> GetEdrBatchInReturnByDate(DateTime date, long branchId)
        {
            Begin();
            return ByType(BatchItems(date, date, branchId), (int)ItemType.Return);
        }

        /// <summary>The returns (type Return) settled in the days from..to.</summary>
        public IQueryable<EdrBatchIn> GetEdrBatchInReturnByDate(DateTime from, DateTime to, int branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), (int)ItemType.Return);
        }

        public IQueryable<EdrBatchIn> GetInwardBatchItemsByTypeAndDate(DateTime from, DateTime to, int type,
            long branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), type);
        }

        public IQueryable<EdrBatchIn> GetInwardBatchItemsByTypeStatusAndDate(DateTime from, DateTime to, int status,
            int type, int branchId)
        {
            Begin();
            return ByType(BatchItems(from, to, branchId), type).Where(a => a.Status == status);
        }

        /// <summary>Items of one type received for this account, settled in the days from..to.</summary>
        public IQueryable<EdrBatchIn> GetInwardItemsByAccAndDate(int type, DateTime from, DateTime to, string account)
        {
            Begin();
            return ByType(BatchItems(from, to, 0), type).Where(a => a.ReceiverAccount == account);
        }

        /// <summary>Number of items per type, settled in the days from..to.</summary>
        public List<TypeCount> GetInwardItemSummary(DateTime from, DateTime to, long branchId)
        {
            Begin();
            return BatchItems(from, to, branchId)
                .GroupBy(a => a.ItemType)
                .Select(g => new { Type = g.Key, Count = g.Count() })
                .ToList()
                .Select(a => new TypeCount { type = a.Type, count = a.Count })
                .ToList();
        }

        /// <summary>Number of inward transactions (type Inward) per status, settled in the days from..to.</summary>
        public List<StatusCount> GetInwardItemStatusSummary(DateTime from, DateTime to, long branchId)
        {
            Begin();
            var type = (int)ItemType.InwardTransaction;
            return BatchItems(from, to, branchId)
                .Where(a => a.ItemType == type)
                .GroupBy(a => a.Status)
                .Select(g => new { Status = g.Key, Count = g.Count() })
                .ToList()
                .Select(a => new StatusCount { status = a.Status, count = a.Count })
                .ToList();
        }

        /// <summary>Number of RTGS messages (distinct MessageId) the inward items of the days from..to came in.</summary>
        public int GetInwardMessageCount(DateTime from, DateTime to, long branchId)
        {
            Begin();
            var start = OutwardTransRepo.DayStart(from);
            var end = OutwardTransRepo.DayEnd(to);
            var query = DB.EdrIns.Where(a => a.SettlementDate >= start && a.SettlementDate < end);
            var bank = OwnBank;
            if (branchId != 0)
                query = query.Where(a => a.OwnBranch == branchId);
            else if (bank != null)
                query = query.Where(a => a.Branch.BankCode == bank);
            return query.Select(a => a.MessageId).Distinct().Count();
        }

        /// <summary>Items of one type (All: any) and status, settled on the day of date.</summary>
        public IQueryable<EdrBatchIn> InwardItemsByDateTypeStatusBranch(DateTime date, long branchId, ItemType type,
            InItemStatus status)
        {
            Begin();
            var st = (int)status;
            return ByType(BatchItems(date, date, branchId), (int)type).Where(a => a.Status == st);
        }

        /// <summary>Items of one type (All: any) and status, of any date.</summary>
        public IQueryable<EdrBatchIn> InwardItemsByTypeStatusBranch(long branchId, ItemType type, InItemStatus status)
        {
            Begin();
            var st = (int)status;
            return ByType(OfBranch(DB.EdrBatchIns.AsNoTracking(), branchId), (int)type).Where(a => a.Status == st);
        }

        /// <summary>Items waiting in a return status (for the checker), of any date.</summary>
        public IQueryable<EdrBatchIn> InwardItemsRetByTypeStatusBranch(long branchId, ItemType type,
            InItemStatus status)
        {
            return InwardItemsByTypeStatusBranch(branchId, type, status);
        }

        #endregion

        #region Updates

        public void UpdateEdrStatus(long edrInId, InItemStatus status)
        {
            UpdateEdrStatus(new List<long> { edrInId }, status);
        }

        public void UpdateEdrStatus(List<long> ids, InItemStatus status)
        {
            Begin();
            try
            {
                var items = DB.EdrIns.Where(a => ids.Contains(a.EdrInId)).ToList();
                var missing = ids.Where(id => items.All(a => a.EdrInId != id)).ToList();
                if (missing.Count > 0)
                {
                    Fail("Item Not Found. ID:" + string.Join(",", missing));
                    return;
                }
                foreach (var item in items)
                {
                    item.Status = (int)status;
                }
                DB.SaveChanges();
                Done(items.Count + " Item(s) Updated to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Sets the status of the item, of its return and of the stored return record (EdrIn1).</summary>
        public void UpdateEdrStatusWithReturnParent(long edrInId, InItemStatus status)
        {
            Begin();
            try
            {
                var item = Find(edrInId);
                if (item == null) return;

                item.Status = (int)status;
                var ret = DB.EdrInReturns.Include(a => a.EdrIn1).FirstOrDefault(a => a.EdrInId == edrInId);
                if (ret != null)
                {
                    ret.Status = (int)status;
                    if (ret.EdrIn1 != null)
                        ret.EdrIn1.Status = (int)status;
                }
                DB.SaveChanges();
                Done("Status Updated to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Creates or updates the return of the item (code, message, maker, core banking error; an empty maker or
        /// error keeps the stored one) and sets the item and its return to status. flag is not used.
        /// </summary>
        public void AddUpdateEdrInReturn(long edrInId, InItemStatus status, string returnCode, string returnMessage,
            string makerName, string messageCbs, int flag)
        {
            Begin();
            try
            {
                var item = Find(edrInId);
                if (item == null) return;

                var ret = DB.EdrInReturns.FirstOrDefault(a => a.EdrInId == edrInId);
                if (ret == null)
                {
                    ret = new EdrInReturn { EdrInId = edrInId, CreationDate = DateTime.Now };
                    DB.EdrInReturns.Add(ret);
                }
                ret.ReturnCode = returnCode;
                ret.ReturnMessage = returnMessage;
                if (!string.IsNullOrEmpty(makerName)) ret.MakerName = makerName;
                if (!string.IsNullOrEmpty(messageCbs)) ret.MessageCbs = messageCbs;
                ret.Status = (int)status;
                item.Status = (int)status;
                DB.SaveChanges();
                Done("Item Updated to " + status);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// The return of the item, ready for its XML: stores the return record (EdrIn1), a copy of the item of
        /// type Return with a new TransactionId/MessageId of the own bank, once; the item is EdrIn. Both come with
        /// their own branch and the other bank. Null on failure. flag is not used.
        /// </summary>
        public EdrInReturn AddEdrInReturn(long edrInId, BankDetail ownBank, DateTime creationDate,
            DateTime settlementDate, int flag)
        {
            Begin();
            EdrIn copy = null;
            EdrInReturn newRet = null;
            try
            {
                var item = Find(edrInId);
                if (item == null) return null;

                var ret = DB.EdrInReturns.FirstOrDefault(a => a.EdrInId == edrInId);
                // Drawing the number saves the context, so it comes before anything is added.
                var txId = ret == null || ret.ReturnEdrInId == null
                    ? DALUtilities.GetTxId(ownBank, creationDate, GetNew<OutwardTransRepo>(DB).GetNextSeq())
                    : null;
                if (ret == null)
                {
                    newRet = ret = new EdrInReturn
                    {
                        EdrInId = edrInId, Status = item.Status, CreationDate = creationDate,
                        ReturnCode = "", ReturnMessage = ""
                    };
                    DB.EdrInReturns.Add(ret);
                }

                if (ret.ReturnEdrInId == null)
                {
                    copy = new EdrIn
                    {
                        TransactionId = txId,
                        MessageId = txId,
                        InstructionId = item.InstructionId,
                        EndToEndId = item.EndToEndId,
                        ItemType = (int)ItemType.Return,
                        Status = (int)InItemStatus.NotSet,
                        LocalInstrument = item.LocalInstrument,
                        Amount = item.Amount,
                        Currency = item.Currency,
                        ServiceLevel = item.ServiceLevel,
                        CategoryPurpose = item.CategoryPurpose,
                        CreationDate = creationDate,
                        SettlementDate = settlementDate,
                        ReceiverAccount = item.ReceiverAccount,
                        ReceiverName = item.ReceiverName,
                        SenderAccount = item.SenderAccount,
                        SenderName = item.SenderName,
                        OtherRtNo = item.OtherRtNo,
                        OtherBank = item.OtherBank,
                        OwnBranch = item.OwnBranch,
                        FilenameItem = item.FilenameItem
                    };
                    DB.EdrIns.Add(copy);
                    ret.EdrIn1 = copy;
                }
                DB.SaveChanges();

                var result = DB.EdrInReturns
                    .Include(a => a.EdrIn).ThenInclude(b => b.Branch)
                    .Include(a => a.EdrIn).ThenInclude(b => b.Bank)
                    .Include(a => a.EdrIn1).ThenInclude(b => b.Branch)
                    .Include(a => a.EdrIn1).ThenInclude(b => b.Bank)
                    .First(a => a.EdrInId == edrInId);
                Done("Return Record Created");
                return result;
            }
            catch (Exception ex)
            {
                foreach (var entity in new object[] { copy, newRet })
                {
                    if (entity != null && DB.Entry(entity).State == EntityState.Added)
                        DB.Entry(entity).State = EntityState.Detached;
                }
                Fail(ex);
                return null;
            }
        }

        /// <summary>
        /// Makes a new outward item (for the checker) that sends the amount of a return back to the original
        /// sender: receiver = the sender of the item, sender = its receiver.
        /// </summary>
        public void CreateOutwardFromReturn(long edrInId, string ownBankCode)
        {
            Begin();
            try
            {
                var item = Find(edrInId);
                if (item == null) return;

                var now = DateTime.Now;
                var outRepo = GetNew<OutwardTransRepo>(DB);
                var edrOut = outRepo.CreateEdrOutward(new EdrOut
                {
                    ItemType = (int)ItemType.Outward,
                    Status = (int)OutItemStatus.Created,
                    LocalInstrument = item.LocalInstrument,
                    AdviceNo = 1,
                    Amount = item.Amount,
                    Currency = item.Currency,
                    CategoryPurpose = item.CategoryPurpose,
                    ServiceLevel = item.ServiceLevel,
                    CreationDate = now,
                    SettlementDate = now,
                    OtherBranch = item.OtherRtNo,
                    OwnBranch = item.OwnBranch,
                    ReceiverAccount = item.SenderAccount,
                    ReceiverName = item.SenderName,
                    SenderAccount = item.ReceiverAccount,
                    SenderName = item.ReceiverName,
                    MakerName = "System",
                    Purpose = "Return of " + item.TransactionId
                }, ownBankCode);

                if (outRepo.IsError)
                {
                    Fail(outRepo.Message);
                    return;
                }
                Done("Outward Item Created: " + edrOut.TransactionId + " (ID:" + edrOut.EdrOutId + ")");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Changes one field (SettlementDate, OwnBranch or Status) of the item. Throws on failure.</summary>
        public void ChangeEdrInFields(string id, string fieldName, object value, string userName)
        {
            Begin();
            try
            {
                var item = Find(Convert.ToInt64(id));
                if (item == null) throw new Exception(Message);

                switch (fieldName)
                {
                    case "SettlementDate":
                        item.SettlementDate = Convert.ToDateTime(value);
                        break;
                    case "OwnBranch":
                        item.OwnBranch = Convert.ToInt64(value);
                        break;
                    case "Status":
                        item.Status = Convert.ToInt32(value);
                        break;
                    default:
                        throw new Exception("Field cannot be changed: " + fieldName);
                }
                DB.SaveChanges();
                Done(fieldName + " Changed");
            }
            catch (Exception ex)
            {
                Fail(ex);
                throw;
            }
        }

        /// <summary>Stores the T24 id of the posting and the new status.</summary>
        public void UpdateCbsTxId(long edrInId, string t24TxId, int status)
        {
            Begin();
            try
            {
                var item = Find(edrInId);
                if (item == null) return;

                item.CbsTxId = t24TxId;
                item.Status = status;
                DB.SaveChanges();
                Done("T24 Id Saved");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        #endregion

        #region Helpers

        private IQueryable<EdrBatchIn> BatchItems(DateTime from, DateTime to, long branchId)
        {
            var start = OutwardTransRepo.DayStart(from);
            var end = OutwardTransRepo.DayEnd(to);
            return OfBranch(DB.EdrBatchIns.AsNoTracking().Where(a => a.SettlementDate >= start && a.SettlementDate < end), branchId);
        }

        /// <summary>The items of one branch, or of all branches of the user's bank (branch 0).</summary>
        private IQueryable<EdrBatchIn> OfBranch(IQueryable<EdrBatchIn> query, long branchId)
        {
            var bank = OwnBank;
            if (branchId != 0)
                return query.Where(a => a.BranchId == branchId);
            return bank == null ? query : query.Where(a => a.BankCode == bank);
        }

        private static IQueryable<EdrBatchIn> ByType(IQueryable<EdrBatchIn> query, int type)
        {
            return type == (int)ItemType.All ? query : query.Where(a => a.ItemType == type);
        }

        /// <summary>The item, or null with "Item Not Found" as the failure.</summary>
        private EdrIn Find(long id)
        {
            var item = DB.EdrIns.FirstOrDefault(a => a.EdrInId == id);
            if (item == null)
                Fail("Item Not Found. ID:" + id);
            return item;
        }

        #endregion
    }
}
