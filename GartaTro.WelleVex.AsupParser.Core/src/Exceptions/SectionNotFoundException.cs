/*
 * Reports that a named section was absent, carrying a message only.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class SectionNotFoundException : Exception
    {
        public SectionNotFoundException(string message) : base(message)
        {

        }
    }
}
