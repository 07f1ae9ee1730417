namespace Core.DAL.EFTModel
{
    using System;

    /// <summary>
    /// Return of an inward item.
    /// Convention for the two navigations to EdrIn (the code reads both):
    ///   EdrIn  (EdrInId)       = the received item that is returned (the "parent"; GetReturnByParent finds the
    ///                            return by this id);
    ///   EdrIn1 (ReturnEdrInId) = the stored return record: an EdrIn row that the repository makes as a copy of the
    ///                            received item (same LocalInstrument, amount, accounts, OtherBank, OwnBranch) with
    ///                            its own TransactionId/MessageId.
    /// As the copy carries the received item's data, XmlBuilder004 (ids from EdrIn1) and XMLBuilder009 (data from
    /// EdrIn1, /MREF/ from EdrIn) both get what they need.
    /// </summary>
    public class EdrInReturn
    {
        public long EdrInReturnId { get; set; }
        public long EdrInId { get; set; }
        public long? ReturnEdrInId { get; set; }
        public int Status { get; set; }
        /// <summary>E.g. "AC01".</summary>
        public string ReturnCode { get; set; }
        /// <summary>"CODE : text".</summary>
        public string ReturnMessage { get; set; }
        public string MakerName { get; set; }
        /// <summary>Error text of the core banking system, if any.</summary>
        public string MessageCbs { get; set; }
        public DateTime CreationDate { get; set; }

        public EdrIn EdrIn { get; set; }
        public EdrIn EdrIn1 { get; set; }
    }
}
