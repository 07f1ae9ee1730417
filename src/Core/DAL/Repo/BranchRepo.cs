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
    /// Own branches (Branches), banks (Banks), the routing directory of all banks (OtherBranches)
    /// and the settlement accounts.
    /// </summary>
    public class BranchRepo : RepositoryBase
    {
        public List<Bank> GetAllBanks()
        {
            Begin();
            return DB.Banks.OrderBy(a => a.BankName).ToList();
        }

        /// <summary>Name, short name, routing number and BIC of every bank, keyed by bank code.</summary>
        public Dictionary<string, BankDetail> GetBankDetail()
        {
            Begin();
            return DB.Banks.ToList().ToDictionary(a => a.BankCode, a => new BankDetail
            {
                Name = a.BankName,
                ShortName = a.ShortName,
                RoutingNo = a.DefaultRoutingNo,
                SwiftCode = a.SwiftCode
            });
        }

        /// <summary>The accounts of the own bank(s) at the central bank (all of them, whoever is signed in).</summary>
        public List<BankAccount> GetOwnAccounts()
        {
            Begin();
            return DB.BankAccounts.IgnoreQueryFilters().OrderBy(a => a.Id).ToList();
        }

        public List<BankAccountOther> GetOtherAccounts()
        {
            Begin();
            return DB.BankAccountOthers.OrderBy(a => a.Id).ToList();
        }

        public Branch GetBranchById(long branchId)
        {
            Begin();
            return DB.Branches.Include(a => a.Bank).FirstOrDefault(a => a.BranchId == branchId);
        }

        /// <summary>The head-office branch of the bank (IsDefault), else its first branch.</summary>
        public Branch GetDefaultBranch(string bankCode)
        {
            Begin();
            return DB.Branches.Include(a => a.Bank).Where(a => a.BankCode == bankCode)
                .OrderByDescending(a => a.IsDefault).ThenBy(a => a.BranchId).FirstOrDefault();
        }

        /// <summary>Active branches (Rowstate 0) of the bank.</summary>
        public List<Branch> GetOwnActiveBranches(string bankCode)
        {
            Begin();
            return DB.Branches.Where(a => a.BankCode == bankCode && a.Rowstate == 0)
                .OrderBy(a => a.BranchName).ToList();
        }

        /// <summary>All branches of the bank whose name starts with the text (lower case; "" for all).</summary>
        public List<Branch> GetOwnBranches(string startsWith, string bankCode)
        {
            Begin();
            var start = (startsWith ?? "").ToLower();
            return DB.Branches.Where(a => a.BankCode == bankCode)
                .OrderBy(a => a.BranchName).ToList()
                .Where(a => (a.BranchName ?? "").ToLower().StartsWith(start))
                .ToList();
        }

        /// <summary>
        /// Adds an own branch, or with isUpdate changes the branch branchId. The bank code is the
        /// first 3 digits and the branch code digits 6-8 of the routing number.
        /// </summary>
        public void AddOwnBranch(string name, string shortName, string routingNo, string privateCode, bool isActive,
            bool isUpdate = false, long branchId = 0)
        {
            Begin();
            try
            {
                if (DB.Branches.Any(a => a.RoutingNumber == routingNo && a.BranchId != branchId))
                {
                    Fail("Routing Number Already Exists: " + routingNo);
                    return;
                }

                Branch branch;
                if (isUpdate)
                {
                    branch = DB.Branches.FirstOrDefault(a => a.BranchId == branchId);
                    if (branch == null)
                    {
                        Fail("Branch Not Found.");
                        return;
                    }
                }
                else
                {
                    branch = new Branch();
                    DB.Branches.Add(branch);
                }

                branch.BranchName = name;
                branch.BranchShortName = shortName;
                branch.RoutingNumber = routingNo;
                branch.PrivateBranchCode = privateCode;
                branch.BankCode = routingNo.Substring(0, 3);
                branch.BranchCode = routingNo.Length >= 8 ? routingNo.Substring(5, 3) : routingNo;
                branch.Rowstate = isActive ? 0 : 1;
                DB.SaveChanges();
                Done(isUpdate ? "Branch Updated Successfully." : "Branch Added Successfully.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Adds a branch of another bank to the routing directory; returns the result text.</summary>
        public string AddOtherBranch(string name, string routingNo, string bankCode)
        {
            Begin();
            try
            {
                if (!DB.Banks.Any(a => a.BankCode == bankCode))
                {
                    Fail("Bank Not Found: " + bankCode);
                    return Message;
                }
                if (DB.OtherBranches.Any(a => a.RoutingNo == routingNo))
                {
                    Fail("Routing Number Already Exists: " + routingNo);
                    return Message;
                }
                DB.OtherBranches.Add(new OtherBranch
                {
                    RoutingNo = routingNo,
                    BranchName = name,
                    BankCodeFK = bankCode,
                    Type = (short)RTGSType.LOCAL
                });
                DB.SaveChanges();
                Done("Branch Added Successfully.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            return Message;
        }

        /// <summary>Adds a bank (code = first 3 digits of routingNo); returns the result text.</summary>
        public string AddNewBank(string name, string shortName, string routingNo, string swift)
        {
            Begin();
            try
            {
                if (routingNo == null || routingNo.Length < 3)
                {
                    Fail("Invalid Routing Number.");
                    return Message;
                }
                var bankCode = routingNo.Substring(0, 3);
                if (DB.Banks.Any(a => a.BankCode == bankCode))
                {
                    Fail("Bank Already Exists: " + bankCode);
                    return Message;
                }
                DB.Banks.Add(new Bank
                {
                    BankCode = bankCode,
                    BankName = name,
                    ShortName = shortName,
                    DefaultRoutingNo = routingNo,
                    SwiftCode = swift
                });
                DB.SaveChanges();
                Done("Bank Added Successfully.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            return Message;
        }

        /// <summary>Branches of the bank in the routing directory (text BranchName, value RoutingNo).</summary>
        public List<OtherBranch> GetBranchesByBank(string bankCode)
        {
            Begin();
            return DB.OtherBranches.Where(a => a.BankCodeFK == bankCode).OrderBy(a => a.BranchName).ToList();
        }

        /// <summary>Branches of the bank for a dropdown (text Details "name:routing", value RoutingNo).</summary>
        public IQueryable<BranchDetails> GetBranchDetailsByBank(string bankCode)
        {
            Begin();
            return DB.BranchDetails.Where(a => a.BankCode == bankCode).OrderBy(a => a.BranchName);
        }

        /// <summary>The first branch of the bank of this type (OtherBranch.Type), or null.</summary>
        public OtherBranch GetBranchesByBankAndType(string bankCode, BranchType type)
        {
            Begin();
            var t = (short)type;
            return DB.OtherBranches.Where(a => a.BankCodeFK == bankCode && a.Type == t)
                .OrderBy(a => a.RoutingNo).FirstOrDefault();
        }

        public OtherBranch GetOtherBranchByRt(string routingNo)
        {
            Begin();
            return DB.OtherBranches.Include(a => a.Bank).FirstOrDefault(a => a.RoutingNo == routingNo);
        }

        /// <summary>The routing-directory branch with its bank.</summary>
        public OtherBranch GetBranchByRoutingNumber(string routingNo)
        {
            Begin();
            return DB.OtherBranches.Include(a => a.Bank).FirstOrDefault(a => a.RoutingNo == routingNo);
        }

        /// <summary>Name of the receiving branch of the routing number, "" when unknown.</summary>
        public string GetRecvBranchName(string routingNo)
        {
            Begin();
            var branch = DB.OtherBranches.FirstOrDefault(a => a.RoutingNo == routingNo);
            return branch == null ? "" : branch.BranchName;
        }
    }
}
