/*
 * Exception type for connector failures, optionally wrapping the underlying cause or a server
 * message.
 */
using System;

namespace GartaTro.AssetType.Isilon.Exceptions
{
    public class IsilonConnectorException : Exception
    {
        public IsilonConnectorException(string message, Exception inner) : base(message, inner)
        {
        }

        public IsilonConnectorException(string message) : base(message)
        {

        }
    }
}
