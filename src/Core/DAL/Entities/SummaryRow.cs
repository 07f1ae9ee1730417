namespace Core.DAL.Entities
{
    /// <summary>
    /// A row of the settlement/ILF summary of a day (ReportRepository.GetSummary/GetSummaryIlf).
    /// </summary>
    public class SummaryRow
    {
        public int Order { get; set; }
        public string Name { get; set; }
        public string Currency { get; set; }
        public int Count { get; set; }
        public decimal Amount { get; set; }
    }
}
