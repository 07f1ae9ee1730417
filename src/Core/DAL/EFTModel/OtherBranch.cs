namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A branch in the routing directory of all banks, keyed by its 9-digit routing number.
    /// </summary>
    public class OtherBranch
    {
        public string RoutingNo { get; set; }
        public string BranchName { get; set; }
        public string BankCodeFK { get; set; }
        /// <summary>RTGSType; 0 invalid.</summary>
        public short Type { get; set; }

        public Bank Bank { get; set; }
    }
}
