/*
 * Cuts server-usage blocks out of a report, and most bodies stop before the next blank line, which
 * the lookahead leaves unconsumed.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class ServerUsagePattern
    {
        public const string ActiveTier = @"(?s)(Active.+?):\n(.*?)(?=\n{2})";
        public const string CloudTier = @"(?s)(Cloud Tier)\n(.*?)(?=\n{2})";
        public const string Total = @"(?s)(Total:)\n(.*?)(?=\n{2})";
        public const string CloudTierUnitWiseSpaceUsage = @"(?s)(Cloud Tier unit-wise space usage)\n(.*?)(?=\n{2})";
        /// <summary>
        /// The body takes everything after the 19-dash underline, through to the end of the input.
        /// </summary>
        public const string FilesysCompression = @"(?s)(Filesys.+)\n-{19}\s+(.*)(?=\Z)";
    }
}
