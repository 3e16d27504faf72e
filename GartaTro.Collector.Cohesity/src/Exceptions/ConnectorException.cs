/*
 * Exception carrying a status-based message from the connector.
 */
using System;

namespace GartaTro.Collector.Cohesity.Exceptions
{
    public class ConnectorException : Exception
    {
        public ConnectorException(string message)
            : base(message)
        {
        }
    }
}
