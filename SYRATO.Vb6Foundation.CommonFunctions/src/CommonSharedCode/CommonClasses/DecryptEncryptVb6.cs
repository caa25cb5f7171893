/*
 * Scrambles and unscrambles text byte by byte: the string becomes code page 1252 bytes, each byte
 * goes through MakeXor, and the bytes are read back as 1252 text. Both directions return an empty
 * string for null or whitespace-only input rather than echoing it.
 */
using System;
using System.Linq;
using System.Text;

using CommonSharedCode.CommonClasses;

namespace CommonSharedCode.CommonClasses
{
    public interface IDecryptEncryptVb6
    {
        string DecryptXorFromVb6(string data);

        string EncryptXorToVb6(string data);
    }

    public class DecryptEncryptVb6 : IDecryptEncryptVb6
    {
        public string DecryptXorFromVb6(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return string.Empty;
            }

            // The code-pages provider has to be registered before GetEncoding(1252) can resolve on
            // .NET Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var inputBytes = Encoding.GetEncoding(1252).GetBytes(data);

            var dataSb = new StringBuilder();

            for (var i = 0; i < inputBytes.Length; i++)
            {
                // Each byte is decoded on its own into one character, so the output has as many
                // characters as the input has 1252 bytes.
                dataSb.Append(Encoding.GetEncoding(1252).GetString(new[] { (byte)MakeXor(inputBytes[i]) }));
            }

            var returnString = dataSb.ToString();

            return returnString;
        }

        public string EncryptXorToVb6(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return string.Empty;
            }

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var utf8Bytes = Encoding.UTF8.GetBytes(data);
            // Encryption starts from UTF-8 bytes and converts them to 1252, whereas decryption
            // encodes straight to 1252.
            var encodedBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding(1252), utf8Bytes);

            var toBeEncryptedBytes = new byte[encodedBytes.Length];

            for (var i = 0; i < encodedBytes.Length; i++)
            {
                toBeEncryptedBytes[i] = (byte)MakeXor(encodedBytes[i]);
            }

            var returnString = Encoding.GetEncoding(1252).GetString(toBeEncryptedBytes);

            return returnString;
        }

        /// <summary>
        /// Space is swapped for zero before the XOR with 228 and zero for space after it, so a
        /// result byte is never 0: 32 becomes 0 ^ 228 = 228, and 228 becomes 0, which is returned
        /// as 32.
        /// </summary>
        private int MakeXor(int value)
        {
            if (value == 32)
            {
                value = 0;
            }

            var returnValue = value ^ 228;

            if (returnValue == 0)
            {
                returnValue = 32;
            }

            return returnValue;
        }
    }
}
