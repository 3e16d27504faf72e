/*
 * The inline options in ActiveTierTable apply only after their position, so the From: line and the
 * line after it are each read as one line before the table.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedFilesystemLayer
{
    public static class MtreeShowCompressionPattern
    {        
        public const string Message                 = @"(\*{4}\s.+)";
        public const string ActiveTierTable         = @"From:.+\n.*\n(?:(?:Active Tier):\n)?(?ms)((?:.*?(?:^-{2,}?).*?$){2})";
        public const string CloudTierTable          = @"(?ms)(?:Cloud Tier):?\n((?:.*?(?:^-{2,}?).*?$){2})";
    }
}
