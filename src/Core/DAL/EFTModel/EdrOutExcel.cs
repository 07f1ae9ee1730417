namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// One row of an uploaded one-to-many Excel file (not a table). Kept in Session between postbacks.
    /// </summary>
    [Serializable]
    public class EdrOutExcel
    {
        public string ReceivingBankRt { get; set; }
        public string ReceiverBranchName { get; set; }
        public string ReceiverBankName { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string ReceiverAcc { get; set; }
        public string ReceiverName { get; set; }
        public string Purpose { get; set; }
        public string ReceiverEmail { get; set; }
        /// <summary>NBR customs fields joined by spaces.</summary>
        public string RemitInfo { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsValidForCBS { get; set; }
        public int Status { get; set; }
    }
}
