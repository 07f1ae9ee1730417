namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A branch of an own bank.
    /// </summary>
    public class Branch
    {
        public long BranchId { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string BranchShortName { get; set; }
        public string RoutingNumber { get; set; }
        public string PrivateBranchCode { get; set; }
        /// <summary>0 active.</summary>
        public int Rowstate { get; set; }
        /// <summary>Company id of the branch in T24.</summary>
        public string BranchIdCbs { get; set; }
        /// <summary>The head-office branch of its bank.</summary>
        public bool IsDefault { get; set; }
        public string BankCode { get; set; }

        public Bank Bank { get; set; }
    }
}
