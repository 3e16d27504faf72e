/*
 * Reports that no version string could be found, carrying a message only.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class VersionNotFoundException : Exception
    {
        public VersionNotFoundException(string message) : base(message)
        {
        }
    }
}
