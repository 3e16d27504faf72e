/*
 * Exception whose only constructor requires both a message and the causing inner exception.
 */
using System;

namespace GartaTro.AssetType.Rubrik.Exceptions
{
    public class RubrikConnectionException : Exception
    {
        public RubrikConnectionException(string message, Exception ex) : base(message, ex) { }
    }
}
