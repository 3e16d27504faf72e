/*
 * An exception with a message only; ManifestConsumerBase throws it when commit options types
 * differ.
 */
using System;

namespace GartaTro.Collector.Next.Exceptions
{
    public class MatchNotFoundException : Exception
    {
        public MatchNotFoundException(string s) : base(s)
        {
        }
    }
}
