/*
 * An Exception subclass with two constructors: one takes only a message, the other also keeps an
 * inner exception.
 */
using System;

namespace GartaTro.AssetType.Unity.Exceptions
{
    public class UnityCollectorException : Exception
    {
        public UnityCollectorException(string message, Exception inner)
            : base(message, inner)
        {
        }
        public UnityCollectorException(string message)
            : base(message)
        {
        }
    }
}
