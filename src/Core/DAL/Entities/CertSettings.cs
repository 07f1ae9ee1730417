namespace Core.DAL.Entities
{
    using System;

    /// <summary>
    /// Name and expiry of the signing certificate, from the settings.
    /// </summary>
    public class CertSettings
    {
        public string Cn { get; set; }
        /// <summary>Expiry as stored (text).</summary>
        public string Expiry { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
