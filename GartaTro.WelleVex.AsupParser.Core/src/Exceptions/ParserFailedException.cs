/*
 * Carries a message and the underlying cause of a failed parse. ParserResult exposes it.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class ParserFailedException : Exception
    {
        public ParserFailedException(string message, Exception innerException) : base(
            message, innerException)
        {
            
        }
    }
}
