/*
 * Parses VTL group listings into a dictionary that maps each group name to a table of its devices.
 * For each "Group:" block, the text after "Devices:" is checked for "None". Its first line gives
 * the headers, the rows come from between the dashed rules, and BuildTable splits the rows into
 * cells. Groups without devices map to null, and no groups at all give a null dictionary.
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
        public VtlGroupsConfigurationParser(string id, string ingest) : base(id, ingest) { }

        public override VtlGroupsConfiguration Parse()
        {
            var groups = new Dictionary<string, DataTable>();

            // Group 2 runs lazily from "Devices:" to the first newline that is followed by a
            // whitespace character, such as an empty line.
            foreach (Match group in Regex.Matches(this.Ingest, @"(?ms)Group: (.+?)\n.*?Devices:(.+?\n\s\n?)"))
            {
                String groupName = group.Groups[1].Value.Trim();
                String config = group.Groups[2].Value.Trim();

                var result = default(DataTable);

                // "None" marks a group with no devices. Such a group is still added, with a null
                // table.
                if (config != "None")
                {
                    MatchCollection colsName = Regex.Matches(Regex.Match(config, @"\A.*").Value,
                        @"[\w*(\#-]+\s?[\w%*)\#-.]+");

                    if (colsName.Count != 0)
                    {
                        MatchCollection rows = Regex.Matches(
                            Regex.Match(config, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value,
                            @"(?m)^(.+)$");
                        result = BuildTable(colsName, rows);
                    }
                }

                // A group name that appears twice makes Add throw.
                groups.Add(groupName, result);
            }

            return new VtlGroupsConfiguration
            {
                Id = Id,
                Body = Ingest,
                Groups = groups.Count == 0 ? null : groups
            };
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
          
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable dataTable = new DataTable();
        
            foreach (Match item in columnsName)
            {
                dataTable.Columns.Add(item.ToString());
            }

            foreach (var item in rowMatches)
            {
                var value = ((Match)item).Value;

                // Splitting on runs of two or more whitespace characters keeps single-spaced words
                // together, so "a  b c   d" gives "a", "b c" and "d".
                var r = Regex
                .Split(Extensions.StringExtensions.Strip(value), @"[\s][\s]+", RegexOptions.None, TimeSpan.FromMilliseconds(5000.0))
                .Select<string, string>((Func<string, string>)(x => x.Strip()))
                .ToArray<string>();
                dataTable.Rows.Add(r);
            }

            return dataTable;
        }
    }
}
