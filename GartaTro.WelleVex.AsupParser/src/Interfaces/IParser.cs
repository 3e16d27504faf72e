/*
 * Contract for parsing a report, validating it, and reading its serial number and version.
 */
using GartaTro.WelleVex.AsupParser.Core;

namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    /// <summary>
    /// Parser interface
    /// </summary>
    public interface IParser
    {
        ParserResult Parse();

        void Validate();

        string GetSerialNumber();

        string GetVersion();
    }
}
