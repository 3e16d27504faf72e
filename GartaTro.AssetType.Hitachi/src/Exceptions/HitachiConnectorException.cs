/*
 * Exception type with two constructors: one takes a message only, the other also takes the
 * underlying cause.
 */
using System;

namespace GartaTro.AssetType.Hitachi.Exceptions
{
    public class HitachiConnectorException: Exception
    {
        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public HitachiConnectorException(string message, Exception inner) : base(message, inner)
        {
        }

        public HitachiConnectorException(string message) : base(message)
        {
        }
    }
}
