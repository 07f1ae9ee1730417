namespace Core.DAL.Entities
{
    /// <summary>
    /// Reply of the outward payment APIs.
    /// </summary>
    public class OutwardResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string TransactionId { get; set; }
    }
}
