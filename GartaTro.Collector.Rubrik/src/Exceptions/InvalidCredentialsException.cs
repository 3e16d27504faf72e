/*
 * A login failure recognised from the exception text; RubrikConnector.SafeExecutor throws it. It
 * follows the class of the same name in the Cohesity collector library.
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
