/*
 * Exception type for this serializer, with constructors that take a plain message or a format
 * string with arguments, optionally wrapping an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.DHSerializer.Contracts.SharedContracts
{
    public class DHSerializerException : Exception
    {
        public DHSerializerException() { }

        public DHSerializerException(string message) : base(message) { }

        /// <summary>
        /// The message is built with string.Format, so a malformed format string or a placeholder
        /// index beyond args throws FormatException instead.
        /// </summary>
        public DHSerializerException(string format, params object[] args) : base(string.Format(format, args)) { }

        public DHSerializerException(string message, Exception innerException) : base(message, innerException) { }

        public DHSerializerException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException) { }

        /// <summary>
        /// Lets the exception be rebuilt during runtime serialization.
        /// </summary>
        protected DHSerializerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
