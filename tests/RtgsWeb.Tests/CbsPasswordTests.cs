using System;
using System.Text;
using RtgsWeb.Utilities;
using Xunit;

namespace RtgsWeb.Tests
{
    /// <summary>
    /// CBSSetting stores the core-banking passwords with AESEncrypter and Login decrypts them into the session.
    /// </summary>
    public class CbsPasswordTests
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("0123456789abcdef0123456789abcdef");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("fedcba9876543210");

        [Fact]
        public void StoredPasswordDecryptsToWhatWasEntered()
        {
            var stored = Convert.ToBase64String(AESEncrypter.Encrypt("inputer" + "Pass#1", Key, IV));

            Assert.Equal("inputerPass#1", AESEncrypter.Decrypt(Convert.FromBase64String(stored), Key, IV));
        }
    }
}
