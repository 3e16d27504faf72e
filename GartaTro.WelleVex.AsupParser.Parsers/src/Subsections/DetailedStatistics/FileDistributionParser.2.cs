/*
 * Turns a file distribution section into DataTables of age and size listings, one pair for the
 * active tier and one pair per named cloud tier. Parse finds each tier's text, cuts it at its last
 * double newline, and passes each half to GetTable. GetTable reads three header lines, names the
 * columns through GetColumns and fills the rows through BuildTable.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

    /// <summary>
    /// Parser of sub-section file distribution
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{FileDistribution}" />
    public class FileDistributionParser : ParserBase<FileDistribution>
    {
        public FileDistributionParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override FileDistribution Parse()
        {
            // The active tier text runs from "ACTIVE TIER :" up to "CLOUD" or the end, in group 2;
            // without that marker, everything after "TOTAL :" is used, in group 4.
            Match mainTable = Regex.Match(this.ingest, @"(?ms)(TOTAL :\n(?:.*?)(?:ACTIVE TIER :\n)(.*?)(?:CLOUD|\z))|(TOTAL :\n(.*))");

            // The greedy group and the lookbehind cut at the last double newline: the age listing
            // comes before it and the size listing after. Without a double newline the match
            // fails, both strings are empty and both tables come back null.
            Match activeTiersTables = Regex.Match(string.IsNullOrEmpty(mainTable.Groups[2].Value) ? mainTable.Groups[4].Value : mainTable.Groups[2].Value, @"(?ms)(.*)(?<=\n{2})(.*)");
            // age table
            string ageTableString = activeTiersTables.Groups[1].Value;
            DataTable ageTable = this.GetTable(ageTableString);

            // size table
            string sizeTableString = activeTiersTables.Groups[2].Value;
            DataTable sizeTable = this.GetTable(sizeTableString);

            // Group 1 is the cloud tier name. Group 2 runs through the sixth line that starts with
            // whitespace and a dash run, which covers both listings of that tier.
            MatchCollection mainCloudTable = Regex.Matches(this.ingest, @"(?ms)CLOUD TIER (.+?):\n((?:.*?(?:^\s+-{2,}).*?$){6})");
            Dictionary<string, DataTable> ageCloudTiersTables = null;
            Dictionary<string, DataTable> sizeCloudTiersTables = null;
            foreach (Match cloudTableMatch in mainCloudTable)
            {
                Match cloudTablesMatch = Regex.Match(cloudTableMatch.Groups[2].Value, @"(?ms)(.*)(?<=\n{2})(.*)");

                // age table
                string cloudAgeTableString = cloudTablesMatch.Groups[1].Value;
                DataTable cloudAgeTable = null;
                if (!string.IsNullOrEmpty(cloudAgeTableString))
                {
                    cloudAgeTable = this.GetTable(cloudAgeTableString);
                    if (ageCloudTiersTables == null)
                    {
                        ageCloudTiersTables = new Dictionary<string, DataTable>();
                    }

                    // The dictionaries are created only when a tier has non-empty text, so a
                    // section with no cloud tiers reports null, not an empty dictionary. Add
                    // throws on a repeated tier name, and a null table from GetTable is still
                    // stored because only the text was checked.
                    ageCloudTiersTables.Add(cloudTableMatch.Groups[1].Value, cloudAgeTable);
                }

                // size table
                string cloudSizeTableString = cloudTablesMatch.Groups[2].Value;
                DataTable cloudSizeTable = null;
                if (!string.IsNullOrEmpty(cloudSizeTableString))
                {
                    cloudSizeTable = this.GetTable(cloudSizeTableString);
                    if (sizeCloudTiersTables == null)
                    {
                        sizeCloudTiersTables = new Dictionary<string, DataTable>();
                    }

                    sizeCloudTiersTables.Add(cloudTableMatch.Groups[1].Value, cloudSizeTable);
                }
            }

            return new FileDistribution
            {
                Id = this.id,
                Body = this.ingest,
                ActiveTierAge = ageTable,
                ActiveTierSize = sizeTable,
                CloudTierAge = ageCloudTiersTables,
                CloudTierSize = sizeCloudTiersTables
            };
        }

        private DataTable GetTable(string tableMatch)
        {
            // The groups are the first three lines: spanner titles, the dash runs under them, and
            // the column headers. The match indexes below are offsets within each line, so
            // GetColumns can compare positions across lines.
            Match tableMatches = Regex.Match(tableMatch, @"(.*)\n(.*)\n(.*)");
            List<Match> spanners = Regex.Matches(tableMatches.Groups[1].Value, @"-+([\w|\(|\)|\/|\s]+)-+|(\w+)").Cast<Match>().ToList();
            List<Match> spannersLines = Regex.Matches(tableMatches.Groups[2].Value, @"-{2,}").Cast<Match>().ToList();
            List<Match> columns = Regex.Matches(tableMatches.Groups[3].Value, @"[^\s]+").Cast<Match>().ToList();
            // No header tokens, as with an empty string, means no table.
            if (columns.Count == 0)
            {
                return null;
            }

            // This is to remove table footer
            string rowsToParse = Regex.Match(Regex.Match(tableMatch, @"(?ms)(?:.*)-{2,}\n(.*)-{2,}").Groups[1].Value, @"(?ms)(\d.*?)\s{3}-{2,}").Groups[1].Value;

            // Rows start at the first digit after the header dashes and stop before three
            // whitespace characters followed by a dash run. Each non-empty line is one row.
            MatchCollection rowsMatches = Regex.Matches(rowsToParse, @"(?m)^(.+)$");
            List<string> columsNames = this.GetColumns(spanners, spannersLines, columns);

            return this.BuildTable(columsNames, rowsMatches);
        }

        private List<string> GetColumns(
            List<Match> spanners,
            List<Match> spannersLines,
            List<Match> columns)
        {
            List<string> columnsNames = new List<string>();
            foreach (Match column in columns)
            {
                // A dash run covers a header when it spans the header's characters. For example, a
                // run at offset 10 of length 15 covers a header at offset 12 of length 5, since 10
                // <= 12 and 17 <= 25.
                Match spannerLine = spannersLines.Find(
                    x => x.Index <= column.Index &&
                         x.Index + x.Length >= column.Index + column.Length);

                if (spannerLine != null)
                {
                    // The full matched text of the spanner inside that run prefixes the header. A
                    // covering run with no spanner inside it makes Find return null, and reading
                    // Value from that throws.
                    string title = spanners.Find(
                        x => spannerLine.Index <= x.Index &&
                             spannerLine.Index + spannerLine.Length >= x.Index + x.Length).Value;

                    columnsNames.Add(title + " " + column.Value);
                }
                else
                {
                    columnsNames.Add(column.Value);
                }
            }

            return columnsNames;
        }

        private DataTable BuildTable(List<string> columnsName, MatchCollection rowMatches)
        {
            // No row lines gives null. Columns are added untyped, so every cell is a string, and
            // duplicate column names are rejected.
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable table = new DataTable();

            foreach (string columnName in columnsName)
            {
                table.Columns.Add(columnName);
            }

            foreach (Match rowItem in rowMatches)
            {
                // Cells are words joined by single whitespace characters, so two or more spaces
                // split cells. For example, '1 day   12   3.4 GiB' gives '1 day ', '12 ' and '3.4
                // GiB' before Strip. A row with more cells than columns makes Rows.Add throw.
                string[] rows = Regex.Matches(rowItem.Value, @"((?:[^\s]+\s?)+[^\s]*)").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                table.Rows.Add(rows);
            }

            return table;
        }
    }
}
