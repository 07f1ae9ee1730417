namespace Core.DAL.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// Reply of the transactions-by-account API.
    /// </summary>
    public class TxByAccResp
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public List<TxData> Transactions { get; set; }
    }
}
