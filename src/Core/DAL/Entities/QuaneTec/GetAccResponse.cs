/*
 * Holds the outcome of a QuaneTec account look-up: a success flag with error code and message, and
 * the account's number, name, balance as text, signature image bytes, operating mode, status and
 * mobile.
 */
namespace Core.DAL.Entities.QuaneTec
{
    /// <summary>
    /// Reply of the QuaneTec account look-up.
    /// </summary>
    public class GetAccResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string AccNo { get; set; }
        public string Name { get; set; }
        public string Balance { get; set; }
        /// <summary>Signature image.</summary>
        public byte[] Image { get; set; }
        public string OpMode { get; set; }
        public string Status { get; set; }
        public string Mobile { get; set; }
    }
}
