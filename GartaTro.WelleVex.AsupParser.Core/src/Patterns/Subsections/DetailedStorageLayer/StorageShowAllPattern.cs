/*
 * Each pattern finds its tier heading at a line start and captures it in group 1. Group 2 captures
 * the table that follows, through its second line that starts with dashes: header, rule, rows and
 * closing rule.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStorageLayer
{
    public static class StorageShowAllPattern
    {
        public const string ActiveTierDetails       = @"(?ms)^(Active tier details):\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string ArchiveTierDetails      = @"(?ms)^(Archive tier details):\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string CacheTierDetails        = @"(?ms)^(Cache tier details):\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string CloudTierDetails        = @"(?ms)^(Cloud tier details):\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string StorageAddableDisks     = @"(?ms)^(Storage addable disks):\n((?:.*?(?:^-{2,}?).*?$){2})";
        public const string ShelfCapacityLicense    = @"(?ms)^(Shelf Capacity License):\n((?:.*?(?:^-{2,}?).*?$){2})";
    }
}
