/*
 * Exception that pairs a message with the inner exception that caused it.
 */
using System;

namespace GartaTro.AssetType.Rubrik.Exceptions
{
    public class RubrikCollectorException : Exception
    {
        public RubrikCollectorException(string message, Exception ex) : base(message, ex) { }
    }
}
