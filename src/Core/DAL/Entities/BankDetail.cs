namespace Core.DAL.Entities
{
    /// <summary>
    /// Bank data cached in Application["bank_details"], keyed by the 3-digit bank code.
    /// </summary>
    public class BankDetail
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string RoutingNo { get; set; }
        public string SwiftCode { get; set; }
    }
}
