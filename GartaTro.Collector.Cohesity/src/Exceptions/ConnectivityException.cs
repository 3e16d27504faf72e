/*
 * Exception raised when the connector cannot reach or talk to the cluster, wrapping the original
 * error.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Exceptions {
    [ExcludeFromCodeCoverage]
    public class ConnectivityException : Exception {
        public ConnectivityException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
