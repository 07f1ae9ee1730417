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
    /// Users, their limits, roles and the pages of a role.
    /// </summary>
    public class UserRepository : RepositoryBase
    {
        /// <summary>Users with everything the login and the user pages read.</summary>
        private IQueryable<UserEFT> UsersWithDetails()
        {
            return DB.UserEFTs
                .Include(a => a.Role)
                .Include(a => a.Branch).ThenInclude(b => b.Bank)
                .Include(a => a.UserLimits);
        }

        /// <summary>
        /// The user when the password is right, else null. A wrong password adds one to the user's
        /// LoginAttempt (the login page locks the user at wrongPasswordCount); a right one clears it.
        /// Disabled users are refused.
        /// </summary>
        public UserEFT CheckLogin(string userName, string password, int wrongPasswordCount, ref int loginAttempt)
        {
            Begin();
            try
            {
                var user = UsersWithDetails().FirstOrDefault(a => a.Name == userName);
                if (user == null)
                {
                    Fail("Invalid Username/Password.");
                    return null;
                }

                if (!DALUtilities.CompareBytes(user.Password, DALUtilities.GetPasswordByteArray(password ?? "")))
                {
                    user.LoginAttempt = (user.LoginAttempt ?? 0) + 1;
                    loginAttempt = user.LoginAttempt.Value;
                    DB.SaveChanges();
                    Fail("Invalid Username/Password.");
                    return null;
                }

                if (user.IsDisabled)
                {
                    Fail("User is disabled.");
                    return null;
                }

                // A locked user stays locked until an admin unlocks it.
                if (wrongPasswordCount <= 0 || (user.LoginAttempt ?? 0) < wrongPasswordCount)
                {
                    user.LoginAttempt = 0;
                    DB.SaveChanges();
                }
                loginAttempt = user.LoginAttempt ?? 0;
                Done("OK");
                return user;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return null;
            }
        }

        public UserEFT GetUserByUserName(string userName)
        {
            Begin();
            return UsersWithDetails().FirstOrDefault(a => a.Name == userName);
        }

        /// <summary>Users with this employee id.</summary>
        public IQueryable<UserEFT> GetUserByCode(string empCode)
        {
            Begin();
            return UsersWithDetails().Where(a => a.Code == empCode);
        }

        public UserEFT GetUserByUserID(long userId)
        {
            Begin();
            return UsersWithDetails().FirstOrDefault(a => a.UserID == userId);
        }

        public IQueryable<UserEFT> GetUserByBranch(long branchId)
        {
            Begin();
            return DB.UserEFTs.Where(a => a.BranchID == branchId).OrderBy(a => a.Name);
        }

        public IQueryable<UserEFT> getUsers()
        {
            Begin();
            return DB.UserEFTs.OrderBy(a => a.Name);
        }

        // The user lists are read at once: the pages bind them to a grid's DataSource, and Mono's GridView leaves a
        // live query's reader open, so the next command on the same connection (the action log) would fail.
        public IQueryable<UserView> GetUserView()
        {
            Begin();
            return DB.UserViews.OrderBy(a => a.Name).ToList().AsQueryable();
        }

        public IQueryable<UserView> GetUserViewByCode(string empCode)
        {
            Begin();
            return DB.UserViews.Where(a => a.Code == empCode).OrderBy(a => a.Name).ToList().AsQueryable();
        }

        /// <summary>Users of a branch; branch 0 gives the users of all branches of the user's bank.</summary>
        public IQueryable<UserView> GetUserViewByBranch(long branchId)
        {
            Begin();
            var bank = OwnBank;
            var users = DB.UserViews.Where(a => branchId == 0 || a.BranchID == branchId);
            if (branchId == 0 && bank != null)
                users = users.Where(a => DB.Branches.Any(b => b.BranchId == a.BranchID && b.BankCode == bank));
            return users.OrderBy(a => a.Name).ToList().AsQueryable();
        }

        /// <summary>
        /// Creates (userID 0) or updates a user and its limits. A new user gets the given password
        /// and waits for approval (status 2; approved it must change the password). An update keeps
        /// the password and waits for approval too (status 4). modifiedBy ("name:id" of the admin) is
        /// stored in ModifiedBy, which the approval page checks. notification receives the changes
        /// for the audit log. Throws on failure.
        /// </summary>
        public void CreateUpdateUserEFT(long userID, string userName, byte[] password, int roleID, long branchId,
            string fullName, string cellPhone, bool isUpdate, string ownerName, int passwordExpire,
            List<UserLimitEntity> limits, string modifiedBy, bool isDisabled, int initialStatus, string empId,
            ref string notification)
        {
            Begin();
            var changes = new List<string>();
            UserEFT user;

            if (isUpdate)
            {
                user = DB.UserEFTs.Include(a => a.UserLimits).FirstOrDefault(a => a.UserID == userID);
                if (user == null)
                {
                    throw new Exception("User not found.");
                }

                if (user.Name != userName && DB.UserEFTs.Any(a => a.Name == userName && a.UserID != userID))
                {
                    throw new Exception("User name already exists: " + userName);
                }

                if (user.Name != userName) changes.Add("Name:" + user.Name + "->" + userName);
                if (user.FullName != fullName) changes.Add("FullName:" + user.FullName + "->" + fullName);
                if (user.PhoneNo != cellPhone) changes.Add("Phone:" + user.PhoneNo + "->" + cellPhone);
                if (user.Code != empId) changes.Add("Code:" + user.Code + "->" + empId);
                if (user.RoleID != roleID) changes.Add("Role:" + user.RoleID + "->" + roleID);
                if (user.BranchID != branchId) changes.Add("BranchId:" + user.BranchID + "->" + branchId);
                if (user.IsDisabled != isDisabled) changes.Add("Disabled:" + user.IsDisabled + "->" + isDisabled);

                user.ActivityStatus = 4;
            }
            else
            {
                if (DB.UserEFTs.Any(a => a.Name == userName))
                {
                    throw new Exception("User name already exists: " + userName);
                }

                user = new UserEFT
                {
                    Password = password,
                    ActivityStatus = 2,
                    LoginAttempt = 0,
                    ExpiresOn = DateTime.Now.AddDays(passwordExpire)
                };
                DB.UserEFTs.Add(user);
                changes.Add("New user");
            }

            user.Name = userName;
            user.FullName = fullName;
            user.PhoneNo = cellPhone;
            user.Code = empId;
            user.RoleID = roleID;
            user.BranchID = branchId;
            user.IsDisabled = isDisabled;
            user.ModifiedBy = modifiedBy;
            user.ModifiedOn = DateTime.Now;

            foreach (var limit in limits ?? new List<UserLimitEntity>())
            {
                var row = user.UserLimits.FirstOrDefault(a => a.Currency == limit.Currency);
                if (row == null)
                {
                    row = new UserLimit { Currency = limit.Currency };
                    user.UserLimits.Add(row);
                }
                else if (row.MakerLimit == limit.MakerLimit && row.CheckerLimit == limit.CheckerLimit && row.SendLimit == limit.SendLimit)
                {
                    continue;
                }

                row.MakerLimit = limit.MakerLimit;
                row.CheckerLimit = limit.CheckerLimit;
                row.SendLimit = limit.SendLimit;
                changes.Add(string.Format("{0} Limit M:{1} C:{2} S:{3}", limit.Currency, limit.MakerLimit, limit.CheckerLimit, limit.SendLimit));
            }

            DB.SaveChanges();
            notification = string.Join(", ", changes);
            Done(userName + " saved.");
        }

        /// <summary>
        /// Sets a new password and its expiry. A reset by an admin gives the user userStatus
        /// (PasswordReset: waiting for approval, then a forced change) and clears the wrong-password
        /// count. A change by the user (ChPass) makes active only a user that sign-in sent to change
        /// its password (status 3, or an expired password); a user waiting for approval stays
        /// waiting, and a locked user stays locked until an admin unlocks it.
        /// ModifiedBy becomes modifiedBy, or "changedBy:userId" for a change by the user. The fifth
        /// argument (4 from ChPass, 0 from a reset) is not used: no password history is kept.
        /// </summary>
        public bool UpdatePassword(UserEFT user, byte[] newPassword, int expiryDays, string changedBy, int history,
            string modifiedBy = null, UserStatus? userStatus = null)
        {
            Begin();
            try
            {
                user.Password = newPassword;
                user.ExpiresOn = DateTime.Now.AddDays(expiryDays);
                if (userStatus.HasValue)
                {
                    user.ActivityStatus = (int)userStatus.Value;
                    user.LoginAttempt = 0;
                }
                else if (user.ActivityStatus == 3)
                {
                    user.ActivityStatus = (int)EFTUserStatus.Active;
                }
                user.ModifiedBy = modifiedBy ?? string.Format("{0}:{1}", changedBy, user.UserID);
                user.ModifiedOn = DateTime.Now;
                DB.SaveChanges();
                Done("Password changed.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        /// <summary>Saves the user's new status; modifiedBy ("name:id" of the approver) goes to ModifiedBy.</summary>
        public void UpdateUserStatus(UserEFT user, int status, string modifiedBy)
        {
            Begin();
            try
            {
                user.ActivityStatus = status;
                user.ModifiedBy = modifiedBy;
                user.ModifiedOn = DateTime.Now;
                DB.SaveChanges();
                Done("User status updated.");
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>Clears the wrong-password count.</summary>
        public bool UnlockUser(long userId)
        {
            Begin();
            try
            {
                var user = DB.UserEFTs.FirstOrDefault(a => a.UserID == userId);
                if (user == null)
                {
                    Fail("User not found.");
                    return false;
                }
                user.LoginAttempt = 0;
                DB.SaveChanges();
                Done("User unlocked.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        /// <summary>The same as UnlockUser.</summary>
        public bool UncheckUserById(int id)
        {
            return UnlockUser(id);
        }

        public List<Role> GetRoles()
        {
            Begin();
            return DB.Roles.OrderBy(a => a.RoleID).ToList();
        }

        public List<int> GetPageIDsInRole(int roleId)
        {
            Begin();
            return DB.RolePages.Where(a => a.RoleID == roleId).Select(a => a.PageID).ToList();
        }

        /// <summary>
        /// Adds the pages to the role of that name (a new role when there is none) and sets its home
        /// page.
        /// </summary>
        public bool AddRole(string roleName, List<int> pageIds, string homePage)
        {
            Begin();
            try
            {
                var role = DB.Roles.FirstOrDefault(a => a.RoleName == roleName);
                if (role == null)
                {
                    role = new Role { RoleName = roleName };
                    DB.Roles.Add(role);
                }
                role.Description = homePage;
                DB.SaveChanges();

                var existing = DB.RolePages.Where(a => a.RoleID == role.RoleID).Select(a => a.PageID).ToList();
                foreach (var pageId in pageIds.Distinct().Where(a => !existing.Contains(a)))
                {
                    DB.RolePages.Add(new RolePage { RoleID = role.RoleID, PageID = pageId });
                }
                DB.SaveChanges();
                Done(roleName + " saved.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        public bool removePagesOfRole(int roleId)
        {
            Begin();
            try
            {
                DB.RolePages.RemoveRange(DB.RolePages.Where(a => a.RoleID == roleId).ToList());
                DB.SaveChanges();
                Done("Pages removed.");
                return true;
            }
            catch (Exception ex)
            {
                Fail(ex);
                return false;
            }
        }

        /// <summary>The paths ("/Outward/SendItem170.aspx") of the role's pages, for Session["page_list"].</summary>
        public List<string> GetPagesofRole(int roleId)
        {
            Begin();
            return (from rp in DB.RolePages
                    join p in DB.Pages on rp.PageID equals p.PageID
                    where rp.RoleID == roleId && p.PageUrl != null && p.PageUrl != ""
                    select p.PageUrl).ToList()
                .Select(a => "/" + a.TrimStart('/'))
                .ToList();
        }

        /// <summary>
        /// True when currentPage ("/User.aspx", the file name only) is one of the pages in pageList
        /// (from GetPagesofRole). No list (not signed in) gives false.
        /// </summary>
        public bool CheckAccess(object pageList, string currentPage)
        {
            Begin();
            var pages = pageList as IEnumerable<string>;
            if (pages == null || string.IsNullOrEmpty(currentPage))
            {
                return false;
            }
            var fileName = currentPage.Substring(currentPage.LastIndexOf('/') + 1);
            return pages.Any(a => string.Equals(a.Substring(a.LastIndexOf('/') + 1), fileName, StringComparison.OrdinalIgnoreCase));
        }

        public Role getRoleByUserID(long userId)
        {
            Begin();
            return DB.UserEFTs.Where(a => a.UserID == userId).Select(a => a.Role).FirstOrDefault();
        }
    }
}
