namespace Core.Utilities
{
    /// <summary>
    /// Names of the settings rows in the database. The same strings are used as Session keys
    /// (the decrypted CBS passwords) and as "?type=" values of UnAuthorized.aspx.
    /// </summary>
    public static class DALSettings
    {
        public const string PasswordExpiry = "PasswordExpiry";
        public const string PasswordMinLength = "PasswordMinLength";
        public const string PasswordSpecialChar = "PasswordSpecialChar";
        public const string StopOutward = "StopOutward";
        public const string BalanceEnquiryInterval = "BalanceEnquiryInterval";
        public const string BranchOutRetTime = "BranchOutRetTime";
        public const string IsBranchUserMakeOpen = "IsBranchUserMakeOpen";
        public const string IsFridayOpen = "IsFridayOpen";
        public const string IsSaturdayOpen = "IsSaturdayOpen";
        public const string CertificateCn = "CertificateCn";
        public const string CertificateExpiry = "CertificateExpiry";
        public const string CBS_Inputer_Pass = "CBS_Inputer_Pass";
        public const string CBS_Authorizer_Pass = "CBS_Authorizer_Pass";

        /// <summary>Sub folder of the outward path for message text files; ends with a separator
        /// because ViewMessage appends the file name directly.</summary>
        public const string PATH_out_temp = "temp/";

        /// <summary>
        /// AES key (256 bit) and IV of the stored CBS passwords. They must never change, or the
        /// stored passwords can no longer be read.
        /// </summary>
        public static readonly byte[] CBS_AES_Key =
        {
            0x52, 0x74, 0x67, 0x73, 0x43, 0x62, 0x73, 0x4B, 0x65, 0x79, 0x31, 0x37, 0x30, 0x30, 0x35, 0x35,
            0x9A, 0x3C, 0x11, 0xE4, 0x58, 0x0D, 0xB7, 0x62, 0x2F, 0xC1, 0x84, 0x4E, 0x7B, 0x16, 0xA9, 0xD3
        };

        public static readonly byte[] CBS_AES_IV =
        {
            0x49, 0x56, 0x52, 0x74, 0x67, 0x73, 0x43, 0x62, 0x73, 0x3A, 0x7E, 0x05, 0x91, 0x2D, 0x6C, 0xF0
        };
    }
}
