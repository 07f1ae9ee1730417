namespace Core.DAL.Entities
{
    /// <summary>
    /// A row of the balance grid of the dashboard.
    /// </summary>
    public class BalanceRow
    {
        public string Currency { get; set; }
        public decimal OpBl { get; set; }
        public decimal CurrBl { get; set; }
        public decimal CrAmount { get; set; }
        public decimal DrAmount { get; set; }
        public int CrCount { get; set; }
        public int DrCount { get; set; }
    }
}
