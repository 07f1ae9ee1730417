namespace Core.DAL.EFTModel
{
    /// <summary>
    /// Row of the view BranchDetails: a routing-directory branch for dropdowns (Details = "name:routing", value RoutingNo).
    /// </summary>
    public class BranchDetails
    {
        public string RoutingNo { get; set; }
        public string BranchName { get; set; }
        public string BankCode { get; set; }
        public short Type { get; set; }
        public string Details { get; set; }
    }
}
