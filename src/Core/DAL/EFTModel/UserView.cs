namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// Row of the view UserView: a user with its branch and role names.
    /// </summary>
    public class UserView
    {
        public long UserID { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Code { get; set; }
        public string PhoneNo { get; set; }
        public int ActivityStatus { get; set; }
        public int? LoginAttempt { get; set; }
        public DateTime ExpiresOn { get; set; }
        public bool IsDisabled { get; set; }
        public string ModifiedBy { get; set; }
        public long BranchID { get; set; }
        public string BranchName { get; set; }
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    }
}
