using System;

namespace SYRATO.SELLEZO.SharedContracts_.Exceptions
{
    /// <summary>
    /// The OSA id of this installation is not set.
    /// </summary>
    [Serializable]
    public class OsaIdEmptyException : Exception
    {
        public OsaIdEmptyException()
            : base("Die OSA-Id ist leer.")
        {
        }

        public OsaIdEmptyException(string message)
            : base(message)
        {
        }
    }
}
