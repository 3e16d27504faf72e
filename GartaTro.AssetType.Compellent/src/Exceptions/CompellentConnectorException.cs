/*
 * Defines the exception the connector raises for failed or unreadable requests, optionally
 * carrying the underlying cause.
 */
using System;

namespace GartaTro.AssetType.Compellent.Exceptions
{
    public class CompellentConnectorException : Exception
    {
        public CompellentConnectorException(string message, Exception inner) : base(message, inner)
        {
        }

        public CompellentConnectorException(string message) : base(message)
        {
        }
    }
}
