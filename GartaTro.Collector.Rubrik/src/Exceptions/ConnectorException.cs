/*
 * Exception type that carries only a caller-supplied message, with no inner exception.
 */
using System;

namespace GartaTro.Collector.Rubrik.Exceptions
{
    public class ConnectorException : Exception
    {
        public ConnectorException(string message)
            : base(message)
        {
        }
    }
}
