namespace Core.DAL.Entities.T24Entities
{
    /// <summary>
    /// Reply of a T24 fund transfer call.
    /// </summary>
    public class FtResponse
    {
        public bool Success { get; set; }
        /// <summary>True when the bridge could not be reached or answered badly; false when T24 refused.</summary>
        public bool BridgeError { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string T24TxId { get; set; }
    }
}
