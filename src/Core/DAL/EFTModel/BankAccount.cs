namespace Core.DAL.EFTModel
{
    /// <summary>
    /// An account of an own bank at the central bank (settlement, ILF ...).
    /// </summary>
    public class BankAccount
    {
        public long Id { get; set; }
        public string BankCode { get; set; }
        /// <summary>A SettAccType name / Constants.Settlement / Constants.ILF.</summary>
        public string AcType { get; set; }
        public string Currency { get; set; }
        public string Number { get; set; }
        public decimal Balance { get; set; }
    }
}
