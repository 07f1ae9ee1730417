/*
 * Builds one day's settlement dashboards for one bank from the outward and inward item tables.
 * OutItems and InItems build untracked queries limited to the settlement-day window, the bank code
 * and, unless branchId is 0, one branch. The public methods filter those queries by item type and
 * status. Sums groups each filtered query per currency. AddRows labels and numbers the groups.
 * Amount reads single-currency totals for the net figures. Each public method calls Begin first
 * and Done last; with no catch here, a query exception reaches the caller.
 */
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
    /// The settlement and ILF summaries of a day (dashboards): one row per kind of item and currency, counting
    /// the items of the own bank settled that day. Branch 0 means all branches.
    /// </summary>
    public class ReportRepository : RepositoryBase
    {
        /// <summary>
        /// The order here sets the row order in AddRows, and GetSummaryIlf reads currencies by
        /// position: 0 is BDT through 4 is GBP.
        /// </summary>
        private static readonly string[] Currencies =
        {
            Currency.BDT.ToString(), Currency.USD.ToString(), Currency.EUR.ToString(), Currency.JPY.ToString(),
            Currency.GBP.ToString()
        };

        /// <summary>
        /// Rows: outward items settled (Completed), inward items received, returns of outward items received and
        /// returns of inward items sent. netAmount = money in less money out, in BDT.
        /// </summary>
        public IEnumerable<SummaryRow> GetSummary(DateTime date, string ownBankCode, long branchId,
            out decimal netAmount)
        {
            Begin();
            // Only outward items must be Completed; outward returns are counted whatever their
            // status.
            var completedOut = (int)OutItemStatus.Completed;
            // These queries are not run yet; each Sums call below runs its own grouped query, four
            // round trips in all.
            var outItems = OutItems(date, ownBankCode, branchId);
            var inItems = InItems(date, ownBankCode, branchId);

            var rows = new List<SummaryRow>();
            var outward = Sums(outItems.Where(a => a.ItemType == (int)ItemType.Outward && a.Status == completedOut));
            var inward = Sums(inItems.Where(a => a.ItemType == (int)ItemType.Inward));
            var outReturn = Sums(outItems.Where(a => a.ItemType == (int)ItemType.Return));
            var inReturn = Sums(inItems.Where(a => a.ItemType == (int)ItemType.Return));

            AddRows(rows, "Outward Settled", outward);
            AddRows(rows, "Inward Received", inward);
            AddRows(rows, "Outward Return Received", outReturn);
            AddRows(rows, "Inward Return Sent", inReturn);

            var bdt = Currency.BDT.ToString();
            // Only BDT rows count toward the net. Example: inward 1000, outward return 200,
            // outward 700, inward return 100 gives 1000 + 200 - 700 - 100 = 400.
            netAmount = Amount(inward, bdt) + Amount(outReturn, bdt) - Amount(outward, bdt) - Amount(inReturn, bdt);
            Done("OK");
            return rows;
        }

        /// <summary>
        /// Rows: ILF received (inward type ILF) and ILF returned (outward type ILF, Completed); the out values are
        /// ILF received less ILF returned in BDT, USD, EUR, JPY and GBP.
        /// </summary>
        public List<SummaryRow> GetSummaryIlf(DateTime date, string ownBankCode, long branchId, out decimal netBdt,
            out decimal netUsd, out decimal netEur, out decimal netJpy, out decimal netGbp)
        {
            Begin();
            var completedOut = (int)OutItemStatus.Completed;
            var ilf = (int)ItemType.ILF;
            var received = Sums(InItems(date, ownBankCode, branchId).Where(a => a.ItemType == ilf));
            var returned = Sums(OutItems(date, ownBankCode, branchId)
                .Where(a => a.ItemType == ilf && a.Status == completedOut));

            var rows = new List<SummaryRow>();
            AddRows(rows, "ILF Received", received);
            AddRows(rows, "ILF Returned", returned);

            // A currency missing from both lists gives 0 - 0 = 0. Example: USD received 500,
            // returned 150 gives netUsd 350.
            netBdt = Amount(received, Currencies[0]) - Amount(returned, Currencies[0]);
            netUsd = Amount(received, Currencies[1]) - Amount(returned, Currencies[1]);
            netEur = Amount(received, Currencies[2]) - Amount(returned, Currencies[2]);
            netJpy = Amount(received, Currencies[3]) - Amount(returned, Currencies[3]);
            netGbp = Amount(received, Currencies[4]) - Amount(returned, Currencies[4]);
            Done("OK");
            return rows;
        }

        private IQueryable<EdrBatchOut> OutItems(DateTime date, string ownBankCode, long branchId)
        {
            var start = OutwardTransRepo.DayStart(date);
            var end = OutwardTransRepo.DayEnd(date);
            // Keeps items settled at or after start and strictly before end; the exact bounds come
            // from OutwardTransRepo.DayStart and DayEnd.
            var query = DB.EdrBatchOuts.AsNoTracking().Where(a => a.SettlementDate >= start && a.SettlementDate < end
                                                   && a.BankCode == ownBankCode);
            // Branch 0 skips this filter but keeps the bank filter, so it covers every branch of
            // ownBankCode only.
            if (branchId != 0)
                query = query.Where(a => a.BranchId == branchId);
            return query;
        }

        private IQueryable<EdrBatchIn> InItems(DateTime date, string ownBankCode, long branchId)
        {
            var start = OutwardTransRepo.DayStart(date);
            var end = OutwardTransRepo.DayEnd(date);
            var query = DB.EdrBatchIns.AsNoTracking().Where(a => a.SettlementDate >= start && a.SettlementDate < end
                                                  && a.BankCode == ownBankCode);
            if (branchId != 0)
                query = query.Where(a => a.BranchId == branchId);
            return query;
        }

        /// <summary>Count and total per currency.</summary>
        private static List<SummaryRow> Sums(IQueryable<EdrBatchOut> items)
        {
            // The grouping, count and sum are translated to one SQL query; the SummaryRow objects
            // are built in memory after the first ToList.
            return items
                .GroupBy(a => a.Currency)
                .Select(g => new { Currency = g.Key, Count = g.Count(), Amount = g.Sum(a => a.Amount) })
                .ToList()
                .Select(a => new SummaryRow { Currency = a.Currency, Count = a.Count, Amount = a.Amount })
                .ToList();
        }

        /// <summary>
        /// The same grouping as above, written again for the inward entity type.
        /// </summary>
        private static List<SummaryRow> Sums(IQueryable<EdrBatchIn> items)
        {
            return items
                .GroupBy(a => a.Currency)
                .Select(g => new { Currency = g.Key, Count = g.Count(), Amount = g.Sum(a => a.Amount) })
                .ToList()
                .Select(a => new SummaryRow { Currency = a.Currency, Count = a.Count, Amount = a.Amount })
                .ToList();
        }

        /// <summary>Adds the sums under a name, in the currency order, numbering them on from the rows there.</summary>
        private static void AddRows(List<SummaryRow> rows, string name, List<SummaryRow> sums)
        {
            // Currencies not in Currencies sort last through int.MaxValue. Example: groups USD,
            // XYZ, BDT come out as BDT, USD, XYZ.
            foreach (var sum in sums.OrderBy(a => Array.IndexOf(Currencies, a.Currency) < 0
                         ? int.MaxValue
                         : Array.IndexOf(Currencies, a.Currency)))
            {
                // This changes the sum objects themselves, but Currency and Amount stay as they
                // were, so the callers can still pass the same lists to Amount afterwards.
                sum.Name = name;
                // Numbering runs on across names. If rows already holds 3 entries, the first row
                // added here gets Order 4.
                sum.Order = rows.Count + 1;
                rows.Add(sum);
            }
        }

        private static decimal Amount(List<SummaryRow> sums, string currency)
        {
            // Gives 0 when the currency has no row.
            return sums.Where(a => a.Currency == currency).Sum(a => a.Amount);
        }
    }
}
