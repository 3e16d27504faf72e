/*
 * Written for this build from its caller (RubrikConnector.SafeExecutor), after the same class in
 * the Cohesity collector library: the cluster cannot be reached or a request failed.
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
