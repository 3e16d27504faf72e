/*
 * Parses the quota listing into a main table plus one table per tenant, both built by
 * IndentedTableBuilder. If the text holds a line starting with four asterisks, that line is kept
 * as Message and all table parsing is skipped, leaving Table and Tenants null.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    public class QuotaShowAllParser : ParserBase<QuotaShowAll>
    {
        public QuotaShowAllParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override QuotaShowAll Parse()
        {
            var messageMatch = Regex.Match(ingest, @"(\*{4}.+)");

            DataTable table = null;
            Dictionary<string, DataTable> tenants = null;

            if (string.IsNullOrEmpty(messageMatch.Value))
            {
                // Without (?m), ^ anchors to the very start, so the ingest must begin with
                // "Mtree". The table text ends before the first "Tenant" or "Note", neither of
                // which is consumed; if neither appears, Table stays null.
                var tableSectionMatch = Regex.Match(ingest, @"(?s)^Mtree.+?(?:(?=Tenant)|(?=Note))");


                if (!string.IsNullOrEmpty(tableSectionMatch.Value))
                {
                    table = IndentedTableBuilder.Build(tableSectionMatch.Value);
                }

                tenants = GetTenants();
            }

            var section = new QuotaShowAll
            {
                Id = id,
                Body = ingest,
                Message = messageMatch.Value,
                Table = table,
                Tenants = tenants
            };

            return section;
        }

        private Dictionary<string, DataTable> GetTenants()
        {
            // Each tenant block runs from its "Tenant-unit: name" line to the next Tenant-unit or
            // Note, so a final tenant with no Note after it is not captured.
            var tenantsTextSectionsMatches =
                Regex.Matches(ingest, @"(?ms)Tenant-unit: (.+?)\n(.+?)(?:(?=Tenant-unit)|(?=Note))");

            if (tenantsTextSectionsMatches.Count == 0)
            {
                return null;
            }

            var result = new Dictionary<string, DataTable>();
            
            foreach (Match m in tenantsTextSectionsMatches)
            {
                DataTable table = null;
                
                if (!string.IsNullOrEmpty(m.Groups[2].Value))
                {
                    table = IndentedTableBuilder.Build(m.Groups[2].Value);
                }
                
                // Keyed by tenant name; a name that appears twice makes Add throw.
                result.Add(m.Groups[1].Value, table);
            }

            return result;
        }
    }
}
