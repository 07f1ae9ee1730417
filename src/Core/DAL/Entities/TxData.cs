namespace Core.DAL.Entities
{
    using System;

    /// <summary>
    /// One transaction in the reply of the transactions-by-account API.
    /// </summary>
    public class TxData
    {
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public int Type { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string RecvSendAcc { get; set; }
        public string RecvSendName { get; set; }
        public DateTime Date { get; set; }
    }
}
