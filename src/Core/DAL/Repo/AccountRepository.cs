/*
 * Keeps customer-account data through the DB context: the accounts waived from charges, one mobile
 * number per account, a queue of outgoing SMS, and other banks' settlement accounts by bank code.
 * Every method starts with Begin. The writing methods catch any exception and pass it to Fail, and
 * they report success or a broken rule through Done or Fail instead of throwing, so callers check
 * the outcome rather than catch. Account numbers are trimmed both when stored and when matched, so
 * the two line up.
 */
namespace Core.DAL.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.DAL.EFTModel;

    /// <summary>
    /// Customer accounts: charge waivers (AccountWaives), mobile numbers for SMS (AccountMobiles),
    /// outgoing SMS (SmsOuts); and the settlement accounts of other banks.
    /// </summary>
    public class AccountRepository : RepositoryBase
    {
        /// <summary>False when the account is on the waive list.</summary>
        public bool IsChargeApplicable(string account)
        {
            Begin();
            // A null account becomes an empty string, and trimming lets the input match the
            // trimmed numbers that InsertAccountWaive stores.
            var acc = (account ?? "").Trim();
            return !DB.AccountWaives.Any(a => a.AccountNo == acc);
        }

        /// <summary>Stores (or replaces) the mobile number of the account.</summary>
        public void InsertAccount(string account, string mobileNo)
        {
            Begin();
            try
            {
                var acc = (account ?? "").Trim();
                // If a row for the number already exists it is reused, so each call replaces the
                // mobile and stamps UpdateTime rather than adding a second row.
                var row = DB.AccountMobiles.FirstOrDefault(a => a.AccountNo == acc);
                if (row == null)
                {
                    row = new AccountMobile { AccountNo = acc };
                    DB.AccountMobiles.Add(row);
                }
                row.MobileNo = mobileNo;
                row.UpdateTime = DateTime.Now;
                DB.SaveChanges();
                Done("Mobile number stored.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Queues an SMS (status 0 = to send).</summary>
        public void InsertSms(string mobileNo, string text)
        {
            Begin();
            try
            {
                DB.SmsOuts.Add(new SmsOut { MobileNo = mobileNo, Text = text, Status = 0, CreationTime = DateTime.Now });
                DB.SaveChanges();
                Done("SMS queued.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Settlement accounts of the bank.</summary>
        public List<BankAccountOther> GetAccByBank(string bankCode)
        {
            Begin();
            return DB.BankAccountOthers.Where(a => a.BankCode == bankCode).OrderBy(a => a.Currency).ToList();
        }

        /// <summary>Waived accounts whose number contains the text ("" for all).</summary>
        public List<AccountWaive> SearchAccWaive(string accPart)
        {
            Begin();
            // Null becomes an empty string, and Contains with an empty string matches every row,
            // so null or "" lists all waived accounts.
            var part = accPart ?? "";
            return DB.AccountWaives.Where(a => a.AccountNo.Contains(part)).OrderBy(a => a.AccountNo).ToList();
        }

        public void InsertAccountWaive(string account)
        {
            Begin();
            try
            {
                var acc = (account ?? "").Trim();
                // Input made only of whitespace trims to empty and is refused before any query
                // runs.
                if (acc.Length == 0)
                {
                    Fail("Account Number Required.");
                    return;
                }
                if (DB.AccountWaives.Any(a => a.AccountNo == acc))
                {
                    Fail("Account Already Exists: " + acc);
                    return;
                }
                DB.AccountWaives.Add(new AccountWaive { AccountNo = acc, CreationTime = DateTime.Now });
                DB.SaveChanges();
                Done("Account Added: " + acc);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        public void DeleteAccWaive(string account)
        {
            Begin();
            try
            {
                var acc = (account ?? "").Trim();
                // Every row with the number is loaded and removed in one SaveChanges. Finding none
                // is reported as a failure, not a silent success.
                var rows = DB.AccountWaives.Where(a => a.AccountNo == acc).ToList();
                if (rows.Count == 0)
                {
                    Fail("Account Not Found: " + acc);
                    return;
                }
                DB.AccountWaives.RemoveRange(rows);
                DB.SaveChanges();
                Done("Account Deleted: " + acc);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }
    }
}
