/*
 * Stats yields one block per CTX: entry. Ctx splits each line at its first colon and drops
 * trailing whitespace from the value.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class ReplicationStatusPattern
    {
        public const string Message                 = @"\*{4}.+";
        public const string Stats                   = @"(?s)(CTX:.+?)(?=CTX|\Z)";
        public const string Ctx                     = @"(?m)^(.+?):[ \t]*(.*)(?<!\s)";
    }
}
