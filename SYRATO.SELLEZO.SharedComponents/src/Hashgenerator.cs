/*
 * Returns the 64-byte SHA-512 digest of the given bytes, creating and disposing a hasher on each
 * call.
 */
using System.Security.Cryptography;

namespace SYRATO.SELLEZO.SharedComponents_;

public class HashGenerator
{
    public static byte[] GetHash(byte[] data)
    {
        byte[] hash;
        using (var sha512 = SHA512.Create())
        {
            hash = sha512.ComputeHash(data);
        }
        return hash;
    }
}
