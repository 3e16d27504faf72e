/*
 * The cluster cannot be reached or a request failed; RubrikConnector.SafeExecutor throws it. It
 * follows the class of the same name in the Cohesity collector library.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class ConnectivityException : Exception
    {
        public ConnectivityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
