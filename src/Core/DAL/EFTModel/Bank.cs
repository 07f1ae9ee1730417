namespace Core.DAL.EFTModel
{
    /// <summary>
    /// A bank, keyed by the 3-digit prefix of its routing numbers.
    /// </summary>
    public class Bank
    {
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string ShortName { get; set; }
        public string SwiftCode { get; set; }
        public string DefaultRoutingNo { get; set; }
    }
}
