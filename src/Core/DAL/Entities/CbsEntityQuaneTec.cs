namespace Core.DAL.Entities
{
    /// <summary>
    /// A row of the Excel file made for the QuaneTec core banking system.
    /// </summary>
    public class CbsEntityQuaneTec
    {
        /// <summary>"01" or "02".</summary>
        public string Type { get; set; }
        public string Acc { get; set; }
        public string Amount { get; set; }
    }
}
