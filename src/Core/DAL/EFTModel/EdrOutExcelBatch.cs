/*
 * Holds one parsed row of a batch Excel upload and is not mapped to any table. Unlike EdrOutExcel,
 * each row carries its own sender account and name.
 */
namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// One row of an uploaded batch Excel file (not a table).
    /// </summary>
    [Serializable]
    public class EdrOutExcelBatch
    {
        public string SenderAcc { get; set; }
        public string SenderName { get; set; }
        public string ReceivingBankRt { get; set; }
        public string ReceiverBranchName { get; set; }
        public string ReceiverBankName { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string ReceiverAcc { get; set; }
        public string ReceiverName { get; set; }
        public string Priority { get; set; }
        public string Purpose { get; set; }
        public int Status { get; set; }
    }
}
