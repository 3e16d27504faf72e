/*
 * Exception the connector throws for failed requests and HTTP error statuses, with a user-facing
 * message and an optional underlying cause.
 */
using System;

namespace GartaTro.AssetType.NetBackup2.Exceptions
{
    public class NetBackup2ConnectorException : Exception
    {
        public NetBackup2ConnectorException(string message, Exception inner) : base(message, inner)
        {
        }

        public NetBackup2ConnectorException(string message) : base(message)
        {
        }
    }
}
