namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// The mobile number of a customer account, for SMS.
    /// </summary>
    public class AccountMobile
    {
        public string AccountNo { get; set; }
        public string MobileNo { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
