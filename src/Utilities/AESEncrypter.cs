/*
 * Encrypts a string to AES ciphertext and decrypts it back, with the caller supplying key and IV.
 * AesManaged's defaults apply: CBC mode with PKCS7 padding. The text passes through StreamWriter
 * and StreamReader as UTF-8. Decrypt needs the same key and IV that Encrypt used.
 */
namespace RtgsWeb.Utilities
{
    using System.IO;
    using System.Security.Cryptography;

    public class AESEncrypter
    {
        public static byte[] Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted;
            using (AesManaged aesAlg = new AesManaged())
            {
                // The key must be 16, 24 or 32 bytes and the IV 16 bytes; other lengths throw
                // here.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(Key, IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        // Read only after the writer is disposed. Disposing it closes the
                        // CryptoStream, which writes the final padded block; reading earlier would
                        // lose that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        public static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
        {
            string plaintext = null;
            using (AesManaged aesAlg = new AesManaged())
            {
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(Key, IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A wrong key or IV usually fails the padding check here and throws
                            // CryptographicException.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
