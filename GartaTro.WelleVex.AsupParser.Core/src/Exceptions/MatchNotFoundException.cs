/*
 * Reports that an expected regex match was absent, carrying only a message.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class MatchNotFoundException : Exception
    {
        public MatchNotFoundException(string message) : base(message)
        {
        }
    }
}
