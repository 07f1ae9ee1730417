namespace Core.Utilities
{
    // The enums the pages, builders and repositories share. All are int-based: several are read
    // back with "foreach (int n in Enum.GetValues(..))".
    //
    // Sibling pages (055/170) name the same state differently; such names share one value, so a
    // value written under one name is found under the other. Members that are labels of one
    // switch stay distinct.
    //
    // ToString of a value with several names gives the name that Enum's binary search over the
    // sorted values meets first, not the first declared one. The members of such groups are
    // ordered so that under Mono it gives the canonical name (Created, Sent, Remake, ReadyToSend,
    // Completed, S, RTGS_SSCT, RTGS_FICT, Customer, ...); adding or removing a member can change
    // that, so check ToString again after any change.

    /// <summary>Outgoing item status (EdrOut.Status).</summary>
    public enum OutItemStatus
    {
        Nothing = 0,

        // a new item waiting for the checker
        CREATED = 1,
        ForChecker = 1,
        ForCheckerApproval = 1,
        Created = 1,
        PendingItem = 1,
        ReadyToCheck = 1,
        MakeToCheck = 1,
        Unauthorized = 1,
        EditPending = 1,

        // the XML file is written
        Sent = 2,
        Release2 = 2,
        SettleInProgress = 2,
        BatchSubmitted = 2,

        // sent back to the maker
        REMAKE = 3,
        ForRemake = 3,
        Remake = 3,
        Reject = 3,
        RemoveReconfigure = 3,
        RemakeRequested = 3,

        // checked, waiting to be sent
        ReadySend = 4,
        Checked = 4,
        ReadyToSend = 4,
        SCLSigned = 4,

        Rejected = 5,
        Cancelled = 6,
        Deleted = 7,
        COMPLETED_DELETED = 7,

        FutureDated = 8,
        InActive = 8,

        AllBatchFinal = 10,
        Completed = 10,
        Settled = 10,
        SCLFileReceived = 10,

        Pending = 14,
        Processing = 15,
        InProcess = 15,
        SentAck = 18,
        SentAcknowledged = 18,
        SentNotAcknowledged = 19,
        SentNak = 19,
        SentFailed = 20,

        BridgeError = 21,

        Reversed = 54,
        Reversed54 = 54,

        PrePushForward = 99,
    }

    /// <summary>Incoming item status (EdrIn.Status).</summary>
    public enum InItemStatus
    {
        NotSet = 0,

        // received, waiting for the maker
        ForExchange = 1,
        Maker = 1,
        Recallable = 1,

        // marked for return by the maker, waiting for the checker
        UnderProcess = 2,
        Recalling = 2,
        ReturnPendingChecker = 2,
        InvalidPendingProc = 2,

        // return approved by the checker, waiting to be sent
        ReturnACKed = 3,
        ReturnApproved = 3,
        ReturnedByChecker = 3,
        WaitingToSend = 3,

        Returned = 4,
        ReturnFileSent = 4,
        Recalled = 4,

        Valid = 5,
        Accepted = 5,

        Dishonoured = 6,
        Dishonored = 6,
        DishonorPending = 6,

        // core banking bridge error, to be retried by the checker
        OnHold = 7,
        BridgedEdrReception = 7,

        ForSending = 8,

        Completed = 10,
        Complete = 10,
        EoDCompleted = 10,
        Entered = 10,
    }

    /// <summary>Item kind (EdrOut/EdrIn ItemType).</summary>
    public enum ItemType
    {
        // no type filter in repository queries
        All = -1,

        Transaction = 0,
        Item = 0,
        Transfer = 0,
        Financial = 0,
        Outward = 0,
        OUT = 0,

        Reverse = 1,
        OR = 1,
        InwardReturn = 1,
        Return = 1,

        Liquidity = 2,
        ILF = 2,

        CtsCredit = 10,
        Inward = 10,
        InwardTransaction = 10,
        ExchIn = 10,

        Dd = 11,
        DD = 11,
    }

    /// <summary>Item types written into "?type=" links (numbers, not names).</summary>
    public static class ItemTypes
    {
        public const int Outward = (int)ItemType.Outward;
        public const int ExchRtnIn = (int)ItemType.InwardReturn;
    }

    /// <summary>Priority; the value padded to 4 digits is the ServiceLevel code.</summary>
    public enum OutItemPriority
    {
        High = 11,
        High_11 = 11,
        Normal = 30,
        Normal_30 = 30,
        Low = 98,
        Low_98 = 98,
    }

    public enum OutItemType
    {
        Rtgs = 0,
        ILFReturn = 2,
        Batch = 5,
    }

    public enum BatchType
    {
        OUTWARD = 0,
        Outward = 0,
        Temp = 5,
    }

    /// <summary>The names are the ISO codes stored in the database.</summary>
    public enum Currency
    {
        BDT = 0,
        USD = 1,
        EUR = 2,
        JPY = 3,
        GBP = 4,
        BTN = 5,
    }

    /// <summary>The name is the BankAccount.AcType text; all name the own settlement account ("S").</summary>
    public enum SettAccType
    {
        OT = 0,
        NotApplicable = 0,
        SettDebtorAc = 0,
        S = 0,
        RTGS = 0,
        Main = 0,
        TreasuryInv = 0,
    }

    /// <summary>Audit log entry type.</summary>
    public enum ActionType
    {
        Login = 1,
        AddUser = 2,
        UpdateUser = 3,
        UserUpdated = 3,
        UserVerified = 4,
        UserUnlockedByAdmin = 5,
        OB_ADD = 6,
        OB_MODIFY = 7,
        New = 8,
        Check = 9,
        Our_New = 10,
        OurChecker = 11,
        NewItem = 12,
        Created = 13,
        OutwardCreation = 14,
        OutwardTransactionNew = 15,
        Maker = 16,
        ItemOperationMaker = 17,
        RTGSEDR = 18,
        BATCH = 19,
        BatchOut = 20,
        Edit = 21,
        Modify = 22,
        Approved = 23,
        Reject = 24,
        MakerReject = 25,
        ERROR = 26,
        Error99 = 27,
        Operational_Error = 28,
        Sent3 = 29,
        ReadyToSend2Sent = 30,
        Security_ActionSucceed = 31,
        Reverse = 32,
        Inserted8 = 33,
        StatusUpdate = 34,
        ReturnEdrIn = 35,
        Change = 36,
    }

    /// <summary>Category purpose; the value as 3 digits is EdrOut.CategoryPurpose.</summary>
    public enum TransactionCodeRtgs
    {
        Commercial = 1,
        FundTransfer = 1,
        CUSTOMER_CURR_TRANSFER_INSIDE_NEPAL = 1,
        InstitutionalCreditTransfer = 1,
        IssuerInitiated = 1,
        Purpose170 = 1,
        CustomerCreditTransfer = 1,
        FCI_CREDIT = 41,
        FTI_COMMISION_DEBIT = 42,
        // the NBR payment code, under the names the pages use
        NBR_PAYMENT = 170,
        NBRPay170 = 170,
        SWIFT_RTGSNonPayment = 170,
        PaymentNoCollectionFromCentralBank = 170,
        NbrPayment055 = 170,
    }

    /// <summary>The name is the local instrument code written into the XML.</summary>
    public enum LocalInstrumentEnum
    {
        CUST_TYPE = 0,
        CUSTOMER = 0,
        RTGS_SSCT = 0,
        Customer = 0,

        // the code of FI transfers (pacs.009)
        RTGS_FICT = 1,
        F055_InterBank_FundTransfer = 1,
    }

    /// <summary>EdrOut.LocalInstrument: 0 customer transfer (pacs.008), 1 FI transfer (pacs.009).</summary>
    public enum LocalInstrument
    {
        Cts = 0,
        Transfer = 0,
        EBFTCTU = 0,
        Fcy = 1,
        Rtgssp = 1,
        ForServiceMessages = 1,
        EBFTDDU = 2,
    }

    /// <summary>
    /// The name with '_' turned into '.' is the message definition id; ToString gives
    /// pacs_008_001_04 and pacs_009_001_04 under Mono (see the note at the top; keep this order).
    /// </summary>
    public enum MessageDefinition
    {
        pacs_008_001 = 0,
        pacs_008_001_04 = 0,
        pacs_009_001_04 = 1,
        pacs_009_001_04_RTGS_FICT = 1,
    }

    public enum TransactionTypeRtgs
    {
        CUSTOMER = 0,
        Customer = 0,
        T1_FIToFITransfer = 0,
    }

    public enum EdrType
    {
        REMIT_OUT = 0,
        INWARD_REJECT = 1,
    }

    public enum EdrStatus
    {
        Rejected_by_NRTA = 3,
        WaitingExecution = 3,
    }

    public enum TransactionStatus
    {
        Batched = 1,
        Sent = 2,
        Submitted = 4,
        Settled = 10,
        Created = 100,
    }

    public enum EftStatus
    {
        WaitingForValidate = 1,
        WaitingForModify = 100,
    }

    public enum EFTStatus
    {
        Created = 1,
        SprintPaymentExcelFormatAccepted = 100,
    }

    /// <summary>UserEFT.ActivityStatus: 0 active, 2 new/reset (pending approval), 3 must change password, 4 update pending.</summary>
    public enum EFTUserStatus
    {
        Active = 0,
        Deactive = 5,
        Deleted = 6,
    }

    public enum UserStatus
    {
        PasswordReset = 2,
    }

    /// <summary>OtherBranch.Type; 0 is invalid.</summary>
    public enum RTGSType
    {
        LOCAL = 1,
        FOREX = 2,
        MISC = 3,
    }

    /// <summary>Branch type filter, the same numbers as RTGSType.</summary>
    public enum BranchType
    {
        English = 1,
        Btn = 1,
        Foreign = 2,
        Fcy = 2,
        Misc = 3,
        MiscDirect = 3,
    }

    public enum FileType
    {
        EXCEL_170 = 1,
        Sent = 2,
    }

    public enum GetTxReqType
    {
        GetTxOrig = 0,
        Transaction = 0,
    }

    public enum DalOperationType
    {
        ILF = 2,
    }

    public enum ApiSuccessCode
    {
        Success = 0,
        Error = 1,
    }

    /// <summary>The name is the BizSvc text of the header.</summary>
    public enum BizSvcEnum
    {
        GENERAL = 0,
        swift_fincopy = 1,
    }

    public enum MailingType
    {
        IncomingTransaction = 1,
    }

    public enum Instruments
    {
        InwardSessionClose = 1,
    }

    public enum Service
    {
        Ilf = 11,
    }

    public enum TransactionType
    {
        Customer = 0,
        Financial = 1,
    }

    public enum TransactionCode
    {
        Rtgs = 1,
    }

    public enum InOut
    {
        Outward = 0,
    }

    public enum TransactionItemType
    {
        Normal = 0,
    }

    public enum ItemTypeRtgs
    {
        CreditWithDebitRequest = 0,
    }

    public enum LocalInstrumentRtgs
    {
        Salary = 0,
    }

    public enum MsgType
    {
        TYPE_202 = 0,
    }

    public enum InstructionType
    {
        Sent = 0,
    }

    public enum TxType
    {
        Transfer = 0,
    }
}
