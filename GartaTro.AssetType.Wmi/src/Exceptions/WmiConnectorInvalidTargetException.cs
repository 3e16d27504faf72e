/*
 * Signals an unreachable WMI target: it is raised when connecting throws COMException and, unlike
 * WmiConnectorException, escapes as is.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Wmi.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class WmiConnectorInvalidTargetException : Exception
    {
        public WmiConnectorInvalidTargetException(string message)
            : base(message)
        {
        }

        public WmiConnectorInvalidTargetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
