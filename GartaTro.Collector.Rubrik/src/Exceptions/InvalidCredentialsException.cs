/*
 * Written for this build from its caller (RubrikConnector.SafeExecutor), after the same class in
 * the Cohesity collector library: a login failure recognised from the exception text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
