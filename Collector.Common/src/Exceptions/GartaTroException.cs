/*
 * Exception type whose message is either given directly or joined as "title: message".
 */
using System;

namespace Collector.Common.Exceptions
{
    public class GartaTroException : Exception
    {
        public GartaTroException(string message) : base(message)
        { }

        public GartaTroException(string title, string message) : base($"{title}: {message}")
        { }
    }
}
