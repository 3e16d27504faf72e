/*
 * Reports that no serial number could be found, carrying a message only.
 */
using System;

namespace GartaTro.WelleVex.AsupParser.Core.Exceptions
{
    public class SerialNumberNotFoundException : Exception
    {
        public SerialNumberNotFoundException(string message) : base(message)
        {
        }
    }
}
