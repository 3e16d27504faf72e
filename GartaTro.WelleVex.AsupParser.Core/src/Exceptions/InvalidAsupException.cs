/*
 * Wraps one of six specific failure exceptions as the inner cause. Each constructor accepts
 * exactly one of those types, so only they can be wrapped. MatchNotFoundException or a plain
 * Exception matches no overload and does not compile. A null literal is ambiguous across the
 * overloads and fails to compile as well.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class InvalidAsupException : Exception
    {
        public InvalidAsupException(string message, SectionNotFoundException innerException) : base(message,
            innerException)
        {
        }
        public InvalidAsupException(string message, VersionNotFoundException innerException) : base(message,
            innerException)
        {
        }
        public InvalidAsupException(string message, SerialNumberNotFoundException innerException) : base(message,
            innerException)
        {
        }
        public InvalidAsupException(string message, VersionNotSupportedException innerException) : base(message,
            innerException)
        {
        }
        public InvalidAsupException(string message, LineEndingNotSupportedException innerException) : base(message,
            innerException)
        {
        }
        public InvalidAsupException(string message, TruncatedAsupException innerException) : base(message,
            innerException)
        {
        }
    }
}
