/*
 * AllSharesBody drops the closing Shares displayed count. SharesIdAndBody yields each share name
 * and block, and KeyValue splits block lines at their first colon and space.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class CifsSharesPattern
    {
        public const string AllSharesBody        = @"(?s)(.*)(?:Shares\sdisplayed)";
        public const string SharesIdAndBody      = @"(?:-{2,})(?:\sshare\s)(.+?)\s(?:-{2,})\n(?s)(.+?)\n{2}";
        public const string KeyValue             = KeyValuePattern.Key + @": " + KeyValuePattern.Value;
    }
}
