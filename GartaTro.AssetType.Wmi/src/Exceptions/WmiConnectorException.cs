/*
 * Carries general WMI connector failures; the query methods catch it separately to log it and,
 * when optional, return null.
 */
using System;

namespace GartaTro.AssetType.Wmi.Exceptions
{
    public class WmiConnectorException : Exception
    {
        public WmiConnectorException(string message)
            : base(message)
        {
        }

        public WmiConnectorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
