/*
 * Reads a licences section into a Licenses object: a no-licences message, the licensing scheme,
 * the licensed active-tier capacity, and capacity and feature licence tables. Each table is found
 * by its heading. ParseTable then takes the first captured line as column names, and BuildTable
 * splits each line between the dashed dividers into cells. Missing parts come back as empty
 * strings, null strings or null tables, depending on the field.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.SoftwareConfiguration
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class LicensesParser : ParserBase<Licenses>
    {
        public LicensesParser(string id, string ingest) : base(id, ingest) { }

        public override Licenses Parse()
        {
            // This is an empty string, not null, when there is no "No licenses" line; otherwise it
            // holds the rest of that line.
            string message = Regex.Match(ingest, @"(No licenses .+)").Groups[1].Value;
            string licensingScheme = ParseLicensingScheme();
            // The pattern is singleline and greedy, so group 2 runs from after the heading to the
            // last newline followed by whitespace anywhere in the text.
            Match capacityLicensesMatch = Regex.Match(ingest, @"(?s)(Capacity licenses):\n(.*)\n\s");
            DataTable capacityLicensesTable = ParseTable(capacityLicensesMatch);

            Match licensedActiveTierCapacityMatch = Regex.Match(ingest, @"Licensed Active Tier capacity:\s*(.*)", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            // Null rather than empty when the line is missing, unlike Message.
            string licensedActiveTierCapacity = licensedActiveTierCapacityMatch.Success ? licensedActiveTierCapacityMatch.Groups[1].Value : null;

            Match featureLicensesMatch = Regex.Match(ingest, @"(?s)(Feature licenses):\n(.*)\n");
            DataTable featureLicensesTable = ParseTable(featureLicensesMatch);

            return new Licenses()
            {
                Id = id,
                Body = ingest,
                Message = message,
                CapacityLicenses = capacityLicensesTable,
                FeatureLicenses = featureLicensesTable,
                LicensingScheme = licensingScheme,
                LicensedActiveTierCapacity = licensedActiveTierCapacity,
            };
        }

        private string ParseLicensingScheme()
        {
            // Either form runs to the end of its line. The colon cut turns "Licensing scheme: X"
            // into " X", while "Scheme is X" has no colon and is kept whole.
            string segment = Regex.Match(ingest, @"(Licensing scheme: .+|Scheme is .+)").Groups[1].Value;

            if (segment.IndexOf(":") > -1)
                segment = segment.Substring(segment.IndexOf(":") + 1);

            return segment.Strip();
        }

        private DataTable ParseTable(Match match)
        {
            string segment = match.Groups[2].Value;

            // Names are cut from the first line of group 2. A name needs at least two characters
            // and may contain one inner space.
            MatchCollection columnNames = Regex.Matches(Regex.Match(segment, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");

            if (columnNames.Count != default(int))
            {
                // Rows are the non-empty lines between the first line that ends in a dash run and
                // the last line that starts with one.
                MatchCollection allRowsMatches = Regex.Matches(Regex.Match(segment, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

                return BuildTable(columnNames, allRowsMatches);
            }

            return null;
        }

        private DataTable BuildTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == default(int))
                return null;

            DataTable table = new DataTable();

            foreach (Match match in columnNameMatches)
                table.Columns.Add(match.ToString());

            foreach (Match rowLine in rowMatches)
            {
                // A cell is a run of words joined by single whitespace, so two spaces end it. More
                // cells than columns make Rows.Add throw; fewer leave the remaining columns empty.
                var columns = Regex.Matches(rowLine.ToString(), @"((?:[^\s]+\s?)+[^\s]*)")
                    .Cast<Match>()
                    .Select(x => x.Value.Strip())
                    .ToArray();

                table.Rows.Add(columns);
            }

            return table;
        }
    }
}
