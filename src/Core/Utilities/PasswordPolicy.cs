/*
 * Holds five minimum counts, set once in the constructor, and checks a password against them in
 * IsValid, which returns false at the first minimum that is not met. A special character is any
 * character that is neither a letter nor a digit, so spaces and punctuation both count.
 */
namespace Core.Utilities
{
    using System.Linq;

    public class PasswordPolicy
    {
        private readonly int minLength;
        private readonly int minUpper;
        private readonly int minLower;
        private readonly int minSpecial;
        private readonly int minNumeric;

        public PasswordPolicy(int minLength, int minUpper, int minLower, int minSpecial, int minNumeric)
        {
            this.minLength = minLength;
            this.minUpper = minUpper;
            this.minLower = minLower;
            this.minSpecial = minSpecial;
            this.minNumeric = minNumeric;
        }

        /// <summary>True when the password meets every minimum.</summary>
        public bool IsValid(string password)
        {
            // A null password fails even when every minimum is zero.
            if (password == null || password.Length < minLength) return false;
            if (password.Count(char.IsUpper) < minUpper) return false;
            if (password.Count(char.IsLower) < minLower) return false;
            if (password.Count(char.IsDigit) < minNumeric) return false;
            if (password.Count(c => !char.IsLetterOrDigit(c)) < minSpecial) return false;
            return true;
        }
    }
}
