/*
 * Asks the transactions-by-account API for one account's transactions between two dates, carrying
 * the caller's API user name and password.
 */
namespace Core.DAL.Entities
{
    using System;

    /// <summary>
    /// Request of the transactions-by-account API.
    /// </summary>
    public class TxByAccReqData
    {
        public string Account { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string ApiUserName { get; set; }
        public string Password { get; set; }
    }
}
