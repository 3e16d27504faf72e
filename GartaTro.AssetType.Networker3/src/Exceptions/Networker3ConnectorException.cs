/*
 * Exception the connector throws for error statuses, and also the wrapper for unexpected failures,
 * with the cause kept as inner.
 */
using System;

namespace GartaTro.AssetType.Networker3.Exceptions
{
    public class Networker3ConnectorException : Exception
    {
        public Networker3ConnectorException(string message, Exception inner)
            : base(message, inner) { }
        public Networker3ConnectorException(string message)
            : base(message) { }
    }
    
}
