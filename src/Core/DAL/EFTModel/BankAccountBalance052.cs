namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A balance report (camt.052) of an own account for one day; the latest CreationTime wins.
    /// </summary>
    public class BankAccountBalance052
    {
        public long Id { get; set; }
        public long AccId { get; set; }
        public DateTime DateBalance { get; set; }
        public DateTime CreationTime { get; set; }
        public decimal? AmountOPBD { get; set; }
        public decimal? AmountCLBD { get; set; }
        public decimal? CrAmount { get; set; }
        public decimal? DrAmount { get; set; }
        public int CrCount { get; set; }
        public int DrCount { get; set; }
    }
}
