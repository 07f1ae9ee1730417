/*
 * Carries one outward payment request to the APIs: amount and currency, receiver and sender
 * details, purpose and remittance texts, reference ids, the caller's API user name and password,
 * and whether to only validate or also insert.
 */
namespace Core.DAL.Entities
{
    /// <summary>
    /// Request of the outward payment APIs.
    /// </summary>
    public class OutwardRequestData
    {
        /// <summary>
        /// Plain settable properties with no checks: amounts, codes and texts arrive exactly as the
        /// caller set them, so the reading API must validate them.
        /// </summary>
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string ReceivingBranchRt { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string SenderAccount { get; set; }
        public string SenderName { get; set; }
        public string MakerName { get; set; }
        public string Password { get; set; }
        public string Purpose { get; set; }
        /// <summary>3-digit category purpose.</summary>
        public string Prtry { get; set; }
        /// <summary>Remittance information.</summary>
        public string Ustrd { get; set; }
        public string InstructionForNextAgent { get; set; }
        public string CellNo { get; set; }
        public string CbsFtId { get; set; }
        public string ApiUserName { get; set; }
        public string AltitudeRequestId { get; set; }
        /// <summary>0 validate, 1 insert.</summary>
        public int RequestType { get; set; }
        public long BranchId { get; set; }
        public string BankCode { get; set; }
    }
}
