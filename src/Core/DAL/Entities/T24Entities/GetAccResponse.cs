/*
 * Holds the outcome of a T24 account look-up: a success flag with error code and message, then the
 * account's number, name, currency, address, balance as text, mobile and email.
 */
namespace Core.DAL.Entities.T24Entities
{
    /// <summary>
    /// Reply of the T24 account look-up.
    /// </summary>
    public class GetAccResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string AccNo { get; set; }
        public string Name { get; set; }
        public string Currency { get; set; }
        public string Address { get; set; }
        public string Balance { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
    }
}
