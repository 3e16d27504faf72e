/*
 * Exception signalling rejected credentials, wrapping the connector error that triggered it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Exceptions {
    [ExcludeFromCodeCoverage]
    public class InvalidCredentialsException : Exception {
        public InvalidCredentialsException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
