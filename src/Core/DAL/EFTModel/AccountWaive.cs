namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// An account that pays no charge.
    /// </summary>
    public class AccountWaive
    {
        public string AccountNo { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
