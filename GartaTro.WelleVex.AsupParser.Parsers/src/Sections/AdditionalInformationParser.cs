/*
 * Extracts the quota, snapshot and daily consumption subsections from the additional-information
 * text and hands each to its own parser. Each extractor searches the whole ingest on its own, so
 * call order does not matter. When a heading is absent, the sub-parser still runs with an empty id
 * and body.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class AdditionalInformationParser :
        ParserBase<AdditionalInformation>
    {
        public AdditionalInformationParser(string id, string ingest)
            : base(id, ingest) { }

        public override AdditionalInformation Parse()
        {
            var quotaShowAll = ParseQuotaShowAll();
            var snapshotsSummary = ParseSnapshotsSummary();
            var dailyConsumption = ParseDailyConsumption();

            return new AdditionalInformation
            {
                Id = id,
                Body = ingest,
                QuotaShowAll = quotaShowAll,
                SnapshotsSummary = snapshotsSummary,
                DailyConsumption = dailyConsumption
            };
        }


        private QuotaShowAll ParseQuotaShowAll()
        {
            // The underline must be exactly 14 dashes, the length of "Quota Show All", and the
            // body ends at the first blank line. With no match, QuotaShowAllParser gets an empty
            // body and returns null table and tenants.
            const string bodyPattern = @"(?s)(Quota Show All)\n-{14}\n(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new QuotaShowAllParser(id, body).Parse();
        }

        private SnapshotsSummary ParseSnapshotsSummary()
        {
            // The 19 dashes match "Snapshots Summary: ", counting the colon and trailing space. An
            // unmatched section gives SnapshotsSummaryParser an empty body and so a null table.
            const string bodyPattern = @"(?s)(Snapshots Summary): \n-{19}\n(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new SnapshotsSummaryParser(id, body).Parse();
        }

        private DailyConsumption ParseDailyConsumption()
        {
            // This body may be empty, and it ends at the first pair of blank lines (three
            // newlines) rather than one.
            var bodyPattern = @"(?s)-{3} (daily consumption) -{3}\n(.*?)\n{3}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;

            return new DailyConsumptionParser(id, body).Parse();
        }
    }
}
