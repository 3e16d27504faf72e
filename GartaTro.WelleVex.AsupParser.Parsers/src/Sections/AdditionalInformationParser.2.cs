/*
 * Splits the additional-information text into three subsections: the quota listing, the snapshot
 * summary and daily consumption. Each one is found by a regex that captures its heading and its
 * body, and both are handed to that subsection's parser. The results are collected into one
 * AdditionalInformation alongside the original id and text. The three lookups each scan the whole
 * ingest independently, so their order does not matter. A missing heading gives a failed match
 * whose groups are empty strings, so that subsection's parser still runs, on empty input.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class AdditionalInformationParser : ParserBase<AdditionalInformation>

    {
        public AdditionalInformationParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override AdditionalInformation Parse()
        {
            var quotaShowAll = ParseQuotaShowAll();
            var snapshotsSummary = ParseSnapshotsSummary();
            var dailyConsumption = ParseDailyConsumption();

            var section = new AdditionalInformation
            {
                Id = id,
                Body = ingest,
                QuotaShowAll = quotaShowAll,
                SnapshotsSummary = snapshotsSummary,
                DailyConsumption = dailyConsumption
            };

            return section;
        }

        private QuotaShowAll ParseQuotaShowAll()
        {
            // The heading must be followed by a newline, exactly 14 dashes and a newline. (?s)
            // lets the lazy body cross lines, and it stops at the first blank line.
            var quotaShowAllMatch = Regex.Match(ingest, @"(?s)(Quota Show All)\n-{14}\n(.+?)\n{2}");
            var id = quotaShowAllMatch.Groups[1].Value;
            var text = quotaShowAllMatch.Groups[2].Value;

            var parser = new QuotaShowAllParser(id, text);

            return parser.Parse();
        }

        private SnapshotsSummary ParseSnapshotsSummary()
        {
            var snapshotsSummaryMatch = Regex.Match(ingest, @"(?s)(Snapshots Summary): \n-{19}\n(.+?)\n{2}");
            var id = snapshotsSummaryMatch.Groups[1].Value;
            var text = snapshotsSummaryMatch.Groups[2].Value;

            var parser = new SnapshotsSummaryParser(id, text);

            return parser.Parse();
        }

        private DailyConsumption ParseDailyConsumption()
        {
            // Unlike the other two, this body may be empty. It runs until three consecutive
            // newlines, so it can contain single blank lines.
            var dailyConsumptionMatch = Regex.Match(ingest, @"(?s)-{3} (daily consumption) -{3}\n(.*?)\n{3}");
            var id = dailyConsumptionMatch.Groups[1].Value;
            var text = dailyConsumptionMatch.Groups[2].Value;

            var parser = new DailyConsumptionParser(id, text);

            return parser.Parse();
        }
    }
}
