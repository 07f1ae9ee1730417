/*
 * Encrypts and decrypts byte arrays and strings with Rijndael in CBC mode, using a key derived
 * from a passphrase, salt, hash name and iteration count through PasswordDeriveBytes. The public
 * wrappers take every parameter from the static fields of EncryptionParametre, so data decrypts
 * only while those fields hold the same values used to encrypt it. The string overloads convert
 * UTF-8 text to ciphertext bytes and then to Base64, and reverse that on decryption.
 * Encrypt(String) turns any exception into an empty string, while Decrypt(String) lets exceptions
 * reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace Core.Utilities
{
    public class EncryptionManager
    {
        /// <summary>
        /// Derives the key and IV from the arguments and runs the plaintext through a write-mode
        /// CryptoStream into memory; Decrypt mirrors every derivation step, so both methods must
        /// receive identical arguments.
        /// </summary>
        private static Byte[] Encrypt(Byte[] plainText, String passPhrase, String saltValue, String hashAlgorithm, Int32 passwordIterations, String initVector, Int32 keySize)
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            var plainTextBytes = plainText;

            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // keySize is in bits, so the default 256 requests 256 / 8 = 32 bytes, a 256-bit key;
            // the IV comes from the ASCII bytes of initVector and must match the default 128-bit
            // block size.
            var keyBytes = password.GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };

            var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            var memoryStream = new MemoryStream();
            var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // Writes the final padded block; without it the last block is missing. With the
            // default PKCS7 padding, 20 plaintext bytes become 32 ciphertext bytes, and 16 bytes
            // also become 32.
            cryptoStream.FlushFinalBlock();

            var cipherTextBytes = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();

            return cipherTextBytes;
        }

        protected static Byte[] Decrypt(Byte[] cipherText, String passPhrase, String saltValue, String hashAlgorithm, Int32 passwordIterations, String initVector, Int32 keySize)
        {
            var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            var cipherTextBytes = cipherText;

            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            var keyBytes = password.GetBytes(keySize / 8);

            var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };

            var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            var memoryStream = new MemoryStream(cipherTextBytes);
            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            // Padding makes the plaintext no longer than the ciphertext, so a buffer of ciphertext
            // length is enough. The returned count trims it: 32 ciphertext bytes holding 20
            // plaintext bytes give a count of 20, and only those 20 bytes are copied out.
            var plainTextBytes = new Byte[cipherTextBytes.Length];

            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            var decryptedBytes = new Byte[decryptedByteCount];

            memoryStream.Close();
            cryptoStream.Close();

            Array.Copy(plainTextBytes, decryptedBytes, decryptedByteCount);
            return decryptedBytes;
        }

        public static Byte[] EncryptText(String plainText)
        {
            var encoding = new UTF8Encoding();
            return Encrypt(encoding.GetBytes(plainText), EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
        }

        public static Byte[] EncryptText(Byte[] plainText)
        {
            var bytes = Encrypt(plainText, EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
            return bytes;
        }

        public static Byte[] DecryptText(Byte[] cipherText)
        {
            var bytes = Decrypt(cipherText, EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
            return bytes;
        }

        /// <summary>
        /// Any failure, including a null input, comes back as an empty string rather than an
        /// exception, so callers cannot tell an error from an empty result.
        /// </summary>
        public static String Encrypt(String input)
        {
            try
            {
                var encoding = new UTF8Encoding();
                var cryptoBytes = EncryptText(encoding.GetBytes(input));
                return Convert.ToBase64String(cryptoBytes);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Input must be valid Base64 of ciphertext made with the same parameters; otherwise the
        /// format or cryptographic exception is rethrown unchanged.
        /// </summary>
        public static String Decrypt(String input)
        {
            try
            {
                var encoding = new UTF8Encoding();
                var cryptoBytes = DecryptText(Convert.FromBase64String(input));
                return encoding.GetString(cryptoBytes);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Shared, writable settings that the wrappers above read on every call. Changing any field
    /// changes the derived key or IV, and text encrypted before the change no longer decrypts.
    /// </summary>
    class EncryptionParametre
    {
        public EncryptionParametre()
        {
        }
        public static String passPhrase = "<PASS_PHRASE>";
        public static String saltValue = "<SALT_VALUE>";
        public static String hashAlgorithm = "SHA1";
        public static Int32 passwordIterations = 2;
        public static String initVector = "<INIT_VECTOR_16>"; // must be 16 bytes
        public static Int32 keySize = 256;
    }
}
