/*
 * Splits the quota listing into either a message or tables. If the text holds a run of four
 * asterisks, the rest of that line becomes the message and no tables are built. Otherwise the text
 * is read as a leading "Mtree" table plus one table per tenant unit, each built by
 * IndentedTableBuilder.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    public class QuotaShowAllParser :
        ParserBase<QuotaShowAll>
    {
        public QuotaShowAllParser(string id, string ingest) :
            base(id, ingest)
        { }

        public override QuotaShowAll Parse()
        {
            var match = Regex.Match(ingest, @"(\*{4}.+)");
            DataTable table = null;
            Dictionary<string, DataTable> tenants = null;

            if (string.IsNullOrEmpty(match.Value))
            {
                // Without the m option, ^ anchors to the very start of the text. The table is read
                // only when the text begins with "Mtree" and a later "Tenant" or "Note" word ends
                // it; otherwise it stays null. An empty ingest therefore leaves both table and
                // tenants null.
                var parallelTableMatch = Regex.Match(ingest, @"(?s)^Mtree.+?(?:(?=Tenant)|(?=Note))");
                if (!string.IsNullOrEmpty(parallelTableMatch.Value))
                    table = IndentedTableBuilder.Build(parallelTableMatch.Value);

                tenants = GetTenants();
            }

            return new QuotaShowAll
            {
                Id = id,
                Body = ingest,
                Message = match.Value, 
                Table = table,
                Tenants = tenants
            };
        }

        private Dictionary<string, DataTable> GetTenants()
        {
            // Each block runs from a "Tenant-unit: name" line to the next "Tenant-unit" or "Note".
            // The last tenant is captured only when a "Note" follows it.
            var tenantMatches = Regex.Matches(ingest, @"(?ms)Tenant-unit: (.+?)\n(.+?)(?:(?=Tenant-unit)|(?=Note))");
            // Null, not an empty dictionary, when no tenant blocks are found.
            if (tenantMatches.Count == 0)
                return null;

            var tenants = new Dictionary<string, DataTable>();
            foreach (Match tenantMatch in tenantMatches)
            {
                DataTable table = null;
                if (!string.IsNullOrEmpty(tenantMatch.Groups[2].Value))
                    table = IndentedTableBuilder.Build(tenantMatch.Groups[2].Value);

                tenants.Add(tenantMatch.Groups[1].Value, table);
            }

            return tenants;
        }
    }
}
