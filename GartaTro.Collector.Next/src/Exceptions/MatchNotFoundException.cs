/*
 * Signals that commit options arrived with an unexpected runtime type.
 */
using System;

namespace GartaTro.Collector.Next.Exceptions
{
    public class MatchNotFoundException : Exception
    {
        public MatchNotFoundException(string s)
            : base(s)
        {

        }
    }
}
