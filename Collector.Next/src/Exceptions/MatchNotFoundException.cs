/*
 * Message-only exception, thrown when commit options do not match the contract type.
 */
using System;

namespace Collector.Next.Exceptions
{
    public class MatchNotFoundException : Exception
    {
        public MatchNotFoundException(string s) : base(s)
        {
        }
    }
}
