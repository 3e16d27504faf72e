/*
 * An exception type that adds no state of its own beyond Exception.
 */
using System;

namespace Gartatro.AssetType.PowerProtect.Exceptions
{
    public class PowerProtectVersionNotSupportedException : Exception
    {
        /// <summary>
        /// The message passes unchanged to Exception, and no inner exception is stored.
        /// </summary>
        public PowerProtectVersionNotSupportedException(string message) : base(message)
        {
        }
    }
}
