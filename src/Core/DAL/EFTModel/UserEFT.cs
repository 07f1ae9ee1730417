namespace Core.DAL.EFTModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A user of the portal.
    /// </summary>
    public class UserEFT
    {
        public long UserID { get; set; }
        /// <summary>Login name.</summary>
        public string Name { get; set; }
        public string FullName { get; set; }
        /// <summary>Employee id.</summary>
        public string Code { get; set; }
        public string PhoneNo { get; set; }
        public byte[] Password { get; set; }
        /// <summary>0 active, 2 new and waiting for approval, 3 must change password, 4 changed and waiting for approval.</summary>
        public int ActivityStatus { get; set; }
        /// <summary>Wrong passwords in a row; the user is locked at Settings.WrongPasswordCount.</summary>
        public int? LoginAttempt { get; set; }
        public DateTime ExpiresOn { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>"name:id" of the user who made the last change.</summary>
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long BranchID { get; set; }
        public int RoleID { get; set; }

        public Branch Branch { get; set; }
        public Role Role { get; set; }
        public ICollection<UserLimit> UserLimits { get; set; } = new List<UserLimit>();

        /// <summary>Branch name for log texts; the branch id when Branch was not loaded.</summary>
        [NotMapped]
        public string BranchNameExt
        {
            get { return Branch != null ? Branch.BranchName : BranchID.ToString(); }
        }
    }
}
