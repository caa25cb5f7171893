using System;

namespace SYRATO.SELLEZO.ServerApp_.Helper
{
    /// <summary>
    /// The TCS keeps its login names encrypted with the business framework's own scheme. That
    /// scheme is not part of this code base, so no decryption is made up here: the call fails and
    /// the caller's error path reports it.
    /// </summary>
    public static class BusinessFrameworkDecryption
    {
        public static string Decrypt(string encrypted)
        {
            throw new NotSupportedException("Die Entschlüsselung der TCS-Anmeldenamen ist in dieser Installation nicht verfügbar.");
        }
    }
}
