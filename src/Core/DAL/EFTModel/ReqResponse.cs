namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// A request sent to the RTGS system (business day, camt.060 ...) and its response.
    /// </summary>
    public class ReqResponse
    {
        public long Id { get; set; }
        public string MessageId { get; set; }
        public short ReqType { get; set; }
        public DateTime CreationTime { get; set; }
        public string Response { get; set; }
        public DateTime? ResponseTime { get; set; }
    }
}
