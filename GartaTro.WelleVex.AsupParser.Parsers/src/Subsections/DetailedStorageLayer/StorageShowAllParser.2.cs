/*
 * Pulls up to five headed tables out of a storage listing, such as the active and cloud tier
 * details. Each table is found by its own pattern and built by IndentedTableBuilder through
 * BuildTable.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStorageLayer
{
    using System.Data;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    /// <summary>
    /// Parser of sub-section storage show all
    /// </summary>
    public class StorageShowAllParser : ParserBase<StorageShowAll>
    {
        /// <inheritdoc />
        public StorageShowAllParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override StorageShowAll Parse()
        {
            // Each pattern needs its heading at the start of a line, followed by a colon and a
            // newline. Group 2 then runs through the second line that starts with two or more
            // dashes, which bounds one table.
            DataTable activeTierDetails = this.BuildTable(@"(?ms)^(Active tier details):\n((?:.*?(?:^-{2,}?).*?$){2})");
            DataTable archiveTierDetails = this.BuildTable(@"(?ms)^(Archive tier details):\n((?:.*?(?:^-{2,}?).*?$){2})");
            DataTable cacheTierDetails = this.BuildTable(@"(?ms)^(Cache tier details):\n((?:.*?(?:^-{2,}?).*?$){2})");
            DataTable cloudTierDetails = this.BuildTable(@"(?ms)^(Cloud tier details):\n((?:.*?(?:^-{2,}?).*?$){2})");
            DataTable storageAddableDisks = this.BuildTable(@"(?ms)^(Storage addable disks):\n((?:.*?(?:^-{2,}?).*?$){2})");

            return new StorageShowAll
            {
                Id = this.id,
                Body = this.ingest,
                ActiveTierDetails = activeTierDetails,
                ArchiveTierDetails = archiveTierDetails,
                CacheTierDetails = cacheTierDetails,
                CloudTierDetails = cloudTierDetails,
                StorageAddableDisks = storageAddableDisks
            };
        }

        /// <summary>
        /// Only the first match of the pattern is used, and its group 2 text is what
        /// IndentedTableBuilder receives. A heading that is absent from the text leaves group 2
        /// empty.
        /// </summary>
        private DataTable BuildTable(string pattern)
        {
            DataTable result = null;
            Match patternMatch = Regex.Match(this.ingest, pattern);
            if (patternMatch.Groups.Count == 3)
            {
                result = IndentedTableBuilder.Build(patternMatch.Groups[2].Value);
            }

            return result;
        }
    }
}
