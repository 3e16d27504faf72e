/*
 * Passes a message, and optionally an inner exception, to the base Exception without adding data
 * or behaviour of its own.
 */
using System;

namespace GartaTro.AssetType.PowerMax.Exceptions
{
    public class PowerMaxPerformanceException : Exception
    {
        public PowerMaxPerformanceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public PowerMaxPerformanceException(string message)
            : base(message)
        {
        }
    }
}
