namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// Return (pacs.004) of an outward item, one at most per item.
    /// </summary>
    public class EdrOutReturn
    {
        public long Id { get; set; }
        public long EdrOutId { get; set; }
        public string TransactionId { get; set; }
        public string ReturnCode { get; set; }
        public string ReturnMessage { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
