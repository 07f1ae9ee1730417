namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A free-format bank-to-bank message (sent or received).
    /// </summary>
    public class RtgsMessage
    {
        public long Id { get; set; }
        public string TransactionId { get; set; }
        /// <summary>First four letters of the BIC of the other bank.</summary>
        public string OtherBank { get; set; }
        public string Text { get; set; }
        public bool IsInward { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
