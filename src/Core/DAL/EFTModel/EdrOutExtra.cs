namespace Core.DAL.EFTModel
{
    /// <summary>
    /// Extra data of an outward item (the e-mail addresses, the maker).
    /// </summary>
    public class EdrOutExtra
    {
        public long EdrOutId { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }
        public long? MakerUserId { get; set; }
    }
}
