/*
 * Extension helpers: enum names as words, stepping dates by business days, money text for doubles,
 * and string encryption and decryption passed to EncryptionManager.
 */
namespace RtgsWeb.Utilities
{
    using System;
    using Core.Utilities;

    public static class DALExtension
    {
        public static string ToWordsDal(this Enum enumObject)
        {
            return enumObject.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Each counted day steps one calendar day in the direction of the sign and keeps stepping
        /// past Saturdays and Sundays. Friday plus 1 gives Monday, and Monday minus 1 gives the
        /// previous Friday. A count of 0 returns the date unchanged, even on a weekend.
        /// </summary>
        public static DateTime AddBusinessDays(this DateTime current, int days)
        {
            var sign = Math.Sign(days);
            var unsignedDays = Math.Abs(days);

            for (var i = 0; i < unsignedDays; i++)
            {
                do
                {
                    current = current.AddDays(sign);
                }
                while (current.DayOfWeek == DayOfWeek.Saturday ||
                    current.DayOfWeek == DayOfWeek.Sunday);
            }

            return current;
        }

        public static string MoneyFormatDal(this double value, string currency = "BDT")
        {
            try
            {
                return value.ToString("N") + " " + currency;
            }
            catch
            {
                return value.ToString();
            }
        }

        public static string Encrypt(this string st)
        {
            return EncryptionManager.Encrypt(st);
        }

        public static string Decrypt(this string st)
        {
            return EncryptionManager.Decrypt(st).Replace("\0", string.Empty);
        }
    }
}
