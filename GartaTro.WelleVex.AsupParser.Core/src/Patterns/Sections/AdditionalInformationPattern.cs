/*
 * Captures each block's title in group 1 and its body in group 2. The body ends at two newlines,
 * except daily consumption, which ends at three.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class AdditionalInformationPattern
    {
        public const string QuotaShowAll = @"(?s)(Quota Show All)\n-{14}\n(.+?)\n{2}";
        public const string SnapshotsSummary = @"(?s)(Snapshots Summary): \n-{19}\n(.+?)\n{2}";
        public const string DailyConsumption = @"(?s)-{3} (daily consumption) -{3}\n(.*?)\n{3}";
    }
}
