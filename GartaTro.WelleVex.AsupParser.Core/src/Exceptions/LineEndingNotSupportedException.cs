/*
 * Reports input whose line endings the parser does not accept, with a message.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class LineEndingNotSupportedException : Exception
    {
        public LineEndingNotSupportedException(string message) : base(message)
        {
        }
    }
}
