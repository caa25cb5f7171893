/*
 * Encrypts and decrypts byte arrays with AES, using a caller-supplied key and the same fixed
 * initialization vector in both directions, so Decrypt reverses Encrypt only when given the
 * identical key. Both methods write the input through a CryptoStream in write mode into a
 * MemoryStream and return the collected output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SYRATO.DHSerializer_
{
    /// <summary>
    /// Klasse stellt statische Verschlüsselungs- und Entschlüsselungsmethoden zur Verfügung.
    /// </summary>
    internal static class Cryptography
    {
        /// <summary>
        /// Shared by Encrypt and Decrypt; its UTF-8 bytes must come to 16, the AES block size, or
        /// setting aes.IV throws.
        /// </summary>
        private static byte[] _initializeVector = Encoding.UTF8.GetBytes("0gebx6bEsunMYnlD");
        internal static byte[] Encrypt(byte[] plainMessage, byte[] privateKey)
        {
            if (plainMessage == null)
                throw new ArgumentNullException(nameof(plainMessage));
            if (privateKey == null)
                throw new ArgumentNullException(nameof(privateKey));
            using (var aes = new AesManaged())
            {

                // The key must be a length AES accepts (16, 24 or 32 bytes); DHSerializer passes a
                // 32-byte SHA-256 derived key, so AES-256 is used.
                aes.Key = privateKey;
                aes.IV = _initializeVector;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plainMessage, 0, plainMessage.Length);
                        // Close flushes the final padded block into ms, so ToArray must come after
                        // it; ToArray still works on the MemoryStream after it has been closed.
                        cs.Close();
                        var encryptedMessage = ms.ToArray();
                        return encryptedMessage;
                    }
                }
            }
        }
        internal static byte[] Decrypt(byte[] encryptedMessage, byte[] privateKey)
        {
            if (encryptedMessage == null)
                throw new ArgumentNullException(nameof(encryptedMessage));
            if (privateKey == null)
                throw new ArgumentNullException(nameof(privateKey));
            using (var aes = new AesManaged())
            {
                aes.Key = privateKey;
                aes.IV = _initializeVector;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(encryptedMessage, 0, encryptedMessage.Length);
                        // Closing here processes the last block and strips its padding, so a wrong
                        // key or altered data typically raises a CryptographicException at this
                        // point.
                        cs.Close();
                        var plainMessage = ms.ToArray();
                        return plainMessage;
                    }
                }
            }
        }
    }
}
