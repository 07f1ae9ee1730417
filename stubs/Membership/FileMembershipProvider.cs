// Stand-in for the membership store behind the EFT_Proj/Account pages (Login, Register, ChangePassword): that
// store is a sign-in service that can't be had here. It keeps its accounts apart from the RTGS users, one line
// each in App_Data/membership.txt of the site (name, e-mail, salt, SHA-256 of salt and password, tab-separated).
// Only what the Login, CreateUserWizard and ChangePassword controls call is done; the rest is not supported.
namespace FileMembership
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web.Hosting;
    using System.Web.Security;

    /// <summary>
    /// Every call reads the whole file afresh, and every change writes all of it back, each under
    /// one static lock. Names match ignoring case, and a password is accepted when SHA-256 of the
    /// stored salt followed by the password equals the stored hash. Passwords shorter than six
    /// characters are refused both on creation and on change. CreateUser ignores the approval flag,
    /// question, answer and key, and returns a user shown as approved and not locked out.
    /// ValidateUser counts no failed attempts.
    /// </summary>
    public class FileMembershipProvider : MembershipProvider
    {
        private static readonly object FileLock = new object();

        private class Account
        {
            public string Name, Email, Salt, Hash;
        }

        private static string FilePath
        {
            get { return HostingEnvironment.MapPath("~/App_Data/membership.txt"); }
        }

        private static List<Account> Read()
        {
            if (!File.Exists(FilePath)) return new List<Account>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 4)
                .Select(p => new Account { Name = p[0], Email = p[1], Salt = p[2], Hash = p[3] }).ToList();
        }

        private static void Write(List<Account> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, accounts.Select(a => string.Join("\t", a.Name, a.Email, a.Salt, a.Hash)));
        }

        private static string Hash(string salt, string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
        }

        private static Account Find(List<Account> accounts, string name)
        {
            return accounts.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private MembershipUser ToUser(Account a)
        {
            return new MembershipUser(Name, a.Name, a.Name, a.Email, null, null, true, false,
                DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.MinValue);
        }

        public override bool ValidateUser(string username, string password)
        {
            lock (FileLock)
            {
                var account = Find(Read(), username);
                return account != null && account.Hash == Hash(account.Salt, password ?? "");
            }
        }

        public override MembershipUser CreateUser(string username, string password, string email,
            string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey,
            out MembershipCreateStatus status)
        {
            lock (FileLock)
            {
                var accounts = Read();
                if (string.IsNullOrWhiteSpace(username) || username.Contains("\t"))
                    status = MembershipCreateStatus.InvalidUserName;
                else if (string.IsNullOrEmpty(password) || password.Length < MinRequiredPasswordLength)
                    status = MembershipCreateStatus.InvalidPassword;
                else if (Find(accounts, username) != null)
                    status = MembershipCreateStatus.DuplicateUserName;
                else
                {
                    var account = new Account { Name = username.Trim(), Email = (email ?? "").Replace("\t", " "), Salt = Guid.NewGuid().ToString("N") };
                    account.Hash = Hash(account.Salt, password);
                    accounts.Add(account);
                    Write(accounts);
                    status = MembershipCreateStatus.Success;
                    return ToUser(account);
                }
                return null;
            }
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            lock (FileLock)
            {
                var accounts = Read();
                var account = Find(accounts, username);
                if (account == null || account.Hash != Hash(account.Salt, oldPassword ?? "")
                    || string.IsNullOrEmpty(newPassword) || newPassword.Length < MinRequiredPasswordLength)
                    return false;
                account.Hash = Hash(account.Salt, newPassword);
                Write(accounts);
                return true;
            }
        }

        public override string ApplicationName { get; set; } = "/";
        public override bool EnablePasswordReset => false;
        public override bool EnablePasswordRetrieval => false;
        public override bool RequiresQuestionAndAnswer => false;
        public override bool RequiresUniqueEmail => false;
        public override int MaxInvalidPasswordAttempts => 0;
        public override int PasswordAttemptWindow => 0;
        public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Hashed;
        public override int MinRequiredPasswordLength => 6;
        public override int MinRequiredNonAlphanumericCharacters => 0;
        public override string PasswordStrengthRegularExpression => "";

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) => throw new NotSupportedException();
        public override string GetPassword(string username, string answer) => throw new NotSupportedException();
        public override string ResetPassword(string username, string answer) => throw new NotSupportedException();
        public override void UpdateUser(MembershipUser user) => throw new NotSupportedException();
        public override bool UnlockUser(string userName) => throw new NotSupportedException();
        public override MembershipUser GetUser(string username, bool userIsOnline) => throw new NotSupportedException();
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) => throw new NotSupportedException();
        public override string GetUserNameByEmail(string email) => throw new NotSupportedException();
        public override bool DeleteUser(string username, bool deleteAllRelatedData) => throw new NotSupportedException();
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override int GetNumberOfUsersOnline() => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
    }
}
