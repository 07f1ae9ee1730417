namespace Core.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Core.DAL.Entities;

    public static class DALUtilities
    {
        /// <summary>Request types stored with MessageRepository.AddReqResponse.</summary>
        public enum OutwardReqType
        {
            BusinessDay = 1
        }

        // Weights of the routing number check digit, one per digit of the first eight.
        private static readonly int[] CheckDigitWeights = { 3, 7, 1, 3, 7, 1, 3, 7 };

        /// <summary>
        /// Check digit of the first 8 digits of a routing number: the weighted sum (3, 7, 1, ...)
        /// plus the check digit is a multiple of 10.
        /// </summary>
        public static string CalculateCheckDigit(this string first8)
        {
            var sum = 0;
            for (var i = 0; i < 8; i++)
            {
                sum += (first8[i] - '0') * CheckDigitWeights[i];
            }
            return ((10 - sum % 10) % 10).ToString();
        }

        /// <summary>True when rt is 9 digits and its last digit is the right check digit.</summary>
        public static bool VerifyCheckDigit(this string rt)
        {
            if (rt == null || rt.Length != 9 || !rt.All(char.IsDigit)) return false;
            return CalculateCheckDigit(rt.Substring(0, 8)) == rt.Substring(8, 1);
        }

        /// <summary>
        /// The certificate with this CN whose expiry date is the given date, from the user's
        /// personal store; null when there is none (or the store cannot be read).
        /// </summary>
        public static X509Certificate2 GetCertFromWinKeyStore(string cn, DateTime expiry)
        {
            if (string.IsNullOrEmpty(cn)) return null;
            try
            {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    return store.Certificates
                        .Cast<X509Certificate2>()
                        .FirstOrDefault(c => c.HasPrivateKey
                                             && c.GetNameInfo(X509NameType.SimpleName, false) == cn
                                             && c.NotAfter.Date == expiry.Date);
                }
                finally
                {
                    store.Close();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Name ('_' shown as a space) and number of each value of the enum.</summary>
        public static List<NameValue> GetNameValueFromEnum(Type enumType)
        {
            return GetNameValueFromEnum(enumType,
                Enum.GetValues(enumType).Cast<object>().Select(Convert.ToInt32).Distinct().ToList());
        }

        /// <summary>Name and number of the given values of the enum, in the given order.</summary>
        public static List<NameValue> GetNameValueFromEnum(Type enumType, List<int> only)
        {
            return only.Select(v => new NameValue
            {
                Name = Enum.GetName(enumType, Enum.ToObject(enumType, v)).Replace('_', ' '),
                Value = v.ToString()
            }).ToList();
        }

        /// <summary>Stored form of a password: SHA-256 of its ASCII bytes.</summary>
        public static byte[] GetPasswordByteArray(this string pwd)
        {
            using (var sha = new SHA256Managed())
            {
                return sha.ComputeHash(Encoding.ASCII.GetBytes(pwd));
            }
        }

        public static bool CompareBytes(byte[] a, byte[] b)
        {
            if (a == null || b == null) return a == b;
            return a.SequenceEqual(b);
        }

        /// <summary>Message/transaction id: bank code (3) + ddMMyy + sequence padded to 7 digits.</summary>
        public static string GetTxId(BankDetail bank, DateTime now, string seq)
        {
            return bank.RoutingNo.Substring(0, 3) + now.ToString("ddMMyy") + seq.PadLeft(7, '0');
        }

        /// <summary>
        /// Lists the FTP folder to check the connection. Returns a helper for that folder, or null
        /// when the folder cannot be reached; message says which.
        /// </summary>
        public static FtpHelper TestFtp(string url, string user, string pass, out string message)
        {
            var ftp = new FtpHelper(url, user, pass);
            try
            {
                ftp.ListDirectory();
                message = "FTP connection successful: " + ftp.Url;
                return ftp;
            }
            catch (Exception ex)
            {
                message = "FTP connection failed: " + ftp.Url + " " + ex.FullMessage();
                return null;
            }
        }
    }
}
