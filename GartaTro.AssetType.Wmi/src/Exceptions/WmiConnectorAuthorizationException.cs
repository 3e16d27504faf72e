/*
 * Signals a WMI connection refused for lack of access; it is raised on UnauthorizedAccessException
 * and does not derive from WmiConnectorException, so it is caught separately.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Wmi.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class WmiConnectorAuthorizationException : Exception
    {
        public WmiConnectorAuthorizationException()
        {
        }

        public WmiConnectorAuthorizationException(string message)
            : base(message)
        {
        }

        public WmiConnectorAuthorizationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
