/*
 * Reports that the input was cut short, carrying a message only.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class TruncatedAsupException : Exception
    {
        public TruncatedAsupException(string message) : base(message)
        {
        }
    }
}
