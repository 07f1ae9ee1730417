namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A message from head office to one branch.
    /// </summary>
    public class BranchMessage
    {
        public long MessageID { get; set; }
        public long BranchId { get; set; }
        public string BankCode { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
