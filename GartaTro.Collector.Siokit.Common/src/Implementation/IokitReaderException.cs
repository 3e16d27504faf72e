/*
 * Exception type for malformed or unreadable input found while parsing, with an optional inner
 * exception for wrapped failures.
 */
using System;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class IokitReaderException : Exception
    {
        public IokitReaderException(string msg) : base(msg)
        {
        }

        public IokitReaderException(string msg, Exception ex) : base(msg, ex)
        {
        }
    }
}
