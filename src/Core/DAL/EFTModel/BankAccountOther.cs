/*
 * Entity for one currency's settlement account held by another bank; the context joins it to its
 * Bank row through BankCode.
 */
namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A settlement account of another bank.
    /// </summary>
    public class BankAccountOther
    {
        public long Id { get; set; }
        public string BankCode { get; set; }
        public string Currency { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// An integer here, while own accounts in BankAccount keep AcType as a name string.
        /// </summary>
        public int AcType { get; set; }
        public DateTime LastUpdate { get; set; }

        public Bank Bank { get; set; }
    }
}
