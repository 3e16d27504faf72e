/*
 * Exception type carrying a message and optionally an inner exception, for failures that stop the
 * collector.
 */
using System;

namespace Collector.Common.Exceptions
{
    public class GartaTroCollectorCrashException : Exception
    {
        public GartaTroCollectorCrashException(string message) : base(message)
        {
        }

        public GartaTroCollectorCrashException(string message, Exception e) : base(message, e)
        {
        }
    }
}
