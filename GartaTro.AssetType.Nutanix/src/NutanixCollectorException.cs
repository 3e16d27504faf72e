/*
 * Wraps a message and an inner exception into a collector-specific exception type.
 */
namespace GartaTro.AssetType.Nutanix
{
    using System;

    internal class NutanixCollectorException : Exception
    {
        public NutanixCollectorException(string message, Exception ex)
            : base(message, ex) {; }
    }
}
