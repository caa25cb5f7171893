/*
 * Turns strings into hexadecimal ciphertext and back using Rijndael in CBC mode. Crypt replaces
 * null or empty input with a fixed pattern, writes a four-byte length prefix plus the UTF-16 bytes
 * through a CryptoStream, and hex-encodes the result. Decrypt checks and parses the hex, reads the
 * length prefix back and maps the pattern back to an empty string. Both build a fresh algorithm
 * from CryptGetRijndael, so stored texts stay readable only while that configuration is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Versioning;
using SYRATO.Licensing.DataContracts;
using System.IO;
using System.Globalization;
using System.Security.Principal;


namespace SYRATO.Licensing
{
    internal static class Helper
    {
        /// <summary>
        /// Verschlüsselt den angegebenen Klartext.
        /// </summary>
        /// <param name="plainText">Der zu verschlüsselnde Klartext.</param>
        /// <returns>Der verschlüsselte Text.</returns>
        public static string Crypt(string plainText)
        {

            // Durch einen Bug im .Net-Framework kann keine Verschlüsselung für einen Leerstring gemacht werden, daher vorher auf einen Pattern abbilden.

            if (plainText == null || plainText.Length == 0)
                plainText = CryptGetEmptyStringPattern();


            // Verschlüsselung vorbereiten.

            ICryptoTransform rijndaelEncryptor = CryptGetRijndael().CreateEncryptor();

            // The writer feeds the crypto stream, which feeds the memory stream, so plaintext
            // leaves only as ciphertext.
            MemoryStream resultStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(resultStream, rijndaelEncryptor, CryptoStreamMode.Write);
            BinaryWriter cryptWriter = new BinaryWriter(cryptoStream);


            // Verschlüsselung ausführen.

            Byte[] plainTextBytes = Encoding.Unicode.GetBytes(plainText);
            // The Int32 prefix counts bytes, not characters: "abc" gives 6 UTF-16 bytes, so 4 + 6
            // = 10 plaintext bytes, which the default PKCS7 padding fills out to one 16-byte
            // block, giving 32 hex characters.
            cryptWriter.Write(Convert.ToInt32(plainTextBytes.Length));
            cryptWriter.Write(plainTextBytes);
            cryptWriter.Flush();
            // Closing the writer also closes the crypto stream, which flushes the final padded
            // block; reading the array before this would drop that block.
            cryptWriter.Close();

            Byte[] resultBytes = resultStream.ToArray();


            // Aufräumen.

            cryptoStream.Close();
            resultStream.Close();


            // Ergebnis zurückgeben.

            StringBuilder resultText = new StringBuilder();
            // Each byte becomes two uppercase hex digits, so output is always non-empty and of
            // even length, which is exactly what Decrypt checks for.
            for (int byteIndex = 0; byteIndex < resultBytes.Length; byteIndex++)
                resultText.Append(resultBytes[byteIndex].ToString("X2"));
            return resultText.ToString();
        }


        /// <summary>
        /// Entschlüsselt den angegebenen Krypt-Text.
        /// </summary>
        /// <param name="cryptText">Der zu entschlüsselnde Text.</param>
        /// <returns>Der entschlüsselte Klartext.</returns>
        /// <exception cref="System.ArgumentNullException">Der übergebene Krypt-Text ist null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Der übergebene Krypt-Text ist ein Leerstring oder hat eine ungerade Länge.</exception>
        /// <exception cref="System.ArgumentException">Der übergebene Krypt-Text enthält ungültige Zeichen.</exception>
        public static string Decrypt(string cryptText)
        {

            // Enschlüsselung vorbereiten.

            if (cryptText == null)
                throw new ArgumentNullException("cryptText");
            // An empty string is rejected here because Crypt never produces one.
            if (cryptText.Length == 0)
                throw new ArgumentOutOfRangeException("Der kryptierte Text hat eine Länge von 0.");
            if (cryptText.Length % 2 != 0)
                throw new ArgumentOutOfRangeException("Der kryptierte Text hat eine ungerade Länge.");

            Byte[] cryptBytes = new Byte[cryptText.Length / 2];
            try
            {
                // Digits are read in pairs, for example "0AFF" becomes 0x0A and 0xFF; upper and
                // lower case are both accepted.
                for (int index = 0; index < cryptBytes.Length; index++)
                    cryptBytes[index] = Byte.Parse(cryptText.Substring(index * 2, 2), NumberStyles.HexNumber);
            }
            catch
            {
                // Any parse failure is reported as this ArgumentException, and the original
                // exception is not kept.
                throw new ArgumentException("Der kryptierte Text enthält ungültige Zeichen.");
            }


            // Entschlüsselung ausführen.

            ICryptoTransform rijndaelDecryptor = CryptGetRijndael().CreateDecryptor();
            // Exceptions raised while decrypting are not caught here and reach the caller.
            BinaryReader cryptReader = new BinaryReader(
                new CryptoStream(new MemoryStream(cryptBytes), rijndaelDecryptor, CryptoStreamMode.Read));
            // Reads back the byte count Crypt wrote first; ReadBytes returns fewer bytes if the
            // stream ends early.
            Int32 plainTextByteLength = cryptReader.ReadInt32();
            Byte[] plainTextBytes = cryptReader.ReadBytes(plainTextByteLength);


            // Druch einen Bug im .Net-Framework wird bei der Verschlüsselung eines Leerstrings einen anderer Text geliefert, der hier maskiert werden muss.

            String plainText = Encoding.Unicode.GetString(plainTextBytes);
            // Any text equal to the pattern comes back empty, including one that was encrypted as
            // that literal text.
            if (plainText == CryptGetEmptyStringPattern())
                plainText = string.Empty;


            // Ergebnis zurückgeben.

            return plainText;
        }


        /// <summary>
        /// Holt eine Implementierung des Standardverschlüsselungsalgorithmus ab.
        /// </summary>
        /// <returns>Die Instanz des Standardverschlüsselungsalgorithmus.</returns>
        private static RijndaelManaged CryptGetRijndael()
        {
            // Every call builds a new instance with identical settings, which is what lets Decrypt
            // read Crypt's output; changing the mode, the key size or either byte array makes
            // earlier ciphertexts unreadable.
            return new RijndaelManaged
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                KeySize = 128,
                IV = CryptGetIV(),
                Key = CryptGetIV(),
            };
        }


        /// <summary>
        /// Holt den Initialisierungsvektor der Kryptographie ab.
        /// </summary>
        /// <returns>Der Initialisierungsvektor.</returns>
        private static Byte[] CryptGetIV()
        {
            // Guid.ToByteArray always returns 16 bytes, the size of a 128-bit key and of
            // Rijndael's default block.
            Guid iv = new Guid("{00000000-0000-0000-0000-000000000001}");
            return iv.ToByteArray();
        }


        /// <summary>
        /// Holt den Schlüssel der Kryptographie ab.
        /// </summary>
        /// <returns>Der Schlüssel.</returns>
        private static Byte[] CryptGetKey()
        {
            Guid guidA = new Guid("{00000000-0000-0000-0000-000000000002}");
            Guid guidB = new Guid("{00000000-0000-0000-0000-000000000003}");
            Byte[] key = new Byte[32];
            // The two 16-byte arrays fill the 32-byte buffer, the first at offset 0 and the second
            // at offset 16.
            guidA.ToByteArray().CopyTo(key, 0);
            guidB.ToByteArray().CopyTo(key, 16);
            return key;
        }

        /// <summary>
        /// Erstellt für einen leeren String einen bestimmten Textpattern.
        /// </summary>
        /// <returns>Das Textpattern für einen Leerstring.</returns>
        private static String CryptGetEmptyStringPattern()
        {
            // Crypt and Decrypt both compare against this exact literal, so it must stay identical
            // in both directions.
            return "{37C40D#F323174a6$88879}";
        }

    }
}
