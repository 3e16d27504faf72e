/*
 * Message catches an error notice, and Table ends with the second line that starts with dashes.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class EnclosureShowTopologyPattern
    {
        public const string Message = @"\*{4} Error.+";
        public const string Table   = @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}";
    }
}
