namespace Core.DAL.Repo
{
    using System;

    /// <summary>
    /// The EFT (BACH clearing house) figures shown on the head-office dashboard when ShowBachSummary is set.
    /// </summary>
    public class BachRepo : RepositoryBase
    {
        /// <summary>
        /// The EFT net settlement of the own bank for the day, as text. This database holds no BACH data, so the
        /// figure is "N/A".
        /// </summary>
        public string GetEftSettlement(string ownBankCode, DateTime date)
        {
            Begin();
            Done("No EFT settlement data");
            return "N/A";
        }
    }
}
