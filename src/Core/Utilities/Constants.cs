namespace Core.Utilities
{
    public static class Constants
    {
        /// <summary>BizSvc of the business application header.</summary>
        public const string BizSvc = "RTGS";

        /// <summary>BizSvc (and local instrument code) of the pacs.009 return.</summary>
        public const string BizSvcRet = "RTGS_RET";

        /// <summary>BankAccount.AcType of the own settlement accounts (the same text as SettAccType.S).</summary>
        public const string Settlement = "S";

        /// <summary>BankAccount.AcType of the ILF accounts.</summary>
        public const string ILF = "ILF";

        /// <summary>"status=" value of the not completed lists.</summary>
        public const string NotCompleted = "NotCompleted";

        /// <summary>Password of new users and of reset passwords; it must be changed at the first login.</summary>
        public const string FirstPassword = "Rtgs@1234";
    }
}
