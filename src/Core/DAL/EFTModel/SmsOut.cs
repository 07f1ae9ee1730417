namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// An SMS waiting to be sent.
    /// </summary>
    public class SmsOut
    {
        public long Id { get; set; }
        public string MobileNo { get; set; }
        public string Text { get; set; }
        public int Status { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
