/*
 * Without singleline mode, Message matches only when a single line follows the From: preamble,
 * that is, a notice rather than a table. Each table pattern takes a table from its header through
 * its closing rule.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.ServerUsage
{
    public static class FilesysCompressionPattern
    {
        public const string Message             = @"(?:From:.*?)\n\s*\n(?:Active Tier:\n)?(.*)\Z";        
        public const string ActiveTierTable     = @"(?ms)(?:From:.*?)\n\s*\n(?:Active Tier:\n)?((?:.*?(?:^-{2,}?).*?$){2})";
        public const string CloudTierTable      = @"(?ms)(?:Cloud Tier:)\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string CurrentlyUsedTable  = @"(?ms)(?:Currently Used:\*)\n((?:.*?(?:^-{2,}?).*?$){2})";
    }
}
