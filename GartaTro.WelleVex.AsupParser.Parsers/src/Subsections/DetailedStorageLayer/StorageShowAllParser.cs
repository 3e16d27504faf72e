/*
 * Cuts six headed sections out of the storage listing and turns each into a DataTable through
 * IndentedTableBuilder. It returns them with the id and the raw text in a StorageShowAll. The six
 * patterns share one shape and differ only in the heading. BuildTable runs each pattern against
 * the full text.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStorageLayer
{
    public class StorageShowAllParser : ParserBase<StorageShowAll>
    {
        public StorageShowAllParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override StorageShowAll Parse()
        {
            // With m, ^ and $ work per line, and with s, . crosses lines. The heading must be
            // followed by a bare \n. Group 2 runs from there through the end of the second line
            // that starts with at least two dashes, so rows after that second dashed line are not
            // captured.
            var activeTierDetails = BuildTable("(?ms)^(Active tier details):\\n((?:.*?(?:^-{2,}?).*?$){2})");
            var archiveTierDetails = BuildTable("(?ms)^(Archive tier details):\\n((?:.*?(?:^-{2,}?).*?$){2})");
            var cacheTierDetails = BuildTable("(?ms)^(Cache tier details):\\n((?:.*?(?:^-{2,}?).*?$){2})");
            var cloudTierDetails = BuildTable("(?ms)^(Cloud tier details):\\n((?:.*?(?:^-{2,}?).*?$){2})");
            var storageAddableDisks = BuildTable("(?ms)^(Storage addable disks):\\n((?:.*?(?:^-{2,}?).*?$){2})");
            var shelfCapacityLicense = BuildTable("(?ms)^(Shelf Capacity License):\\n((?:.*?(?:^-{2,}?).*?$){2})");

            return new StorageShowAll()
            {
                Id = id,
                Body = ingest,
                ActiveTierDetails = activeTierDetails,
                ArchiveTierDetails = archiveTierDetails,
                CacheTierDetails = cacheTierDetails,
                CloudTierDetails = cloudTierDetails,
                StorageAddableDisks = storageAddableDisks,
                ShelfCapacityLicense = shelfCapacityLicense
            };
        }

        private DataTable BuildTable(string pattern)
        {
            DataTable table = null;

            var match = Regex.Match(ingest, pattern);
            if (match.Groups.Count == 3)
            {
                // Only group 2, the section body, goes to the builder. Group 1 holds just the
                // heading text.
                table = IndentedTableBuilder.Build(match.Groups[2].Value);
            }

            return table;
        }
    }
}
