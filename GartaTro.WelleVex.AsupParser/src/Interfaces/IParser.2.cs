/*
 * Contract for parsing input into a result, validating it, and reading its serial number and
 * version.
 */
using GartaTro.WelleVex.AsupParser.Core;

namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    public interface IParser
    {
        ParserResult Parse();
        void Validate();
        string GetSerialNumber();
        string GetVersion();
    }
}
