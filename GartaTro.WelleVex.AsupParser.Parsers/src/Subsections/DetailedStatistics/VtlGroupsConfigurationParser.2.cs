/*
 * Builds a dictionary of VTL group device tables keyed by group name. Parse finds each "Group:"
 * block and takes the text after its "Devices:" label. Unless that text is "None", it reads column
 * names from the first line and rows from between the dash rules, and passes both to BuildTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class VtlGroupsConfigurationParser : ParserBase<VtlGroupsConfiguration>
    {
        public VtlGroupsConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override VtlGroupsConfiguration Parse()
        {
            var table = new Dictionary<string, DataTable>();
            // A block's device text ends at the first line break followed by a whitespace
            // character, such as a blank line.
            var groups = Regex.Matches(ingest, @"(?ms)Group: (.+?)\n.*?Devices:(.+?\n\s\n?)");

            foreach (Match match in groups)
            {
                var groupName = match.Groups[1].Value.Trim();
                var content = match.Groups[2].Value.Trim();

                DataTable subTable = null;
                // Content is trimmed first, so "None" with surrounding spaces or line breaks still
                // counts; such groups are kept with a null table.
                if (content != "None")
                {
                    // Here, unlike the other table patterns, '-' may also start a column name.
                    var columnsNameCollection = Regex.Matches(Regex.Match(content, @"\A.*").Value, @"[\w*(\#-]+\s?[\w%*)\#-.]+");
                    if (columnsNameCollection.Count != 0)
                    {
                        var rowsForBuild = Regex.Matches(Regex.Match(content, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                        subTable = BuildTable(columnsNameCollection, rowsForBuild);
                    }
                }

                // Dictionary.Add throws when a group name repeats.
                table.Add(groupName, subTable);
            }

            var vtlGroupsConfiguration = new VtlGroupsConfiguration
            {
                Id = id,
                Body = ingest,
                Groups = table.Count == 0 ? null : table
            };

            return vtlGroupsConfiguration;
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }

            var dataTable = new DataTable();
            foreach (var name in columnsName)
            {
                dataTable.Columns.Add(name.ToString());
            }

            foreach (var match in rowMatches.Cast<Match>())
            {
                // A cell may span up to three words separated by single spaces. A row yielding
                // more cells than there are columns makes Rows.Add throw.
                var rowValue = Regex.Matches(match.Value, @"([^\s]+(?:\s[^\s]+){0,2})").Cast<Match>()
                    .Select(x => x.Value.Strip()).ToArray();

                dataTable.Rows.Add(rowValue);
            }

            return dataTable;
        }
    }
}
