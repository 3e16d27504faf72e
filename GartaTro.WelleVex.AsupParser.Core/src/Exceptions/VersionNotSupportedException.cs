using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    /// <summary>
    /// Reports a recognised-format version that is not accepted, with a message.
    /// </summary>
    public class VersionNotSupportedException : Exception
    {
        public VersionNotSupportedException(string message) : base(message)
        {
        }
    }
}
